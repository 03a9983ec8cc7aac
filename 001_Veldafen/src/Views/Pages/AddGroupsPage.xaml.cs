using Xamarin.Forms.Xaml;
using Veldafen.Views.Behaviors;
using Xamarin.Forms;

namespace Veldafen.Views.Pages
{
    public partial class AddGroupsPage : ContentPage
    {
        public AddGroupsPage()
        {
            InitializeComponent();

            // Page hides the system bar; VeldafenNavBar in XAML supplies the back button.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
