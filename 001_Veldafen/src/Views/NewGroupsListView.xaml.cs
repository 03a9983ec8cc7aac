/*
 * Provides a reusable Xamarin.Forms view for a list of VeldafenGroup items, whose look and
 * behaviour are set through bindable properties rather than code. A hosting page binds its own
 * values and commands to these properties. The constructor points the inner scroll view's binding
 * context at the control itself, so the inner elements read these properties. Every property is a
 * thin wrapper over SetValue and GetValue, so bindings, styles and direct assignments all go
 * through the same stored value.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Veldafen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewGroupsListView : ContentView
    {
        /// <summary>
        /// The item source defaults to null until a page sets or binds it, so an unset control has
        /// nothing to list.
        /// </summary>
        public static new readonly BindableProperty GroupListSourceProperty =
            BindableProperty.Create(nameof(GroupListSource), typeof(IEnumerable<VeldafenGroup>), typeof(GroupsListView));

        /// <summary>
        /// Pull-to-refresh is off by default; the command and the active flag below only matter
        /// once this is true.
        /// </summary>
        public static new readonly BindableProperty ShouldAllowPullToRefreshProperty =
            BindableProperty.Create(nameof(ShouldAllowPullToRefresh), typeof(bool), typeof(GroupsListView), false);

        public static new readonly BindableProperty PullToRefreshCommandProperty =
            BindableProperty.Create(nameof(PullToRefreshCommand), typeof(ICommand), typeof(GroupsListView));

        /// <summary>
        /// IsRefreshActive defaults to false, so no refresh appears to be running until the host
        /// sets it.
        /// </summary>
        public static new readonly BindableProperty IsRefreshActiveProperty =
            BindableProperty.Create(nameof(IsRefreshActive), typeof(bool), typeof(ListView), false);

        /// <summary>
        /// Commands registered without a default value start as null, so any action left unbound
        /// does nothing until a command is supplied.
        /// </summary>
        public static new readonly BindableProperty GroupEditTappedCommandProperty =
            BindableProperty.Create(nameof(GroupEditTappedCommand), typeof(ICommand), typeof(GroupsListView));

        /// <summary>
        /// The disclosure indicator is hidden by default, while group editing and the colour circle
        /// start as true, so a bare instance allows editing and shows colours.
        /// </summary>
        public static new readonly BindableProperty ShowDisclosureIndicatorProperty =
            BindableProperty.Create(nameof(ShowDisclosureIndicator), typeof(bool), typeof(GroupsListView), false);

        public static new readonly BindableProperty ShouldAllowGroupEditProperty =
            BindableProperty.Create(nameof(ShouldAllowGroupEdit), typeof(bool), typeof(GroupsListView), true);

        public static new readonly BindableProperty LeftHideableButtonIsVisibleProperty =
            BindableProperty.Create(nameof(LeftHideableButtonIsVisible), typeof(bool), typeof(GroupsListView), false);

        public static new readonly BindableProperty ColorCircleIsVisibleProperty =
            BindableProperty.Create(nameof(ColorCircleIsVisible), typeof(bool), typeof(GroupsListView), true);

        public static new readonly BindableProperty LeftHideableButtonCommandProperty =
            BindableProperty.Create(nameof(LeftHideableButtonCommand), typeof(ICommand), typeof(GroupsListView));

        public static new readonly BindableProperty LeftHideableToggleButtonIsVisibleProperty =
            BindableProperty.Create(nameof(LeftHideableToggleButtonIsVisible), typeof(bool), typeof(GroupsListView), false);

        public static new readonly BindableProperty LeftHideableToggleButtonCommandProperty =
            BindableProperty.Create(nameof(LeftHideableToggleButtonCommand), typeof(ICommand), typeof(GroupsListView));

        /// <summary>
        /// The colour-edit command and its parameter are separate properties, so the host can pass
        /// any object, for example the current group, when the command runs.
        /// </summary>
        public static new readonly BindableProperty EditColorCommandProperty =
            BindableProperty.Create(nameof(EditColorCommand), typeof(ICommand), typeof(Button));

        public static new readonly BindableProperty EditColorCommandParameterProperty =
            BindableProperty.Create(nameof(EditColorCommandParameter), typeof(object), typeof(Button));

        /// <summary>
        /// Row height is an int defaulting to 30; since the getter casts the stored value to int, a
        /// value of another numeric type stored here, for example a double, would fail that cast.
        /// </summary>
        public static new readonly BindableProperty RowHeightProperty =
            BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(ListView), 30);

        /// <summary>
        /// The intensity slider and the minimal card layout are both off by default, giving the
        /// full card without a slider.
        /// </summary>
        public static new readonly BindableProperty IsGroupIntensitySliderVisibleProperty =
            BindableProperty.Create(nameof(IsGroupIntensitySliderVisible), typeof(bool), typeof(GroupsListView), false);

        public static new readonly BindableProperty IsMinimalGroupCardProperty =
            BindableProperty.Create(nameof(IsMinimalGroupCard), typeof(bool), typeof(GroupsListView), false);

        public static new readonly BindableProperty IntensityChangedCommandProperty =
            BindableProperty.Create(nameof(IntensityChangedCommand), typeof(ICommand), typeof(GroupsListView));

        /// <summary>
        /// Group names are read-only by default; the focus and unfocus commands below pair with
        /// this flag when names are editable.
        /// </summary>
        public static new readonly BindableProperty IsGroupNameEditableProperty =
            BindableProperty.Create(nameof(IsGroupNameEditable), typeof(bool), typeof(GroupsListView), false);

        public static new readonly BindableProperty GroupNameFocusedCommandProperty =
            BindableProperty.Create(nameof(GroupNameFocusedCommand), typeof(ICommand), typeof(Button));

        public static new readonly BindableProperty GroupNameUnfocusedCommandProperty =
            BindableProperty.Create(nameof(GroupNameUnfocusedCommand), typeof(ICommand), typeof(Button));

        public NewGroupsListView()
        {
            // Builds the element tree declared for this view; GroupsListScrollView exists only
            // after this call, so it must come before the binding-context assignment.
            InitializeComponent();

            // Only the inner scroll view gets this control as its binding context. The control's
            // own context stays inherited from the page, so the page can still bind these
            // properties to its own model while the inner elements bind to the properties here.
            GroupsListScrollView.BindingContext = this;
        }

        /// <summary>
        /// Each wrapper stores through SetValue so that change notification and bindings fire, and
        /// casts on read, relying on the types given when the property was registered.
        /// </summary>
        public IEnumerable<VeldafenGroup> GroupListSource { set => SetValue(GroupListSourceProperty, value); get => (IEnumerable<VeldafenGroup>)GetValue(GroupListSourceProperty); }
        public bool ShouldAllowPullToRefresh { set => SetValue(ShouldAllowPullToRefreshProperty, value); get => (bool)GetValue(ShouldAllowPullToRefreshProperty); }
        public ICommand PullToRefreshCommand { set => SetValue(PullToRefreshCommandProperty, value); get => (ICommand)GetValue(PullToRefreshCommandProperty); }
        /// <summary>
        /// A plain bool, so the host sets it to true while a refresh runs and back to false when
        /// done.
        /// </summary>
        public bool IsRefreshActive { set => SetValue(IsRefreshActiveProperty, value); get => (bool)GetValue(IsRefreshActiveProperty); }

        public ICommand GroupEditTappedCommand { set => SetValue(GroupEditTappedCommandProperty, value); get => (ICommand)GetValue(GroupEditTappedCommandProperty); }
        public bool ShowDisclosureIndicator { set => SetValue(ShowDisclosureIndicatorProperty, value); get => (bool)GetValue(ShowDisclosureIndicatorProperty); }
        public bool ShouldAllowGroupEdit { set => SetValue(ShouldAllowGroupEditProperty, value); get => (bool)GetValue(ShouldAllowGroupEditProperty); }
        public bool LeftHideableButtonIsVisible { set => SetValue(LeftHideableButtonIsVisibleProperty, value); get => (bool)GetValue(LeftHideableButtonIsVisibleProperty); }

        public bool ColorCircleIsVisible { set => SetValue(ColorCircleIsVisibleProperty, value); get => (bool)GetValue(ColorCircleIsVisibleProperty); }

        public ICommand LeftHideableButtonCommand { set => SetValue(LeftHideableButtonCommandProperty, value); get => (ICommand)GetValue(LeftHideableButtonCommandProperty); }

        public bool LeftHideableToggleButtonIsVisible { set => SetValue(LeftHideableToggleButtonIsVisibleProperty, value); get => (bool)GetValue(LeftHideableToggleButtonIsVisibleProperty); }
        public ICommand LeftHideableToggleButtonCommand { set => SetValue(LeftHideableToggleButtonCommandProperty, value); get => (ICommand)GetValue(LeftHideableToggleButtonCommandProperty); }

        public ICommand EditColorCommand { set => SetValue(EditColorCommandProperty, value); get => (ICommand)GetValue(EditColorCommandProperty); }
        /// <summary>
        /// Typed as object with no cast, so any value, including null, passes through unchanged to
        /// the colour-edit command.
        /// </summary>
        public object EditColorCommandParameter { set => SetValue(EditColorCommandParameterProperty, value); get => GetValue(EditColorCommandParameterProperty); }
        public int RowHeight { set => SetValue(RowHeightProperty, value); get => (int)GetValue(RowHeightProperty); }

        public bool IsGroupIntensitySliderVisible { set => SetValue(IsGroupIntensitySliderVisibleProperty, value); get => (bool)GetValue(IsGroupIntensitySliderVisibleProperty); }
        public bool IsMinimalGroupCard { set => SetValue(IsMinimalGroupCardProperty, value); get => (bool)GetValue(IsMinimalGroupCardProperty); }
        public ICommand IntensityChangedCommand { set => SetValue(IntensityChangedCommandProperty, value); get => (ICommand)GetValue(IntensityChangedCommandProperty); }
        /// <summary>
        /// These commands run only while group names are editable, as set by IsGroupNameEditable;
        /// like the other commands they stay null unless bound.
        /// </summary>
        public bool IsGroupNameEditable { set => SetValue(IsGroupNameEditableProperty, value); get => (bool)GetValue(IsGroupNameEditableProperty); }
        public ICommand GroupNameFocusedCommand { set => SetValue(GroupNameFocusedCommandProperty, value); get => (ICommand)GetValue(GroupNameFocusedCommandProperty); }
        public ICommand GroupNameUnfocusedCommand { set => SetValue(GroupNameUnfocusedCommandProperty, value); get => (ICommand)GetValue(GroupNameUnfocusedCommandProperty); }
    }
}
