using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlFilePath("Views/ScheduleDetailsPage.xaml")]
    public partial class ScheduleDetailsPage : ContentPage
    {
        public ScheduleDetailsPage()
        {
            InitializeComponent();

            // Hidden because the page draws its own nav bar with the save button.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
