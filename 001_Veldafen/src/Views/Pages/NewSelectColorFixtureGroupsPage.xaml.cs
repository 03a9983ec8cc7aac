/*
 * Code-behind for a XAML page that loads its markup-defined layout and hides the bar a hosting
 * NavigationPage would draw.
 */
using Veldafen.Utils;
using Veldafen.ViewModels.Pages;
using Veldafen.Views.Effects;
using Xamarin.Forms;
using Prism.Mvvm;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Veldafen.Views.Pages
{
    public partial class NewSelectColorFixtureGroupsPage : ContentPage
    {
        public NewSelectColorFixtureGroupsPage()
        {
            InitializeComponent();
            // This attached property only takes effect when the page sits inside a NavigationPage.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
