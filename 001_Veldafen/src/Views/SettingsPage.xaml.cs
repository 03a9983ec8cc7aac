using Prism.Navigation;
using Xamarin.Forms;
using Veldafen.ViewModels;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Veldafen.Views
{
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();

            // The XAML draws its own VeldafenNavBar with a back button, so the stock bar is
            // hidden.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
