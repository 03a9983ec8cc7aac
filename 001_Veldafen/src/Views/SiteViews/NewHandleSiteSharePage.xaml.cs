using Xamarin.Forms;

namespace Veldafen.Views.SiteViews
{
    /// <summary>
    /// The new dashboard's page to accept or decline a site share invitation; the XAML draws
    /// its own header, so the Forms navigation bar is hidden.
    /// </summary>
    public partial class NewHandleSiteSharePage : ContentPage
    {
        public NewHandleSiteSharePage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
