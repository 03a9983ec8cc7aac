using Xamarin.Forms;

namespace Veldafen.Views
{
    /// <summary>
    /// The classic sign-in page; the XAML draws its own VeldafenNavBar with the back button, so
    /// the Forms navigation bar is hidden.
    /// </summary>
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
