using Xamarin.Forms;

namespace Veldafen.Views
{
    /// <summary>
    /// The classic page to add, edit or copy a theme; the XAML draws its own VeldafenNavBar, so
    /// the Forms navigation bar is hidden.
    /// </summary>
    public partial class ThemeDetailsPage : ContentPage
    {
        public ThemeDetailsPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // As on NewThemeDetailsPage: iOS shows the page's own busy indicator while loading.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                this.SetBinding(IsBusyProperty, "IsBusy");
            }
        }
    }
}
