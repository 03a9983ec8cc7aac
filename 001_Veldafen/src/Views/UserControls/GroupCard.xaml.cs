using System;
using Xamarin.Forms;

namespace Veldafen.Views.UserControls
{
    /// <summary>
    /// One group in the classic group lists: name (editable where the list allows), intensity
    /// slider, colour button and edit button, with delete and select buttons on the left that
    /// the list shows when it needs them.
    /// </summary>
    public partial class GroupCard : GroupCardBase
    {
        public GroupCard()
        {
            InitializeComponent();

            // The card's parts, including the slider whose renderer looks up the card's Group,
            // bind to the card itself.
            root.BindingContext = this;
        }

        private void OnGroupNameFocused(object sender, FocusEventArgs e)
        {
            ExecuteWithGroup(GroupNameFocusedCommand);
        }

        private void OnGroupNameUnfocused(object sender, FocusEventArgs e)
        {
            ExecuteWithGroup(GroupNameUnfocusedCommand);
        }

        private void OnIntensitySliderReleased(object sender, EventArgs e)
        {
            ExecuteWithGroup(IntensitySliderReleasedCommand);
        }
    }
}
