/*
 * Builds a compiled XAML content page and hides its navigation bar when it is hosted in a
 * NavigationPage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewLightingEffectsOptionsPage :Xamarin.Forms.ContentPage
    {
        public NewLightingEffectsOptionsPage()
        {
            InitializeComponent();

            // This has no visible effect unless the page sits inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
