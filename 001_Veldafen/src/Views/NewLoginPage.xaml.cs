/*
 * Builds the login page from its XAML markup, then hides the navigation bar whenever the page is
 * shown inside a NavigationPage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views {
    public partial class NewLoginPage : global::Xamarin.Forms.ContentPage {
        
        public NewLoginPage() {
            this.InitializeComponent();
            global::Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
