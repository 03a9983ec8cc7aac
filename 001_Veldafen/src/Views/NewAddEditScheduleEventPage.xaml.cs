using Xamarin.Forms;

namespace Veldafen.Views
{
    /// <summary>
    /// The new dashboard's page to add or edit a schedule event; the XAML draws its own header,
    /// so the Forms navigation bar is hidden.
    /// </summary>
    public partial class NewAddEditScheduleEventPage : ContentPage
    {
        public NewAddEditScheduleEventPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
