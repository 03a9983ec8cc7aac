/*
 * Content page built from its compiled XAML, shown without a navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewSelectGroupsForThemePage : ContentPage
    {
        public NewSelectGroupsForThemePage()
        {
            this.InitializeComponent();      
            // Takes effect only when a NavigationPage hosts this page.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
