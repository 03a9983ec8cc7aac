/*
 * Code-behind for a compiled XAML page that builds its components, then turns on its navigation
 * bar when hosted in a navigation page.
 */
using Veldafen.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MySites : ContentPage
    {
        public MySites()
        {
            InitializeComponent();
            // Fully qualified because the imported iOS-specific namespace also declares a
            // NavigationPage type, which would make the short name ambiguous.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
