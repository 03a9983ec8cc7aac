/*
 * A page with build-time-compiled XAML that shows the navigation bar and clears a list's selection
 * whenever one of its cells is tapped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewControllerListPage : ContentPage
    {
        public NewControllerListPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, true);
        }

        /// <summary>
        /// Requires the tapped ViewCell's Parent to be a ListView, otherwise the cast throws;
        /// nulling SelectedItem removes the row highlight.
        /// </summary>
        void OnViewCellTapped(object sender, EventArgs e)
        {
            ((ListView)((ViewCell)sender).Parent).SelectedItem = null;
        }
    }
}
