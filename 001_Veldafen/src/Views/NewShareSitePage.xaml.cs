/*
 * Builds a page from its compiled XAML layout and shows it without a navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewShareSitePage : ContentPage
    {
        public NewShareSitePage() : base()
        {
            InitializeComponent();
            // An attached property, read only when a NavigationPage hosts this page.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
