/*
 * Builds the controller detail screen in code. InitializeComponent creates page styles, a nav bar,
 * a scrolling two-column detail grid, Save and Delete buttons and a busy overlay, and binds each
 * one to view-model properties by path. Prism's ViewModelLocator wires up the binding context, and
 * the page's Appearing and Disappearing events are sent to commands. Static helpers put labels,
 * separators and buttons into grid cells, so the row numbers used in InitializeComponent must fit
 * the fifteen row definitions of the detail grid.
 */
using Plugin.Messaging;
using Xamarin.Forms;
using Veldafen.Helpers;
using Veldafen.Models;
using Xamarin.Forms.PlatformConfiguration;
using Prism.Events;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Veldafen.Views.Behaviors;
using Veldafen.Views.Resources.Languages;
using Veldafen.Views.UserControls;
using Prism.Behaviors;
using EventToCommandBehavior = Prism.Behaviors.EventToCommandBehavior;

namespace Veldafen.Views
{
    public partial class ControllerDetailPage : ContentPage
    {
        /// <summary>
        /// Holds the page itself. The name validator binds IsValid through this source because a
        /// behavior does not inherit the page's BindingContext.
        /// </summary>
        private ControllerDetailPage controllerDetailPage;
        private Xamarin.Forms.Grid HeaderGrid;
        private Xamarin.Forms.StackLayout ControllerInformation;
        private Xamarin.Forms.Grid ControllerDetailGrid;
        private Xamarin.Forms.Entry ControllerCustomNameEntry;
        private Xamarin.Forms.Label ControllerNameLabel;
        private Xamarin.Forms.Label ControllerIpAddressLabel;
        private Xamarin.Forms.Label ControllerPortLabel;
        private Xamarin.Forms.Label ControllerStatusLabel;
        private Xamarin.Forms.Grid ConnectionStatusGrid;
        private Xamarin.Forms.Button NavigateToChassisStatus;
        private Xamarin.Forms.Grid FirmwareGrid;
        private Xamarin.Forms.Label FacepackAppVersionNumber;
        private Xamarin.Forms.Label FacepackBootloaderVersionNumber;
        private Xamarin.Forms.Label ChassisVersionNumber;
        private Xamarin.Forms.Label WiFiAppVersionNumber;
        private Xamarin.Forms.Label WiFiBootloaderVersionNumber;
        private Xamarin.Forms.Label WiFiChipsetVersionNumber;
        private Xamarin.Forms.Button continueEditSiteDetailsButton;
        private Xamarin.Forms.Button DeleteControllerButton;

        public ControllerDetailPage()
        {
            // This must run first, because it creates every control field and sets Content.
            InitializeComponent();
            this.On<iOS>().SetUseSafeArea(true);
        }

        /// <summary>
        /// The two keyless styles are implicit, so they apply to every Label and BoxView on this
        /// page. That is why separators get their colour and two-column span without setting them.
        /// </summary>
        private void InitializeComponent()
        {
            controllerDetailPage = this;

            var pageResources = new ResourceDictionary();
            var defaultLabelStyle = new Style(typeof(Xamarin.Forms.Label));
            defaultLabelStyle.Setters.Add(new Setter { Property = Xamarin.Forms.Label.TextColorProperty, Value = Color.White });
            defaultLabelStyle.Setters.Add(new Setter { Property = Xamarin.Forms.View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            pageResources.Add(defaultLabelStyle);
            var separatorStyle = new Style(typeof(Xamarin.Forms.BoxView));
            separatorStyle.Setters.Add(new Setter { Property = Xamarin.Forms.VisualElement.BackgroundColorProperty, Value = Color.FromHex("#67CBF1") });
            separatorStyle.Setters.Add(new Setter { Property = Xamarin.Forms.Grid.ColumnSpanProperty, Value = 2 });
            pageResources.Add(separatorStyle);
            Resources = pageResources;

            this.On<iOS>().SetUseSafeArea(true);
            Prism.Mvvm.ViewModelLocator.SetAutowireViewModel(this, true);
            SetDynamicResource(Xamarin.Forms.VisualElement.BackgroundColorProperty, "DefaultPageBackgroundColor");
            AutomationId = "controllerDetailPage";
            Behaviors.Add(CreatePageEventBehavior("Appearing", "OnPageAppearingCommand"));
            Behaviors.Add(CreatePageEventBehavior("Disappearing", "OnPageDisappearingCommand"));

            var rootGrid = new Xamarin.Forms.Grid { BackgroundColor = Color.FromHex("#003C58") };
            var pageLayout = new Xamarin.Forms.StackLayout { Spacing = 0 };

            var navBar = new VeldafenNavBar();
            navBar.SetValue(VeldafenNavBar.ShouldShowBackButtonProperty, true);
            navBar.SetBinding(VeldafenNavBar.BackButtonTappedCommandProperty, "BackButtonTappedCommand");
            pageLayout.Children.Add(navBar);

            HeaderGrid = new Xamarin.Forms.Grid { AutomationId = "HeaderGrid" };
            HeaderGrid.SetDynamicResource(Xamarin.Forms.VisualElement.StyleProperty, "headerGrid");
            HeaderGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            HeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            HeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            HeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var headerLabel = new Xamarin.Forms.Label { Text = AppResources.ControllerDetailPage_ControllerGrid_Text };
            Xamarin.Forms.Grid.SetColumn(headerLabel, 1);
            headerLabel.SetDynamicResource(Xamarin.Forms.VisualElement.StyleProperty, "veldafenHeaderLabel");
            HeaderGrid.Children.Add(headerLabel);
            pageLayout.Children.Add(HeaderGrid);

            pageLayout.Children.Add(new Xamarin.Forms.BoxView { BackgroundColor = Color.Transparent, HeightRequest = 20 });

            ControllerInformation = new Xamarin.Forms.StackLayout
            {
                AutomationId = "ControllerInformation",
                Padding = new Thickness(8, 0)
            };

            ControllerDetailGrid = new Xamarin.Forms.Grid
            {
                AutomationId = "ControllerDetailGrid",
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 15
            };
            var line = new GridLength(1);
            var auto = GridLength.Auto;
            foreach (var height in new[] { auto, auto, line, auto, auto, line, auto, auto, line, auto, auto, line, auto, auto, auto })
            {
                ControllerDetailGrid.RowDefinitions.Add(new RowDefinition { Height = height });
            }
            ControllerDetailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ControllerDetailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var customNameLabel = AddLabel(ControllerDetailGrid, 0, 0, AppResources.ControllerDetailPage_ControllerCustomName_Text);
            customNameLabel.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "IsCustomControllerNameVisible");

            ControllerCustomNameEntry = new Xamarin.Forms.Entry
            {
                FontSize = 18,
                TextColor = Color.White,
                BackgroundColor = Color.Transparent,
                Placeholder = AppResources.ControllerDetailPage_ControllerCustomName_Placeholder,
                AutomationId = "ControllerCustomNameEntry"
            };
            Xamarin.Forms.Grid.SetRow(ControllerCustomNameEntry, 0);
            Xamarin.Forms.Grid.SetColumn(ControllerCustomNameEntry, 1);
            ControllerCustomNameEntry.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "IsCustomControllerNameVisible");
            ControllerCustomNameEntry.SetBinding(Xamarin.Forms.Entry.TextProperty, "CustomControllerName");
            var nameLengthValidator = new MinMaxLengthValidatorBehavior();
            nameLengthValidator.SetValue(MinMaxLengthValidatorBehavior.MaxLengthProperty, 20);
            nameLengthValidator.SetValue(MinMaxLengthValidatorBehavior.MinLengthProperty, 1);
            nameLengthValidator.SetBinding(MinMaxLengthValidatorBehavior.IsValidProperty,
                new Binding("BindingContext.IsCustomControllerNameValidLength", source: controllerDetailPage));
            ControllerCustomNameEntry.Behaviors.Add(nameLengthValidator);
            ControllerDetailGrid.Children.Add(ControllerCustomNameEntry);

            AddLabel(ControllerDetailGrid, 1, 0, AppResources.ControllerDetailPage_ControllerName_Text);
            ControllerNameLabel = AddValueLabel(ControllerDetailGrid, 1, 1, "Controller.Name", 18, "ControllerNameLabel");

            AddSeparator(ControllerDetailGrid, 2).IsVisible = true;

            AddLabel(ControllerDetailGrid, 3, 0, AppResources.Generic_IPAddressPrompt_Text);
            ControllerIpAddressLabel = AddValueLabel(ControllerDetailGrid, 3, 1, "Controller.IpAddress", 17, "ControllerIpAddressLabel");

            AddLabel(ControllerDetailGrid, 4, 0, AppResources.Generic_PortPrompt_Text);
            ControllerPortLabel = AddValueLabel(ControllerDetailGrid, 4, 1, "Controller.Port", 18, "ControllerPortLabel");

            AddSeparator(ControllerDetailGrid, 5);

            AddLabel(ControllerDetailGrid, 6, 0, AppResources.ControllerDetailPage_ControllerStatus_Text);
            ControllerStatusLabel = AddValueLabel(ControllerDetailGrid, 6, 1, "Controller.ConnectionStatus", 18, "ControllerStatusLabel");

            ConnectionStatusGrid = new Xamarin.Forms.Grid
            {
                AutomationId = "ConnectionStatusGrid",
                Padding = new Thickness(23, 0, 0, 0)
            };
            Xamarin.Forms.Grid.SetRow(ConnectionStatusGrid, 7);
            Xamarin.Forms.Grid.SetColumn(ConnectionStatusGrid, 0);
            Xamarin.Forms.Grid.SetColumnSpan(ConnectionStatusGrid, 2);
            ConnectionStatusGrid.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "ShouldShowFirmwareAndConnectionDetails");
            ConnectionStatusGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            ConnectionStatusGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            ConnectionStatusGrid.ColumnDefinitions.Add(new ColumnDefinition());
            ConnectionStatusGrid.ColumnDefinitions.Add(new ColumnDefinition());
            AddLabel(ConnectionStatusGrid, 0, 0, AppResources.ControllerDetailPage_ControllerConnectionType_Text);
            AddValueLabel(ConnectionStatusGrid, 0, 1, "ConnectionTypeToDisplay");
            ShowOnlyForWiFi(AddLabel(ConnectionStatusGrid, 1, 0, AppResources.ControllerDetailPage_ControllerSignalStrength_Text));
            ShowOnlyForWiFi(AddValueLabel(ConnectionStatusGrid, 1, 1, "RssiToDisplay"));
            ControllerDetailGrid.Children.Add(ConnectionStatusGrid);

            AddSeparator(ControllerDetailGrid, 8);

            AddValueLabel(ControllerDetailGrid, 9, 1, "IsOverloadedStatusToDisplay", 18);
            var loadStatusTitle = AddLabel(ControllerDetailGrid, 9, 0, AppResources.ChassisStatusPage_ChassisLoadStatusTitle_text);
            loadStatusTitle.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "ShouldShowFirmwareAndConnectionDetails");

            NavigateToChassisStatus = new Xamarin.Forms.Button
            {
                WidthRequest = 200,
                HorizontalOptions = LayoutOptions.Center,
                Text = AppResources.ControllerDetailPage_ViewChassisLoadDetails_text,
                HeightRequest = GetChassisStatusButtonHeight()
            };
            Xamarin.Forms.Grid.SetRow(NavigateToChassisStatus, 10);
            Xamarin.Forms.Grid.SetColumnSpan(NavigateToChassisStatus, 2);
            Xamarin.Forms.Grid.SetColumn(NavigateToChassisStatus, 0);
            NavigateToChassisStatus.SetDynamicResource(Xamarin.Forms.VisualElement.StyleProperty, "transparentButtonWithOrangeText");
            NavigateToChassisStatus.SetBinding(Xamarin.Forms.Button.CommandProperty, "ChassisStatusTappedCommand");
            ControllerDetailGrid.Children.Add(NavigateToChassisStatus);

            AddSeparator(ControllerDetailGrid, 11);

            var firmwareTitle = AddLabel(ControllerDetailGrid, 12, 0, AppResources.ControllerDetailPage_ControllerFirmwareGrid_Text);
            firmwareTitle.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "ShouldShowFirmwareAndConnectionDetails");

            FirmwareGrid = new Xamarin.Forms.Grid
            {
                AutomationId = "FirmwareGrid",
                Padding = new Thickness(23, 0, 0, 0)
            };
            Xamarin.Forms.Grid.SetRow(FirmwareGrid, 13);
            Xamarin.Forms.Grid.SetColumn(FirmwareGrid, 0);
            Xamarin.Forms.Grid.SetColumnSpan(FirmwareGrid, 2);
            FirmwareGrid.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "ShouldShowFirmwareAndConnectionDetails");
            for (var rowIndex = 0; rowIndex < 8; rowIndex++)
            {
                FirmwareGrid.RowDefinitions.Add(new RowDefinition());
            }
            FirmwareGrid.ColumnDefinitions.Add(new ColumnDefinition());
            FirmwareGrid.ColumnDefinitions.Add(new ColumnDefinition());

            AddLabel(FirmwareGrid, 0, 0, AppResources.ControllerDetailPage_ControllerFacepackApp_Text);
            FacepackAppVersionNumber = AddValueLabel(FirmwareGrid, 0, 1, "Firmware.FpAppWithDots", 18, "FacepackAppVersionNumber");
            AddLabel(FirmwareGrid, 1, 0, AppResources.ControllerDetailPage_ControllerFacepackBoot_Text);
            FacepackBootloaderVersionNumber = AddValueLabel(FirmwareGrid, 1, 1, "Firmware.FpBootWithDots", 18, "FacepackBootloaderVersionNumber");
            AddLabel(FirmwareGrid, 2, 0, AppResources.ControllerDetailPage_ControllerChassis_Text);
            ChassisVersionNumber = AddValueLabel(FirmwareGrid, 2, 1, "Firmware.ChassisWithDots", 18, "ChassisVersionNumber");
            AddLabel(FirmwareGrid, 3, 0, AppResources.ControllerDetailPage_ControllerWifiApp_Text);
            WiFiAppVersionNumber = AddValueLabel(FirmwareGrid, 3, 1, "Firmware.WiFiAppWithDots", 18, "WiFiAppVersionNumber");
            AddLabel(FirmwareGrid, 4, 0, AppResources.ControllerDetailPage_ControllerWifiBoot_Text);
            WiFiBootloaderVersionNumber = AddValueLabel(FirmwareGrid, 4, 1, "Firmware.WiFiBootWithDots", 18, "WiFiBootloaderVersionNumber");
            AddLabel(FirmwareGrid, 5, 0, AppResources.ControllerDetailPage_ControllerChipset_text);
            WiFiChipsetVersionNumber = AddValueLabel(FirmwareGrid, 5, 1, "Firmware.WiFiChipWithDots", 18, "WiFiChipsetVersionNumber");

            var lwlAppTitle = AddLabel(FirmwareGrid, 6, 0, AppResources.ControllerDetailPage_ControllerLwlApp_Text);
            lwlAppTitle.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "IsUserInBeta");
            var lwlAppVersion = AddValueLabel(FirmwareGrid, 6, 1, "Firmware.LwlAppWithDots", 18);
            lwlAppVersion.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "IsUserInBeta");
            var lwlBootTitle = AddLabel(FirmwareGrid, 7, 0, AppResources.ControllerDetailPage_ControllerLwlBoot_Text);
            lwlBootTitle.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "IsUserInBeta");
            var lwlBootVersion = AddValueLabel(FirmwareGrid, 7, 1, "Firmware.LwlBootWithDots", 18);
            lwlBootVersion.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "IsUserInBeta");
            ControllerDetailGrid.Children.Add(FirmwareGrid);

            ControllerInformation.Children.Add(ControllerDetailGrid);
            pageLayout.Children.Add(new Xamarin.Forms.ScrollView { Content = ControllerInformation });

            var buttonLayout = new Xamarin.Forms.StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            continueEditSiteDetailsButton = CreateOrangeButton("continueEditSiteDetailsButton", AppResources.Generic_Save_Text,
                "SaveControllerDetailCommand", "IsCustomControllerNameVisible");
            continueEditSiteDetailsButton.SetBinding(Xamarin.Forms.VisualElement.IsEnabledProperty, "IsCustomControllerNameValidLength");
            buttonLayout.Children.Add(continueEditSiteDetailsButton);
            DeleteControllerButton = CreateOrangeButton("DeleteControllerButton", AppResources.ControllerDetailPage_ControllerDelete_Button,
                "DeleteControllerCommand", "IsDeleteControllerButtonVisible");
            buttonLayout.Children.Add(DeleteControllerButton);
            pageLayout.Children.Add(buttonLayout);

            rootGrid.Children.Add(pageLayout);

            var busyView = new ModalBusyControlView();
            Xamarin.Forms.Grid.SetRowSpan(busyView, 1);
            busyView.SetValue(ModalBusyControlView.TextProperty, AppResources.Generic_Spinner_Text);
            busyView.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "IsBusy");
            rootGrid.Children.Add(busyView);

            Content = rootGrid;
        }

        /// <summary>
        /// eventName must name an event on the page, such as "Appearing". commandPath is a property
        /// path on the view model.
        /// </summary>
        private static EventToCommandBehavior CreatePageEventBehavior(string eventName, string commandPath)
        {
            var behavior = new EventToCommandBehavior { EventName = eventName };
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
            return behavior;
        }

        /// <summary>
        /// Title labels take the "veldafenLabel" dynamic style, which overrides the implicit white,
        /// centred label style.
        /// </summary>
        private static Xamarin.Forms.Label AddLabel(Xamarin.Forms.Grid grid, int row, int column, string text)
        {
            var label = new Xamarin.Forms.Label { Text = text };
            Xamarin.Forms.Grid.SetRow(label, row);
            Xamarin.Forms.Grid.SetColumn(label, column);
            label.SetDynamicResource(Xamarin.Forms.VisualElement.StyleProperty, "veldafenLabel");
            // The label is returned so callers can add visibility bindings or triggers to it.
            grid.Children.Add(label);
            return label;
        }

        /// <summary>
        /// The text is bound by path, so the label stays empty until the binding context supplies a
        /// value. A null fontSize or automationId leaves that property at its default.
        /// </summary>
        private static Xamarin.Forms.Label AddValueLabel(Xamarin.Forms.Grid grid, int row, int column, string textPath,
            double? fontSize = null, string automationId = null)
        {
            var label = new Xamarin.Forms.Label();
            Xamarin.Forms.Grid.SetRow(label, row);
            Xamarin.Forms.Grid.SetColumn(label, column);
            if (fontSize.HasValue)
            {
                label.FontSize = fontSize.Value;
            }
            label.SetBinding(Xamarin.Forms.Label.TextProperty, textPath);
            if (automationId != null)
            {
                label.AutomationId = automationId;
            }
            grid.Children.Add(label);
            return label;
        }

        /// <summary>
        /// Colour and two-column span come from the implicit BoxView style. The rows used here (2,
        /// 5, 8 and 11) are the one-pixel rows of the detail grid.
        /// </summary>
        private static Xamarin.Forms.BoxView AddSeparator(Xamarin.Forms.Grid grid, int row)
        {
            var separator = new Xamarin.Forms.BoxView();
            Xamarin.Forms.Grid.SetRow(separator, row);
            Xamarin.Forms.Grid.SetColumn(separator, 0);
            grid.Children.Add(separator);
            return separator;
        }

        private static void ShowOnlyForWiFi(Xamarin.Forms.Label label)
        {
            // The label starts hidden. The trigger sets IsVisible to true only while
            // ConnectionTypeToDisplay equals "WiFi", and the hidden value comes back when the type
            // changes.
            label.IsVisible = false;
            var wifiTrigger = new DataTrigger(typeof(Xamarin.Forms.Label))
            {
                Binding = new Binding("ConnectionTypeToDisplay"),
                Value = "WiFi"
            };
            wifiTrigger.Setters.Add(new Setter { Property = Xamarin.Forms.VisualElement.IsVisibleProperty, Value = true });
            label.Triggers.Add(wifiTrigger);
        }

        private static double GetChassisStatusButtonHeight()
        {
            // The height is 30 on iOS and 40 on Android. Any other platform gets a HeightRequest
            // of 0.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return 30;
                case Device.Android:
                    return 40;
                default:
                    return 0;
            }
        }

        private static Xamarin.Forms.Button CreateOrangeButton(string automationId, string text, string commandPath, string isVisiblePath)
        {
            var button = new Xamarin.Forms.Button { AutomationId = automationId };
            button.SetDynamicResource(Xamarin.Forms.VisualElement.StyleProperty, "orangeButton");
            button.Text = text;
            button.SetBinding(Xamarin.Forms.Button.CommandProperty, commandPath);
            button.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, isVisiblePath);
            button.HeightRequest = 50;
            button.HorizontalOptions = LayoutOptions.FillAndExpand;
            // This local TextColor takes precedence over any colour set by the "orangeButton"
            // style.
            button.TextColor = Color.White;
            return button;
        }
    }
}
