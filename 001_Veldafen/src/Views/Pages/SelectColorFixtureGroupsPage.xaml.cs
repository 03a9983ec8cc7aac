using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectColorFixtureGroupsPage : ContentPage
    {
        public SelectColorFixtureGroupsPage()
        {
            InitializeComponent();
            // Hidden because the page draws its own VeldafenNavBar with a back button.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
