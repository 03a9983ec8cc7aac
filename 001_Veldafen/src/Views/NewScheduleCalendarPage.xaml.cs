using Veldafen.Views.Resources.Languages;
using Xamarin.Forms;

namespace Veldafen.Views
{
    /// <summary>
    /// Lets the user choose the date range of a temporary program and mark it as a special event.
    /// </summary>
    public partial class NewScheduleCalendarPage : ContentPage
    {
        public NewScheduleCalendarPage()
        {
            InitializeComponent();

            // The page draws its own header with a cancel button, so the navigation bar is hidden.
            NavigationPage.SetHasNavigationBar(this, false);

            if (Device.RuntimePlatform.Equals("iOS"))
            {
                // On iOS only, the page's IsBusy follows the view model's IsBusy, so the platform
                // busy state tracks running work.
                this.SetBinding(IsBusyProperty, "IsBusy");
            }

        }
    }
}
