using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddControllerToSitePage : ContentPage
    {
        public AddControllerToSitePage()
        {
            InitializeComponent();
            // Hides the platform navigation bar; the XAML's VeldafenNavBar supplies the back button
            // instead.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
