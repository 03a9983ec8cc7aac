using Xamarin.Forms;

namespace Veldafen.Views
{
    /// <summary>
    /// The new dashboard's colour list; the XAML draws its own NewVeldafenNavBar, so the Forms
    /// navigation bar is hidden.
    /// </summary>
    public partial class NewColorsPage : ContentPage
    {
        public NewColorsPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // As on ColorsPage: iOS shows the page's own busy indicator during a refresh.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                this.SetBinding(IsBusyProperty, "IsRefreshActive");
            }
        }
    }
}
