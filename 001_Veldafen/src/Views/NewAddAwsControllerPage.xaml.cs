using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    /// <summary>
    /// Page to add a AWS controller. The user adds a AWS controller by entering the controller serial number.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewAddAwsControllerPage : ContentPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public NewAddAwsControllerPage()
        {
            // Builds the XAML tree, whose behaviors bind IsValid to the view model's length and
            // numeric flags for the serial number.
            InitializeComponent();

            // Keeps the navigation bar so the back button shows.
            NavigationPage.SetHasNavigationBar(this, true); // allow back button to be shown.
        }
    }
}
