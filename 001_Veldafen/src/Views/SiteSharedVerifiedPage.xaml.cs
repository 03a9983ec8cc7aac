/*
 * Page built from compiled XAML whose constructor loads the layout and turns on the navigation
 * bar.
 */
using Veldafen.Views.Resources.Languages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SiteSharedVerifiedPage : ContentPage
    {
        public SiteSharedVerifiedPage()
        {
            InitializeComponent();
            // The bar only shows when this page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
