/*
 * Xamarin.Forms page built from its XAML layout that blocks the hardware back button.
 */
using Xamarin.Forms;

namespace Veldafen.Views
{
    public partial class FirmwareUpdatePage : ContentPage
    {
        public FirmwareUpdatePage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press handled, so the page stays open.
            return true;
        }
    }
}
