/*
 * Code-behind for a Xamarin.Forms page that builds its XAML layout and hides the navigation bar.
 */
namespace Veldafen.Views
{
    using Xamarin.Forms;

    public partial class NewEditSiteDetailsPage : ContentPage
    {
        public NewEditSiteDetailsPage()
        {
            this.InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
