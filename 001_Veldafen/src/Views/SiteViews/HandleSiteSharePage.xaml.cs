using Xamarin.Forms;

namespace Veldafen.Views.SiteViews
{
    public partial class HandleSiteSharePage : ContentPage
    {
        public HandleSiteSharePage()
        {
            InitializeComponent();
            // Hide the system bar; the page draws its own VeldafenNavBar instead.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
