using Veldafen.ViewModels;
using Veldafen.Views.Behaviors;
using Prism.Behaviors;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Veldafen.Views
{
    public partial class AddAwsControllerPage : ContentPage
    {
        public AddAwsControllerPage()
        {
            InitializeComponent();
            // The XAML draws its own VeldafenNavBar with a back button, so the system bar is hidden
            // to avoid two bars.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
