/*
 * Sets up the add-groups page, which opens with the single-group option selected and shows the
 * group-number entry, its help text, label and underline only while the radio button raising the
 * checked event is checked.
 */
using Veldafen.Views.Resources.Languages;
using Veldafen.Views.UserControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views.Pages
{
    public partial class NewAddGroupsPage : ContentPage
    {
        public NewAddGroupsPage()
        {
            InitializeComponent();
            // These four controls start hidden so the page opens in the single-group state.
            GroupNumber.IsVisible = false;
            MultipleGroupHelpLabel.IsVisible = false;
            EntryLabel.IsVisible = false;
            GreyLineUnderEntry.IsVisible = false;
            SingleGroupRadioButton.IsChecked = true;
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void OnRadioButtonCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var radioButton = sender as RadioButton;
            // All four controls take the sender's checked state.
            GroupNumber.IsVisible = radioButton.IsChecked;
            MultipleGroupHelpLabel.IsVisible = radioButton.IsChecked;
            EntryLabel.IsVisible = radioButton.IsChecked;
            GreyLineUnderEntry.IsVisible = radioButton.IsChecked;
        }
    }
}
