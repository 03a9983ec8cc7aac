using Xamarin.Forms;

namespace Veldafen.Views
{
    /// <summary>
    /// Lists the features new in this version. The page keeps the navigation bar for its title
    /// and back button.
    /// </summary>
    public partial class WhatsNewPage : ContentPage
    {
        public WhatsNewPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
