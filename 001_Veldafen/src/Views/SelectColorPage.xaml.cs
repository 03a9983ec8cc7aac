using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectColorPage : ContentPage
    {
        public SelectColorPage()
        {
            InitializeComponent();

            // Hides the platform bar so only the VeldafenNavBar with its save button shows.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
