using System;
using Xamarin.Forms;

namespace Veldafen.Views.UserControls
{
    /// <summary>
    /// One group in the new group lists; like GroupCard, with a round colour button that
    /// ColorCircleIsVisible can hide.
    /// </summary>
    public partial class NewGroupCard : GroupCardBase
    {
        public static readonly BindableProperty ColorCircleIsVisibleProperty =
            BindableProperty.Create(nameof(ColorCircleIsVisible), typeof(bool), typeof(NewGroupCard), true);

        public NewGroupCard()
        {
            InitializeComponent();

            // The card's parts bind to the card itself.
            root.BindingContext = this;
        }

        public bool ColorCircleIsVisible
        {
            get => (bool)GetValue(ColorCircleIsVisibleProperty);
            set => SetValue(ColorCircleIsVisibleProperty, value);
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
