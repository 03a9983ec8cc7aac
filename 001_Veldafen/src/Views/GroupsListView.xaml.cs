using System.Collections.Generic;
using System.Windows.Input;
using System.Linq;
using Xamarin.Forms;
using Veldafen.Models;
using Veldafen.Views.WrappedViews.Interfaces;
using Veldafen.Views.WrappedViews;

namespace Veldafen.Views
{
    /// <summary>
    /// A list view, optimized for groups of lighting modules.
    /// </summary>
    public partial class GroupsListView : ContentView
    {
        /// <summary>
        /// BindableProperty for the list of groups to be displayed.
        /// </summary>
        public static readonly BindableProperty GroupListSourceProperty =
            BindableProperty.Create(propertyName: "GroupListSource",
                                    returnType: typeof(IEnumerable<VeldafenGroup>),
                                    declaringType: typeof(GroupsListView),
                                    defaultValue: null,
                                    propertyChanged: null);

        /// <summary>
        /// BindableProperty for determining whether to allow pull to refresh.
        /// </summary>
        public static readonly BindableProperty ShouldAllowPullToRefreshProperty =
            BindableProperty.Create(propertyName: "ShouldAllowPullToRefresh",
                                    returnType: typeof(bool),
                                    declaringType: typeof(GroupsListView),
                                    defaultValue: false,
                                    propertyChanged: null);

        /// <summary>
        /// BindableProperty for adding a pull to refresh command.
        /// </summary>
        public static readonly BindableProperty PullToRefreshCommandProperty =
           BindableProperty.Create(propertyName: "PullToRefreshCommand",
                                   returnType: typeof(ICommand),
                                   declaringType: typeof(GroupsListView),
                                   defaultValue: null,
                                   propertyChanged: null);

        /// <summary>
        /// BindableProperty for determining whether or not the refresh is active.
        /// </summary>
        public static readonly BindableProperty IsRefreshActiveProperty =
            BindableProperty.Create(propertyName: "IsRefreshActive",
                                    returnType: typeof(bool),
                                    declaringType: typeof(ListView),
                                    defaultValue: false,
                                    propertyChanged: null);

        /// <summary>
        /// BindableProperty for adding an edit group command.
        /// </summary>
        public static readonly BindableProperty GroupEditTappedCommandProperty =
           BindableProperty.Create(propertyName: "GroupEditTappedCommand",
                                   returnType: typeof(ICommand),
                                   declaringType: typeof(GroupsListView),
                                   defaultValue: null,
                                   propertyChanged: null);

        /// <summary>
        /// BindableProperty for determining whether or not to show disclosure indicators.
        /// </summary>
        public static readonly BindableProperty ShowDisclosureIndicatorProperty =
            BindableProperty.Create(propertyName: "ShowDisclosureIndicator",
                                    returnType: typeof(bool),
                                    declaringType: typeof(GroupsListView),
                                    defaultValue: false,
                                    propertyChanged: null);

        /// <summary>
        /// BindableProperty for determining whether or not to allow group edit.
        /// </summary>
        public static readonly BindableProperty ShouldAllowGroupEditProperty =
            BindableProperty.Create(propertyName: "ShouldAllowGroupEdit",
                                    returnType: typeof(bool),
                                    declaringType: typeof(GroupsListView),
                                    defaultValue: true,
                                    propertyChanged: null);

        /// <summary>
        /// BindableProperty for determining whether or not to show left hideable buttons.
        /// </summary>
        public static readonly BindableProperty LeftHideableButtonIsVisibleProperty =
            BindableProperty.Create(propertyName: "LeftHideableButtonIsVisible",
                                    returnType: typeof(bool),
                                    declaringType: typeof(GroupsListView),
                                    defaultValue: false,
                                    propertyChanged: null);

        /// <summary>
        /// BindableProperty for adding a left hideable button command.
        /// </summary>
        public static readonly BindableProperty LeftHideableButtonCommandProperty =
           BindableProperty.Create(propertyName: "LeftHideableButtonCommand",
                                   returnType: typeof(ICommand),
                                   declaringType: typeof(GroupsListView),
                                   defaultValue: null,
                                   propertyChanged: null);

        /// <summary>
        /// BindableProperty for determining whether or not to show left hideable toggle buttons.
        /// </summary>
        public static readonly BindableProperty LeftHideableToggleButtonIsVisibleProperty =
            BindableProperty.Create(propertyName: "LeftHideableToggleButtonIsVisible",
                                    returnType: typeof(bool),
                                    declaringType: typeof(GroupsListView),
                                    defaultValue: false,
                                    propertyChanged: null);

        /// <summary>
        /// BindableProperty for adding a left hideable toggle button command.
        /// </summary>
        public static readonly BindableProperty LeftHideableToggleButtonCommandProperty =
           BindableProperty.Create(propertyName: "LeftHideableToggleButtonCommand",
                                   returnType: typeof(ICommand),
                                   declaringType: typeof(GroupsListView),
                                   defaultValue: null,
                                   propertyChanged: null);

        /// <summary>
        /// BindableProperty for handling command when user tap on ellipsis.
        /// </summary>
        public static readonly BindableProperty EditColorCommandProperty =
            BindableProperty.Create(propertyName: "EditColorCommand",
                                    returnType: typeof(ICommand),
                                    declaringType: typeof(Button),
                                    defaultValue: null,
                                    propertyChanged: null);

        /// <summary>
        /// BindableProperty for handling command parameter when user tap on ellipsis.
        /// </summary>
        public static readonly BindableProperty EditColorCommandParameterProperty =
            BindableProperty.Create(propertyName: "EditColorCommandParameter",
                                    returnType: typeof(object),
                                    declaringType: typeof(Button),
                                    defaultValue: null,
                                    propertyChanged: null);
        /// <summary>
        /// BindableProperty for setting the row height.
        /// </summary>
        public static readonly BindableProperty RowHeightProperty =
           BindableProperty.Create(propertyName: "RowHeight",
                                   returnType: typeof(int),
                                   declaringType: typeof(ListView),
                                   defaultValue: 30);

        /// <summary>
        /// BindableProperty for determining whether or not to show group intensity slider.
        /// </summary>
        public static readonly BindableProperty IsGroupIntensitySliderVisibleProperty =
            BindableProperty.Create(propertyName: "IsGroupIntensitySliderVisible",
                                    returnType: typeof(bool),
                                    declaringType: typeof(GroupsListView),
                                    defaultValue: false,
                                    propertyChanged: null);

        /// <summary>
        /// BindableProperty for determining if this group card is a minimal card.
        /// </summary>
        public static readonly BindableProperty IsMinimalGroupCardProperty =
            BindableProperty.Create(propertyName: "IsMinimalGroupCard",
                                    returnType: typeof(bool),
                                    declaringType: typeof(GroupsListView),
                                    defaultValue: false,
                                    propertyChanged: null);

        /// <summary>
        /// BindableProperty for handling command when group card's intensity slider is released.
        /// </summary>
        public static readonly BindableProperty IntensityChangedCommandProperty =
            BindableProperty.Create(propertyName: "IntensityChangedCommand",
                                    returnType: typeof(ICommand),
                                    declaringType: typeof(GroupsListView),
                                    defaultValue: null,
                                    propertyChanged: null);

        /// <summary>
        /// BindableProperty for determining whether group name is editable.
        /// </summary>
        public static readonly BindableProperty IsGroupNameEditableProperty =
            BindableProperty.Create(propertyName: "IsGroupNameEditable",
                                    returnType: typeof(bool),
                                    declaringType: typeof(GroupsListView),
                                    defaultValue: false,
                                    propertyChanged: null);

        /// <summary>
        /// BindableProperty for setting group's name focused command.
        /// </summary>
        public static readonly BindableProperty GroupNameFocusedCommandProperty =
            BindableProperty.Create(propertyName: "GroupNameFocusedCommand",
                                    returnType: typeof(ICommand),
                                    declaringType: typeof(Button),
                                    defaultValue: null,
                                    propertyChanged: null);

        /// <summary>
        /// BindableProperty for setting group's name unfocused command.
        /// </summary>
        public static readonly BindableProperty GroupNameUnfocusedCommandProperty =
            BindableProperty.Create(propertyName: "GroupNameUnfocusedCommand",
                                    returnType: typeof(ICommand),
                                    declaringType: typeof(Button),
                                    defaultValue: null,
                                    propertyChanged: null);

        /// <summary>
        /// BindableProperty for scrolling to the selected group when the page is opened.
        /// </summary>
        public static readonly BindableProperty GroupToScrollToProperty =
		    BindableProperty.Create(propertyName: "GroupToScrollTo",
                                    returnType: typeof(string),
                                    declaringType: typeof(GroupsListView),
                                    defaultValue: null,
                                    propertyChanged: OnPropertyChanged);

        private IListViewWrapper _groupListViewWrapper;
        public GroupsListView()
        {
            // Must run before the next two lines, because it creates the GroupListView field they
            // use.
            InitializeComponent();

            // Point the inner ListView's own bindings (ItemsSource, RowHeight, pull-to-refresh) at
            // this view's bindable properties instead of the inherited Prism view model. The card
            // bindings use x:Reference to groupsListView, so they do not depend on this. Each row
            // still gets its VeldafenGroup as its context.
            GroupListView.BindingContext = this;
            // Built after InitializeComponent for the same reason; OnPropertyChanged reaches the
            // list only through this wrapper.
            _groupListViewWrapper = new ListViewWrapper(GroupListView);
        }

        /// <summary>
        /// Skips InitializeComponent, so no XAML is loaded and GroupListView stays null. Only the
        /// scroll logic that goes through the wrapper works on an instance built this way.
        /// </summary>
        public GroupsListView(IListViewWrapper mockListView)
        {
            _groupListViewWrapper = mockListView;
        }

        /// <summary>
        /// The list of groups to display.
        /// </summary>
        public IEnumerable<VeldafenGroup> GroupListSource
        {
            // Null until bound; the ListView then shows no rows.
            get { return (IEnumerable<VeldafenGroup>)GetValue(GroupListSourceProperty); }
            set { SetValue(GroupListSourceProperty, value); }
        }

        /// <summary>
        /// Whether or not to show pull to refresh.
        /// </summary>
        public bool ShouldAllowPullToRefresh
        {
            // Defaults to false, so pull-to-refresh is off unless a page turns it on.
            get { return (bool)GetValue(ShouldAllowPullToRefreshProperty); }
            set { SetValue(ShouldAllowPullToRefreshProperty, value); }
        }

        /// <summary>
        /// Command to run on pull to refresh.
        /// </summary>
        public ICommand PullToRefreshCommand
        {
            // Only reachable when ShouldAllowPullToRefresh is true. The ListView does not pass a
            // parameter.
            get { return (ICommand)GetValue(PullToRefreshCommandProperty); }
            set { SetValue(PullToRefreshCommandProperty, value); }
        }

        /// <summary>
        /// Whether or not the refresh is active.
        /// </summary>
        public bool IsRefreshActive
        {
            // Bound to ListView.IsRefreshing, which binds two-way by default, so a pull sets it to
            // true. The refresh command should set it back to false to hide the spinner.
            get { return (bool)GetValue(IsRefreshActiveProperty); }
            set { SetValue(IsRefreshActiveProperty, value); }
        }

        /// <summary>
        /// Edit tapped command for each group
        /// </summary>
        public ICommand GroupEditTappedCommand
        {
            // Receives the tapped VeldafenGroup as its parameter.
            get { return (ICommand)GetValue(GroupEditTappedCommandProperty); }
            set { SetValue(GroupEditTappedCommandProperty, value); }
        }

        /// <summary>
        /// Whether or not the row should have a disclosure indicator
        /// </summary>
        public bool ShowDisclosureIndicator
        {
            get { return (bool)GetValue(ShowDisclosureIndicatorProperty); }
            set { SetValue(ShowDisclosureIndicatorProperty, value); }
        }

        /// <summary>
        /// Whether or not the user can select on the group
        /// </summary>
        public bool ShouldAllowGroupEdit
        {
            // Defaults to true. The XAML inverts it into each card's InputTransparent, so false
            // makes every card ignore touches.
            get { return (bool)GetValue(ShouldAllowGroupEditProperty); }
            set { SetValue(ShouldAllowGroupEditProperty, value); }
        }

        /// <summary>
        /// Whether or not to display the button indicating what the button should be when swiping right
        /// </summary>
        public bool LeftHideableButtonIsVisible
        {
            // Defaults to false; every card always keeps its right hideable button hidden
            // regardless of this.
            get { return (bool)GetValue(LeftHideableButtonIsVisibleProperty); }
            set { SetValue(LeftHideableButtonIsVisibleProperty, value); }
        }

        /// <summary>
        /// The command to apply when the left button is pressed
        /// </summary>
        public ICommand LeftHideableButtonCommand
        {
            // Receives the tapped VeldafenGroup as its parameter; the button always shows the
            // delete image.
            get { return (ICommand)GetValue(LeftHideableButtonCommandProperty); }
            set { SetValue(LeftHideableButtonCommandProperty, value); }
        }

        /// <summary>
        /// Whether or not to display the button indicating what the toggle button should be when swiping right
        /// </summary>
        public bool LeftHideableToggleButtonIsVisible
        {
            get { return (bool)GetValue(LeftHideableToggleButtonIsVisibleProperty); }
            set { SetValue(LeftHideableToggleButtonIsVisibleProperty, value); }
        }

        /// <summary>
        /// The command to apply when the left toggle button is pressed
        /// </summary>
        public ICommand LeftHideableToggleButtonCommand
        {
            // Receives the tapped VeldafenGroup. The toggle image follows that group's IsSelected
            // through the card's DataTriggers: unchecked when false, checked when true. The
            // command must flip IsSelected for the image to change.
            get { return (ICommand)GetValue(LeftHideableToggleButtonCommandProperty); }
            set { SetValue(LeftHideableToggleButtonCommandProperty, value); }
        }

        /// <summary>
        /// Command for edit color page, visible when editing group card
        /// </summary>
        public ICommand EditColorCommand
        {
            // Receives the tapped VeldafenGroup as its parameter, taken from the row rather than
            // from EditColorCommandParameter.
            get { return (ICommand)GetValue(EditColorCommandProperty); }
            set { SetValue(EditColorCommandProperty, value); }
        }

        /// <summary>
        /// Command parameter for edit color page
        /// </summary>
        public object EditColorCommandParameter
        {
            get { return (object)GetValue(EditColorCommandParameterProperty); }
            set { SetValue(EditColorCommandParameterProperty, value); }
        }

        /// <summary>
        /// The row height
        /// </summary>
        public int RowHeight
        {
            // Defaults to 30 and is bound straight to the ListView's RowHeight.
            get { return (int)GetValue(RowHeightProperty); }
            set { SetValue(RowHeightProperty, value); }
        }

        /// <summary>
        /// Whether or not to display group intensity slider
        /// </summary>
        public bool IsGroupIntensitySliderVisible
        {
            get { return (bool)GetValue(IsGroupIntensitySliderVisibleProperty); }
            set { SetValue(IsGroupIntensitySliderVisibleProperty, value); }
        }

        /// <summary>
        /// Determines if this group card is a minimal card. 
        /// </summary>
        public bool IsMinimalGroupCard
        {
            get { return (bool)GetValue(IsMinimalGroupCardProperty); }
            set { SetValue(IsMinimalGroupCardProperty, value); }
        }

        /// <summary>
        /// Command to apply when users release group card's intensity slider.
        /// </summary>
        public ICommand IntensityChangedCommand
        {
            // Bound to each card's IntensitySliderReleasedCommand. This view sets no parameter for
            // it.
            get { return (ICommand)GetValue(IntensityChangedCommandProperty); }
            set { SetValue(IntensityChangedCommandProperty, value); }
        }

        /// <summary>
        /// Whether or not group's name is editable
        /// </summary>
        public bool IsGroupNameEditable
        {
            get { return (bool)GetValue(IsGroupNameEditableProperty); }
            set { SetValue(IsGroupNameEditableProperty, value); }
        }

        /// <summary>
        /// Sets group's focused command
        /// </summary>
        public ICommand GroupNameFocusedCommand
        {
            // Passed to every card unchanged; this view adds no group parameter.
            get { return (ICommand)GetValue(GroupNameFocusedCommandProperty); }
            set { SetValue(GroupNameFocusedCommandProperty, value); }
        }

        /// <summary>
        /// Sets group's unfocused command
        /// </summary>
        public ICommand GroupNameUnfocusedCommand
        {
            // Passed to every card unchanged; this view adds no group parameter.
            get { return (ICommand)GetValue(GroupNameUnfocusedCommandProperty); }
            set { SetValue(GroupNameUnfocusedCommandProperty, value); }
        }

        /// <summary>
        /// Group to scroll to
        /// </summary>
        public string GroupToScrollTo
        {
            // Compared against VeldafenGroup.GroupNumber; null means no scroll.
            get { return (string)GetValue(GroupToScrollToProperty); }
            set { SetValue(GroupToScrollToProperty, value); }
        }

        /// <summary>
        /// Runs only when GroupToScrollTo actually changes, because SetValue ignores a value equal
        /// to the current one. Setting the same group number twice does not scroll a second time;
        /// the value must change or be cleared first.
        /// </summary>
        private static void OnPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // If the items are not bound yet, or the value is cleared to null, nothing happens. A
            // value set before the items arrive is not applied later; GroupToScrollTo has to
            // change again once ItemsSource is filled.
            var listViewWrapper = ((GroupsListView)bindable)._groupListViewWrapper;
            if (listViewWrapper.ItemsSource is null || newValue is null)
            {
                return;
            }

            // Matches on GroupNumber, not on the display name, with exact case-sensitive string
            // equality. The first matching group wins if numbers repeat. Cast throws if
            // ItemsSource holds anything that is not a VeldafenGroup.
            var selectedGroup = listViewWrapper.ItemsSource.Cast<VeldafenGroup>().FirstOrDefault(group => group.GroupNumber == (string)newValue);
            // An unknown group number leaves the scroll position as it is and raises no error.
            if (selectedGroup is null)
            {
                return;
            }

            // Centres the group in the list with animation rather than pinning it to the top or
            // bottom edge.
            listViewWrapper.ScrollTo(selectedGroup, ScrollToPosition.Center, animated: true);
        }

    }
}
