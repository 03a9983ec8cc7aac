/*
 * Code-behind for a Xamarin.Forms page whose constructor builds the compiled XAML layout and shows
 * the navigation bar.
 */
using Veldafen.Views.Resources.Languages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Veldafen.Views.CustomRenderers;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupportVideosPage : ContentPage
    {
        public SupportVideosPage()
        {
            InitializeComponent();
            // This only has an effect when the page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, true);
           
        }
    }
}
