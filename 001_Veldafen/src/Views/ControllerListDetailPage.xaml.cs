using Veldafen.Views;
using Veldafen.Views.UserControls;
using Prism.Behaviors;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControllerListDetailPage : ContentPage
    {
        public ControllerListDetailPage()
        {
            InitializeComponent();

            // The page's own NewVeldafenHeaderGrid supplies the title and back command, so the
            // platform navigation bar is hidden.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
