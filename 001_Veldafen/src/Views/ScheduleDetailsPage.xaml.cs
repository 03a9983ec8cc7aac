/*
 * Builds a Xamarin.Forms page from its XAML, then hides the navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    public partial class ScheduleDetailsPage : ContentPage
    {
        public ScheduleDetailsPage()
        {
            InitializeComponent();

            // Takes effect only when a NavigationPage hosts this page.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
