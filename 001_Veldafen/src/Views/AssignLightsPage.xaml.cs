using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssignLightsPage
    {
        /// <summary>
        /// Page has no own logic; view model is wired by Prism's ViewModelLocator in XAML.
        /// </summary>
        public AssignLightsPage()
        {
            InitializeComponent();
            // Hides the platform bar because the page draws its own VeldafenNavBar with back button.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
