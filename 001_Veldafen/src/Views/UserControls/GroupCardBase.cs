/*
 * Stores, as bindable properties, the group a card shows and the commands, parameters, images and
 * visibility flags its parts use, and runs the name and intensity commands with that group.
 * GroupCard and NewGroupCard send their name entry's Focused and Unfocused events and their
 * slider's release to ExecuteWithGroup, which reads Group at the moment of the event, so the
 * command gets whichever group the list has bound at that time. Every bool flag starts false, and
 * every command, parameter, image and the group itself start null until the list around the card
 * sets them.
 */
using System.Windows.Input;
using Veldafen.Models;
using Xamarin.Forms;

namespace Veldafen.Views.UserControls
{
    /// <summary>
    /// What GroupCard and NewGroupCard share: the group a card shows and the commands its parts
    /// run. Every command gets its own ...CommandParameter, except the name and intensity
    /// commands, which get the card's Group. A card lays itself out in its XAML, whose root binds
    /// to the card itself, so its parts bind to these properties while the properties bind to
    /// the list around the card.
    /// </summary>
    public class GroupCardBase : ContentView
    {
        /// <summary>
        /// Group has no default value and no change callback; ExecuteWithGroup hands whatever it
        /// holds at that moment, null included, to CanExecute and Execute.
        /// </summary>
        public static readonly BindableProperty GroupProperty =
            BindableProperty.Create(nameof(Group), typeof(VeldafenGroup), typeof(GroupCardBase));

        /// <summary>
        /// Starts false, so the list has to set it for any card whose name may be edited.
        /// </summary>
        public static readonly BindableProperty IsGroupNameEditableProperty =
            BindableProperty.Create(nameof(IsGroupNameEditable), typeof(bool), typeof(GroupCardBase), false);

        /// <summary>
        /// Run from the cards' OnGroupNameFocused handler; a command that is null, or whose
        /// CanExecute refuses the current Group, is skipped without error.
        /// </summary>
        public static readonly BindableProperty GroupNameFocusedCommandProperty =
            BindableProperty.Create(nameof(GroupNameFocusedCommand), typeof(ICommand), typeof(GroupCardBase));

        /// <summary>
        /// Run from OnGroupNameUnfocused in the same way, so the list hears about the end of a name
        /// edit with the Group held at that moment.
        /// </summary>
        public static readonly BindableProperty GroupNameUnfocusedCommandProperty =
            BindableProperty.Create(nameof(GroupNameUnfocusedCommand), typeof(ICommand), typeof(GroupCardBase));

        public static readonly BindableProperty ShowDisclosureIndicatorProperty =
            BindableProperty.Create(nameof(ShowDisclosureIndicator), typeof(bool), typeof(GroupCardBase), false);

        /// <summary>
        /// The edit command and its parameter are separate properties, so the list chooses what the
        /// command receives; the card does not pass Group here.
        /// </summary>
        public static readonly BindableProperty EditGroupCommandProperty =
            BindableProperty.Create(nameof(EditGroupCommand), typeof(ICommand), typeof(GroupCardBase));

        public static readonly BindableProperty EditGroupCommandParameterProperty =
            BindableProperty.Create(nameof(EditGroupCommandParameter), typeof(object), typeof(GroupCardBase));

        /// <summary>
        /// Same pairing for the colour button: EditColorCommandParameter, not Group, is what this
        /// command receives.
        /// </summary>
        public static readonly BindableProperty EditColorCommandProperty =
            BindableProperty.Create(nameof(EditColorCommand), typeof(ICommand), typeof(GroupCardBase));

        public static readonly BindableProperty EditColorCommandParameterProperty =
            BindableProperty.Create(nameof(EditColorCommandParameter), typeof(object), typeof(GroupCardBase));

        /// <summary>
        /// The two left buttons, a plain one and a toggle, each have their own visibility, image,
        /// command and parameter; both start hidden, so a list shows delete or select only by
        /// setting these.
        /// </summary>
        public static readonly BindableProperty LeftHideableButtonIsVisibleProperty =
            BindableProperty.Create(nameof(LeftHideableButtonIsVisible), typeof(bool), typeof(GroupCardBase), false);

        public static readonly BindableProperty LeftHideableButtonImageProperty =
            BindableProperty.Create(nameof(LeftHideableButtonImage), typeof(ImageSource), typeof(GroupCardBase));

        public static readonly BindableProperty LeftHideableButtonCommandProperty =
            BindableProperty.Create(nameof(LeftHideableButtonCommand), typeof(ICommand), typeof(GroupCardBase));

        public static readonly BindableProperty LeftHideableButtonCommandParameterProperty =
            BindableProperty.Create(nameof(LeftHideableButtonCommandParameter), typeof(object), typeof(GroupCardBase));

        public static readonly BindableProperty LeftHideableToggleButtonIsVisibleProperty =
            BindableProperty.Create(nameof(LeftHideableToggleButtonIsVisible), typeof(bool), typeof(GroupCardBase), false);

        public static readonly BindableProperty LeftHideableToggleButtonImageProperty =
            BindableProperty.Create(nameof(LeftHideableToggleButtonImage), typeof(ImageSource), typeof(GroupCardBase));

        public static readonly BindableProperty LeftHideableToggleButtonCommandProperty =
            BindableProperty.Create(nameof(LeftHideableToggleButtonCommand), typeof(ICommand), typeof(GroupCardBase));

        public static readonly BindableProperty LeftHideableToggleButtonCommandParameterProperty =
            BindableProperty.Create(nameof(LeftHideableToggleButtonCommandParameter), typeof(object), typeof(GroupCardBase));

        /// <summary>
        /// The cards have no right-hand button; the lists set this to hide it all the same.
        /// </summary>
        public static readonly BindableProperty RightHideableButtonIsVisibleProperty =
            BindableProperty.Create(nameof(RightHideableButtonIsVisible), typeof(bool), typeof(GroupCardBase), false);

        /// <summary>
        /// Starts false, so a list that wants the slider on its cards has to turn it on.
        /// </summary>
        public static readonly BindableProperty IsGroupIntensitySliderVisibleProperty =
            BindableProperty.Create(nameof(IsGroupIntensitySliderVisible), typeof(bool), typeof(GroupCardBase), false);

        public static readonly BindableProperty IsMinimalGroupCardProperty =
            BindableProperty.Create(nameof(IsMinimalGroupCard), typeof(bool), typeof(GroupCardBase), false);

        /// <summary>
        /// Run only on release, not on each value change, so one drag of the thumb gives one
        /// command call however far it moved.
        /// </summary>
        public static readonly BindableProperty IntensitySliderReleasedCommandProperty =
            BindableProperty.Create(nameof(IntensitySliderReleasedCommand), typeof(ICommand), typeof(GroupCardBase));

        /// <summary>
        /// Each property below is a typed wrapper over its BindableProperty, so XAML bindings and
        /// setters in code go through the same store and raise the same change notifications.
        /// </summary>
        public VeldafenGroup Group
        {
            get => (VeldafenGroup)GetValue(GroupProperty);
            set => SetValue(GroupProperty, value);
        }

        public bool IsGroupNameEditable
        {
            get => (bool)GetValue(IsGroupNameEditableProperty);
            set => SetValue(IsGroupNameEditableProperty, value);
        }

        public ICommand GroupNameFocusedCommand
        {
            get => (ICommand)GetValue(GroupNameFocusedCommandProperty);
            set => SetValue(GroupNameFocusedCommandProperty, value);
        }

        public ICommand GroupNameUnfocusedCommand
        {
            get => (ICommand)GetValue(GroupNameUnfocusedCommandProperty);
            set => SetValue(GroupNameUnfocusedCommandProperty, value);
        }

        public bool ShowDisclosureIndicator
        {
            get => (bool)GetValue(ShowDisclosureIndicatorProperty);
            set => SetValue(ShowDisclosureIndicatorProperty, value);
        }

        public ICommand EditGroupCommand
        {
            get => (ICommand)GetValue(EditGroupCommandProperty);
            set => SetValue(EditGroupCommandProperty, value);
        }

        /// <summary>
        /// Parameters are typed object and passed on uncast, so any value the list binds reaches
        /// the command as it is.
        /// </summary>
        public object EditGroupCommandParameter
        {
            get => GetValue(EditGroupCommandParameterProperty);
            set => SetValue(EditGroupCommandParameterProperty, value);
        }

        public ICommand EditColorCommand
        {
            get => (ICommand)GetValue(EditColorCommandProperty);
            set => SetValue(EditColorCommandProperty, value);
        }

        public object EditColorCommandParameter
        {
            get => GetValue(EditColorCommandParameterProperty);
            set => SetValue(EditColorCommandParameterProperty, value);
        }

        public bool LeftHideableButtonIsVisible
        {
            get => (bool)GetValue(LeftHideableButtonIsVisibleProperty);
            set => SetValue(LeftHideableButtonIsVisibleProperty, value);
        }

        public ImageSource LeftHideableButtonImage
        {
            get => (ImageSource)GetValue(LeftHideableButtonImageProperty);
            set => SetValue(LeftHideableButtonImageProperty, value);
        }

        public ICommand LeftHideableButtonCommand
        {
            get => (ICommand)GetValue(LeftHideableButtonCommandProperty);
            set => SetValue(LeftHideableButtonCommandProperty, value);
        }

        public object LeftHideableButtonCommandParameter
        {
            get => GetValue(LeftHideableButtonCommandParameterProperty);
            set => SetValue(LeftHideableButtonCommandParameterProperty, value);
        }

        public bool LeftHideableToggleButtonIsVisible
        {
            get => (bool)GetValue(LeftHideableToggleButtonIsVisibleProperty);
            set => SetValue(LeftHideableToggleButtonIsVisibleProperty, value);
        }

        public ImageSource LeftHideableToggleButtonImage
        {
            get => (ImageSource)GetValue(LeftHideableToggleButtonImageProperty);
            set => SetValue(LeftHideableToggleButtonImageProperty, value);
        }

        public ICommand LeftHideableToggleButtonCommand
        {
            get => (ICommand)GetValue(LeftHideableToggleButtonCommandProperty);
            set => SetValue(LeftHideableToggleButtonCommandProperty, value);
        }

        public object LeftHideableToggleButtonCommandParameter
        {
            get => GetValue(LeftHideableToggleButtonCommandParameterProperty);
            set => SetValue(LeftHideableToggleButtonCommandParameterProperty, value);
        }

        public bool RightHideableButtonIsVisible
        {
            get => (bool)GetValue(RightHideableButtonIsVisibleProperty);
            set => SetValue(RightHideableButtonIsVisibleProperty, value);
        }

        public bool IsGroupIntensitySliderVisible
        {
            get => (bool)GetValue(IsGroupIntensitySliderVisibleProperty);
            set => SetValue(IsGroupIntensitySliderVisibleProperty, value);
        }

        public bool IsMinimalGroupCard
        {
            get => (bool)GetValue(IsMinimalGroupCardProperty);
            set => SetValue(IsMinimalGroupCardProperty, value);
        }

        public ICommand IntensitySliderReleasedCommand
        {
            get => (ICommand)GetValue(IntensitySliderReleasedCommandProperty);
            set => SetValue(IntensitySliderReleasedCommandProperty, value);
        }

        /// <summary>
        /// Runs one of the name or intensity commands for this card's group. The slider has
        /// already written its value into Group.Intensity when it reports the release.
        /// </summary>
        protected void ExecuteWithGroup(ICommand command)
        {
            // The null-conditional turns a missing command into null, and the comparison with true
            // turns that into false, so an unbound command does nothing; CanExecute is asked on
            // every event, so a command can refuse a particular group, a null one included.
            if (command?.CanExecute(Group) == true)
            {
                // Execute runs synchronously inside the Focused, Unfocused or slider handler that
                // called this method, so any exception it throws goes up through that handler.
                command.Execute(Group);
            }
        }
    }
}
