using System;
using Xamarin.Forms;

namespace Veldafen.Views
{
    public partial class ControllersPage : ContentPage
    {
        public ControllersPage()
        {
            InitializeComponent();

            // The page draws its own VeldafenNavBar, so the system bar is hidden to avoid two
            // headers.
            NavigationPage.SetHasNavigationBar(this, false);

            // Only iOS binds IsBusy to discovery, adding the status-bar activity indicator
            // alongside pull-to-refresh.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                this.SetBinding(Page.IsBusyProperty, "IsDiscoveryActive");
            }
        }

        /// <summary>
        /// Clearing SelectedItem after a tap lets the same row be tapped again, since selection
        /// changes only fire for a different item.
        /// </summary>
        void OnViewCellTapped(object sender, EventArgs e) => ((ListView)((ViewCell)sender).Parent).SelectedItem = null;
    }
}
