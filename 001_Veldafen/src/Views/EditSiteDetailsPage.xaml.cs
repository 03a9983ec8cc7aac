/*
 * Builds its layout from the generated XAML code, then hides the navigation bar whenever a
 * NavigationPage hosts it.
 */
using Xamarin.Forms;

namespace Veldafen.Views
{
    public partial class EditSiteDetailsPage : ContentPage
    {
        public EditSiteDetailsPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
