using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectGroupForScheduleEventPage : ContentPage
    {
        public SelectGroupForScheduleEventPage()
        {
            InitializeComponent();
            // Hides the platform navigation bar because VeldafenNavBar in the XAML supplies the
            // header and back button.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
