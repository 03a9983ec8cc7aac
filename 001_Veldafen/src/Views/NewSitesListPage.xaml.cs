/*
 * Code-behind for a Xamarin.Forms page whose constructor loads its compiled XAML layout and shows
 * the navigation bar.
 */
using Veldafen.Views.UserControls;

using Prism.Navigation;

using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewSitesListPage : ContentPage
    {
        public NewSitesListPage()
        {
            InitializeComponent();

            // This attached property only has an effect when the page is pushed inside a
            // NavigationPage.
            NavigationPage.SetHasNavigationBar(this, true);          
        }
    }
}
