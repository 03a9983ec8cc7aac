/*
 * Code-behind for a compiled XAML page that builds its markup, then hides the bar a hosting
 * NavigationPage would show.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewAddControllerToSitePage : ContentPage
    {
        public NewAddControllerToSitePage()
        {
            InitializeComponent();
            // Set on this page only, so other pages in the same navigation stack keep their bars.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
