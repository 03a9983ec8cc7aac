using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewThemeDetailsPage : ContentPage
    {
        public NewThemeDetailsPage()
        {
            // Must run before the bindings below, which target the page built by the XAML.
            InitializeComponent();

            // Hide navigation bar
            NavigationPage.SetHasNavigationBar(this, false);

            // Only iOS binds the page's IsBusy to the view model, so the platform busy indicator
            // appears there; other platforms rely on the modal busy overlay.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                // Show the activity indicator when the page is loading.
                this.SetBinding(ContentPage.IsBusyProperty, "IsBusy");
            }
        }
    }
}
