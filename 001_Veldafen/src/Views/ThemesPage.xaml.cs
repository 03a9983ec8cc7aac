using Xamarin.Forms;

namespace Veldafen.Views
{
    /// <summary>
    /// The classic theme list, a tab of VeldafenTabbedPage; the XAML draws its own VeldafenNavBar,
    /// so the Forms navigation bar is hidden.
    /// </summary>
    public partial class ThemesPage : ContentPage
    {
        public ThemesPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // As on NewThemesPage: iOS shows the page's own busy indicator while themes load.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                this.SetBinding(IsBusyProperty, "IsBusy");
            }
        }
    }
}
