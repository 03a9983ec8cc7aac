/*
 * A XAML-compiled page that loads its markup and hides the navigation bar when shown inside a
 * navigation stack.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewSchedulesPage : ContentPage {
        public NewSchedulesPage() {
            InitializeComponent();
            // Qualified because the iOS-specific namespace also declares a NavigationPage type.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
