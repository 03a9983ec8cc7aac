/*
 * Builds this page's compiled XAML layout, then hides the bar a hosting NavigationPage would show
 * above it.
 */
using Plugin.Connectivity;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using Unity;
using Xamarin.Forms;
using Prism.Unity;
using Xamarin.Forms.Xaml;
using Veldafen.Views.Resources.Languages;
using Veldafen.Views.UserControls;
using System.Timers;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewSelectColorPage : ContentPage
    {
        public NewSelectColorPage()
        {
            InitializeComponent();

            // Only a hosting NavigationPage reads this attached flag; if the page is shown any
            // other way, it changes nothing.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
