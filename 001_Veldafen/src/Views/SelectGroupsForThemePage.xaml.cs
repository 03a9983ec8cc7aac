using Veldafen.ViewModels;
using Veldafen.Views.UserControls;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Veldafen.Views
{
    public partial class SelectGroupsForThemePage : ContentPage
    {
        public SelectGroupsForThemePage()
        {
            InitializeComponent();

            // Hides the platform navigation bar; the page draws its own back button with
            // VeldafenNavBar.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
