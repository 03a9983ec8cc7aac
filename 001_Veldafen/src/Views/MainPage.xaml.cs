using Xamarin.Forms;

namespace Veldafen.Views
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
            // Hide the system bar; the page draws its own VeldafenNavBar instead.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
