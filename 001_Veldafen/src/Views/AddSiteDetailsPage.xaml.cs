/*
 * Builds this Xamarin.Forms page from its XAML markup and hides the navigation bar of any hosting
 * NavigationPage.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

using Prism.Mvvm;
using Veldafen.ViewModels;
using Veldafen.Views.UserControls;

using Veldafen.Views.Resources.Languages;

namespace Veldafen.Views
{
    public partial class AddSiteDetailsPage : ContentPage
    {
        public AddSiteDetailsPage()
        {
            InitializeComponent();

            // Without this, a hosting NavigationPage draws its own bar above the page.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
