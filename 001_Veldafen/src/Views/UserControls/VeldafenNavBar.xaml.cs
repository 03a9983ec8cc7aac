using System.Windows.Input;
using Veldafen.Services;
using Xamarin.Forms;

namespace Veldafen.Views.UserControls
{
    /// <summary>
    /// The classic pages' top bar: back or site button on the left; save, settings and the master
    /// power switch on the right. Each part shows only when its Should... or Is... property says
    /// so; the power switch shows unless ShouldShowPowerButton is false. Like NewVeldafenNavBar,
    /// the switch publishes MasterPowerButtonTappedEvent when the user flips it and follows the
    /// lights' state from AllLightsAreOffEvent and AtLeastOneLightOnEvent.
    /// </summary>
    public partial class VeldafenNavBar : ContentView
    {
        public static readonly BindableProperty ShouldShowBackButtonProperty =
            BindableProperty.Create(nameof(ShouldShowBackButton), typeof(bool), typeof(VeldafenNavBar), false);

        public static readonly BindableProperty BackButtonTappedCommandProperty =
            BindableProperty.Create(nameof(BackButtonTappedCommand), typeof(ICommand), typeof(VeldafenNavBar));

        public static readonly BindableProperty ShouldShowSiteButtonProperty =
            BindableProperty.Create(nameof(ShouldShowSiteButton), typeof(bool), typeof(VeldafenNavBar), false);

        public static readonly BindableProperty SiteButtonTextProperty =
            BindableProperty.Create(nameof(SiteButtonText), typeof(string), typeof(VeldafenNavBar), string.Empty);

        public static readonly BindableProperty SiteButtonTappedCommandProperty =
            BindableProperty.Create(nameof(SiteButtonTappedCommand), typeof(ICommand), typeof(VeldafenNavBar));

        public static readonly BindableProperty IsSaveButtonVisibleProperty =
            BindableProperty.Create(nameof(IsSaveButtonVisible), typeof(bool), typeof(VeldafenNavBar), false);

        public static readonly BindableProperty SaveCommandProperty =
            BindableProperty.Create(nameof(SaveCommand), typeof(ICommand), typeof(VeldafenNavBar));

        public static readonly BindableProperty ShouldShowSettingsButtonProperty =
            BindableProperty.Create(nameof(ShouldShowSettingsButton), typeof(bool), typeof(VeldafenNavBar), false);

        public static readonly BindableProperty SettingsButtonTappedCommandProperty =
            BindableProperty.Create(nameof(SettingsButtonTappedCommand), typeof(ICommand), typeof(VeldafenNavBar));

        public static readonly BindableProperty ShouldShowPowerButtonProperty =
            BindableProperty.Create(nameof(ShouldShowPowerButton), typeof(bool), typeof(VeldafenNavBar), true);

        public VeldafenNavBar()
        {
            InitializeComponent();

            // The bar's own parts bind to these properties; the properties themselves bind to
            // the hosting page's view model.
            RootGrid.BindingContext = this;

            // The switch is set before its handler is attached, so building the bar publishes
            // nothing.
            MasterPowerSwitch.IsToggled = Globals.AtLeastOneLightOn;
            MasterPowerSwitch.Toggled += PublishMasterPowerButtonTappedEvent;
            Globals.GlobalEventAggregator.GetEvent<AllLightsAreOffEvent>().Subscribe(OnAllLightsAreOff);
            Globals.GlobalEventAggregator.GetEvent<AtLeastOneLightOnEvent>().Subscribe(OnAtLeastOneLightOn);
        }

        public bool ShouldShowBackButton
        {
            get => (bool)GetValue(ShouldShowBackButtonProperty);
            set => SetValue(ShouldShowBackButtonProperty, value);
        }

        public ICommand BackButtonTappedCommand
        {
            get => (ICommand)GetValue(BackButtonTappedCommandProperty);
            set => SetValue(BackButtonTappedCommandProperty, value);
        }

        public bool ShouldShowSiteButton
        {
            get => (bool)GetValue(ShouldShowSiteButtonProperty);
            set => SetValue(ShouldShowSiteButtonProperty, value);
        }

        public string SiteButtonText
        {
            get => (string)GetValue(SiteButtonTextProperty);
            set => SetValue(SiteButtonTextProperty, value);
        }

        public ICommand SiteButtonTappedCommand
        {
            get => (ICommand)GetValue(SiteButtonTappedCommandProperty);
            set => SetValue(SiteButtonTappedCommandProperty, value);
        }

        public bool IsSaveButtonVisible
        {
            get => (bool)GetValue(IsSaveButtonVisibleProperty);
            set => SetValue(IsSaveButtonVisibleProperty, value);
        }

        public ICommand SaveCommand
        {
            get => (ICommand)GetValue(SaveCommandProperty);
            set => SetValue(SaveCommandProperty, value);
        }

        public bool ShouldShowSettingsButton
        {
            get => (bool)GetValue(ShouldShowSettingsButtonProperty);
            set => SetValue(ShouldShowSettingsButtonProperty, value);
        }

        public ICommand SettingsButtonTappedCommand
        {
            get => (ICommand)GetValue(SettingsButtonTappedCommandProperty);
            set => SetValue(SettingsButtonTappedCommandProperty, value);
        }

        public bool ShouldShowPowerButton
        {
            get => (bool)GetValue(ShouldShowPowerButtonProperty);
            set => SetValue(ShouldShowPowerButtonProperty, value);
        }

        private static void PublishMasterPowerButtonTappedEvent(object sender, ToggledEventArgs e)
        {
            Globals.GlobalEventAggregator.GetEvent<MasterPowerButtonTappedEvent>().Publish();
        }

        /// <summary>
        /// The handler is detached while the switch follows the lights, so this change does not
        /// publish a tap and toggle the lights again.
        /// </summary>
        private void OnAllLightsAreOff()
        {
            MasterPowerSwitch.Toggled -= PublishMasterPowerButtonTappedEvent;
            MasterPowerSwitch.IsToggled = false;
            MasterPowerSwitch.Toggled += PublishMasterPowerButtonTappedEvent;
        }

        private void OnAtLeastOneLightOn()
        {
            MasterPowerSwitch.Toggled -= PublishMasterPowerButtonTappedEvent;
            MasterPowerSwitch.IsToggled = true;
            MasterPowerSwitch.Toggled += PublishMasterPowerButtonTappedEvent;
        }
    }
}
