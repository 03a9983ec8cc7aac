using Xamarin.Forms;

namespace Veldafen.Views
{
    public partial class AddControllerPage : ContentPage
    {
        public AddControllerPage()
        {
            InitializeComponent();
            // Hides the platform bar; the page draws its own VeldafenNavBar instead.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
