/*
 * Xamarin.Forms page that loads its compiled XAML layout, then shows the navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewControllerVerifiedPage : ContentPage
    {
        public NewControllerVerifiedPage()
        {
            InitializeComponent();

            // Has effect only when hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
