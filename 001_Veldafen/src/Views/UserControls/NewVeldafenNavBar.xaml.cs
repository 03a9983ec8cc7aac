/*
 * A navigation bar control that exposes bindable page name, title, flyout command and flyout
 * button visibility, and keeps a master power switch in step with the global light state. A user
 * toggle of the switch publishes a MasterPowerButtonTappedEvent through the global event
 * aggregator. The AllLightsAreOff and AtLeastOneLightOn events set the switch with that handler
 * detached, so state updates are not sent back out as taps. Both constructors finish in
 * InitializeNavBar, which needs RootGrid and MasterPowerSwitch to be assigned first.
 */
using System.Windows.Input;
using Veldafen.Services;
using Xamarin.Forms;

namespace Veldafen.Views.UserControls {
    public partial class NewVeldafenNavBar {
        /// <summary>
        /// Both string properties default to "Title" and bind two-way.
        /// </summary>
        public static readonly BindableProperty PageNameBindableProperty =
            BindableProperty.Create(
                nameof(PageName),
                typeof(string),
                typeof(NewVeldafenNavBar),
                "Title",
                BindingMode.TwoWay);

        public static readonly BindableProperty NavBarBindableTitleProperty =
            BindableProperty.Create(
                nameof(NavBarBindableTitle),
                typeof(string),
                typeof(NewVeldafenNavBar),
                "Title",
                BindingMode.TwoWay);

        /// <summary>
        /// With no binding the command is null and the flyout button defaults to hidden.
        /// </summary>
        public static readonly BindableProperty FlyoutCommandProperty =
            BindableProperty.Create(
                nameof(FlyoutCommand),
                typeof(ICommand),
                typeof(NewVeldafenHeaderGrid),
                default(ICommand),
                BindingMode.TwoWay);

        public static readonly BindableProperty IsFlyoutButtonVisibleProperty =
            BindableProperty.Create(
                nameof(IsFlyoutButtonVisible),
                typeof(bool),
                typeof(NewVeldafenHeaderGrid),
                default(bool),
                BindingMode.TwoWay);

        public string PageName {
            get => (string) GetValue(PageNameBindableProperty);
            set => SetValue(PageNameBindableProperty, value);
        }

        public string NavBarBindableTitle {
            get => (string) GetValue(NavBarBindableTitleProperty);
            set => SetValue(NavBarBindableTitleProperty, value);
        }

        public ICommand FlyoutCommand {
            get => (ICommand) GetValue(FlyoutCommandProperty);
            set => SetValue(FlyoutCommandProperty, value);
        }

        public bool IsFlyoutButtonVisible {
            get => (bool) GetValue(IsFlyoutButtonVisibleProperty);
            set => SetValue(IsFlyoutButtonVisibleProperty, value);
        }

        /// <summary>
        /// InitializeComponent runs first because InitializeNavBar uses RootGrid and
        /// MasterPowerSwitch.
        /// </summary>
        public NewVeldafenNavBar() {
            InitializeComponent();
            InitializeNavBar();
        }

        /// <summary>
        /// Skips InitializeComponent and assigns the grid and switch directly, then runs the same
        /// setup.
        /// </summary>
        public NewVeldafenNavBar(Grid testRootGrid, Switch testMasterPowerSwitch) {
            RootGrid = testRootGrid;
            MasterPowerSwitch = testMasterPowerSwitch;
            InitializeNavBar();
        }

        private void InitializeNavBar() {
            // Bindings inside the grid resolve against this control's properties, leaving the
            // control's own BindingContext untouched.
            RootGrid.BindingContext = this;
            InitializeMasterPowerSwitchState();
            SubscribeToPowerSwitchEvents();
        }

        private void InitializeMasterPowerSwitchState() {
            // The starting state is set before the handler is attached, so it does not publish a
            // tap event.
            MasterPowerSwitch.IsToggled = Globals.AtLeastOneLightOn;
            MasterPowerSwitch.Toggled += PublishMasterPowerButtonTappedEvent;
        }

        /// <summary>
        /// Sender and toggle value are ignored, and the event carries no payload.
        /// </summary>
        private static void PublishMasterPowerButtonTappedEvent(object sender, ToggledEventArgs e) {
            Globals.GlobalEventAggregator.GetEvent<MasterPowerButtonTappedEvent>().Publish();
        }

        private void SubscribeToPowerSwitchEvents() {
            Globals.GlobalEventAggregator.GetEvent<AllLightsAreOffEvent>().Subscribe(OnAllLightsAreOff);
            Globals.GlobalEventAggregator.GetEvent<AtLeastOneLightOnEvent>().Subscribe(OnAtLeastOneLightOnEvent);
        }

        private void OnAllLightsAreOff() {
            // The handler is detached while the value is set, so this change is not published as a
            // user tap.
            MasterPowerSwitch.Toggled -= PublishMasterPowerButtonTappedEvent;
            MasterPowerSwitch.IsToggled = false;
            MasterPowerSwitch.Toggled += PublishMasterPowerButtonTappedEvent;
        }

        private void OnAtLeastOneLightOnEvent() {
            MasterPowerSwitch.Toggled -= PublishMasterPowerButtonTappedEvent;
            MasterPowerSwitch.IsToggled = true;
            MasterPowerSwitch.Toggled += PublishMasterPowerButtonTappedEvent;
        }
    }
}
