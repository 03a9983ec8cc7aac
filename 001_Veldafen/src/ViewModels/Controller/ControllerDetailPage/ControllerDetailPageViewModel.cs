using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services;
using Veldafen.Services.Aws.Lambdas.GetFeatureFlags;
using Veldafen.Services.Constants;
using Veldafen.Services.Data.AuthenticationData;
using Veldafen.Services.Errors;
using static Veldafen.Services.Utilities;
using Veldafen.ViewModels.Controller.ControllerDetailPage.Actions.DeleteController;
using Veldafen.ViewModels.Controller.ControllerDetailPage.Actions.SetController;
using Veldafen.ViewModels.Controller.ControllerDetailPage.Actions.SetupControllerDetailPage;
using Veldafen.Views.Resources.Languages;
using Prism.Services;

namespace Veldafen.ViewModels.Controller.ControllerDetailPage
{
    /// <summary>
    /// Detail page for one controller. Its state is filled by events published while the setup
    /// action runs, then copied into display lists.
    /// </summary>
    public class ControllerDetailPageViewModel : PageViewModelBase, ICanBeBusy
    {
        private readonly ISetupControllerDetailPageData _setupControllerDetailPageData;
        private readonly IDeleteControllerPageAction _deleteControllerPageAction;
        private readonly IPageDialogService _pageDialogService;
        private readonly IAuthenticationData _authenticationData;
        private readonly ISetControllerPageAction _setControllerPageAction;
        private readonly IGetFeatureFlags _getFeatureFlags;
        private readonly IErrorHandler _errorHandler;
        private VeldafenController _controller;
        private bool _isBusy;
        private VeldafenFirmware _firmware;
        private VeldafenChassisStatus _chassis;
        private bool _isCustomControllerNameVisible;
        private bool _isCustomControllerNameValidLength;
        private bool _isDeleteControllerButtonVisible;
        private string _customControllerName;
        private bool _isUserInBeta;
        private List<ControllerDisplayDetailProperty> _generalList;
        private List<ControllerDisplayDetailProperty> _connectivityList;
        private List<ControllerDisplayDetailProperty> _controllerStatusList;
        private List<ControllerDisplayDetailProperty> _firmwareList;

        public VeldafenController Controller
        {
            get => _controller;
            set
            {
                // The display-only properties derive from Controller and have no setters, so they
                // are raised here to refresh their bindings.
                SetProperty(ref _controller, value);
                RaisePropertyChanged(nameof(ConnectionTypeToDisplay));
                RaisePropertyChanged(nameof(RssiToDisplay));
                // Chassis is raised too, although it is set separately by the chassis event.
                RaisePropertyChanged(nameof(Chassis));
                RaisePropertyChanged(nameof(ShouldShowFirmwareAndConnectionDetails));
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public VeldafenFirmware Firmware
        {
            get => _firmware;
            set => SetProperty(ref _firmware, value);
        }

        public VeldafenChassisStatus Chassis
        {
            get => _chassis;
            set => SetProperty(ref _chassis, value);
        }

        public string RssiToDisplay
            => Controller?.Rssi >= 0 ? Controller.Rssi.ToString() : AppStrings.UNKNOWN_VALUE;

        public string ConnectionTypeToDisplay
            => string.IsNullOrWhiteSpace(Controller?.ConnectionType)
                ? AppStrings.UNKNOWN_VALUE
                : Controller.ConnectionType;

        public bool ShouldShowFirmwareAndConnectionDetails
            => Controller?.VeldafenControllerType >= ControllerType.Lxtwo;

        public bool IsCustomControllerNameVisible
        {
            get => _isCustomControllerNameVisible;
            set => SetProperty(ref _isCustomControllerNameVisible, value);
        }

        public bool IsCustomControllerNameValidLength
        {
            get => _isCustomControllerNameValidLength;
            set => SetProperty(ref _isCustomControllerNameValidLength, value);
        }

        public bool IsDeleteControllerButtonVisible
        {
            get => _isDeleteControllerButtonVisible;
            set => SetProperty(ref _isDeleteControllerButtonVisible, value);
        }

        public string CustomControllerName
        {
            get => _customControllerName;
            set => SetProperty(ref _customControllerName, value);
        }

        public bool IsUserInBeta
        {
            get => _isUserInBeta;
            private set => SetProperty(ref _isUserInBeta, value);
        }

        /// <summary>
        /// Recomputed on every read; OnChangeControllerDetailChassisTo raises it because no setter
        /// exists to do so.
        /// </summary>
        public string IsOverloadedStatusToDisplay => DetermineLoadStatusText();

        public DelegateCommand DeleteControllerCommand { get; }
        public DelegateCommand SaveControllerDetailCommand { get; }
        public DelegateCommand BackButtonTappedCommand { get; }
        public DelegateCommand OnPageAppearingCommand { get; }
        public DelegateCommand OnPageDisappearingCommand { get; }
        public DelegateCommand ChassisStatusTappedCommand { get; }
        public DelegateCommand NewChassisStatusTappedCommand { get; }

        public ControllerDetailPageViewModel(
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            ISetupControllerDetailPageData setupControllerDetailPageData,
            IDeleteControllerPageAction deleteControllerPageAction,
            IPageDialogService pageDialogService,
            IAuthenticationData authenticationData,
            ISetControllerPageAction setControllerPageAction,
            IGetFeatureFlags getFeatureFlags,
            IErrorHandler errorHandler)
            : base(eventAggregator, navigationService)
        {
            _setupControllerDetailPageData = setupControllerDetailPageData;
            _deleteControllerPageAction = deleteControllerPageAction;
            _pageDialogService = pageDialogService;
            _authenticationData = authenticationData;
            _setControllerPageAction = setControllerPageAction;
            _getFeatureFlags = getFeatureFlags;
            _errorHandler = errorHandler;
            DeleteControllerCommand = new DelegateCommand(OnDeleteController);
            SaveControllerDetailCommand = new DelegateCommand(OnSaveButtonTapped);
            BackButtonTappedCommand = new DelegateCommand(BackButtonTapped);
            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);
            ChassisStatusTappedCommand = new DelegateCommand(ChassisStatusTapped);
            NewChassisStatusTappedCommand = new DelegateCommand(NewChassisStatusTapped);

            // Subscriptions are made once in the constructor; the appearing and disappearing
            // commands manage a separate set in the base class.
            eventAggregator
                .GetEvent<ChangeControllerDetailPageIsBusyTo>()
                .Subscribe(OnChangeControllerDetailPageIsBusyTo);

            eventAggregator
                .GetEvent<ChangeControllerDetailTo>()
                .Subscribe(OnChangeControllerDetailTo);

            eventAggregator
                .GetEvent<ChangeDeleteControllerButtonVisibilityTo>()
                .Subscribe(OnChangeDeleteControllerButtonVisibilityTo);

            eventAggregator
                .GetEvent<ChangeIsCustomControllerNameVisibilityTo>()
                .Subscribe(OnChangeIsCustomControllerNameVisibilityTo);

            eventAggregator
                .GetEvent<ChangeControllerDetailFirmwareTo>()
                .Subscribe(OnChangeControllerDetailFirmwareTo);

            eventAggregator.GetEvent<ChangeControllerDetailChassisTo>()
                           .Subscribe(OnChangeControllerDetailChassisTo);
        }

        public List<ControllerDisplayDetailProperty> GeneralList
        {
            get => _generalList;
            set
            {
                _generalList = value;
                RaisePropertyChanged(nameof(GeneralList));
            }
        }

        public List<ControllerDisplayDetailProperty> ConnectivityList
        {
            get => _connectivityList;
            set
            {
                _connectivityList = value;
                RaisePropertyChanged(nameof(ConnectivityList));
            }
        }

        public List<ControllerDisplayDetailProperty> ControllerStatusList
        {
            get => _controllerStatusList;
            set
            {
                _controllerStatusList = value;
                RaisePropertyChanged(nameof(ControllerStatusList));
            }
        }

        public string ChassisLoadStatusLabel
            => AppResources.ChassisStatusPage_ChassisLoadStatusTitle_text.Replace(":", string.Empty);
        public List<ControllerDisplayDetailProperty> FirmwareList
        {
            get => _firmwareList;
            set
            {
                _firmwareList = value;
                RaisePropertyChanged(nameof(FirmwareList));
            }
        }

        /// <summary>
        /// Requires Controller to be set; it runs after the setup action, which is expected to have
        /// published ChangeControllerDetailTo.
        /// </summary>
        private void SetupGeneralListItemSource()
        {
            GeneralList = new List<ControllerDisplayDetailProperty>
            {
                new ControllerDisplayDetailProperty
                {
                    PropertyTitle = AppResources.ControllerDetailPage_CustomControllerName_Text,
                    PropertyDisplayValue = Controller.CustomName
                },
                new ControllerDisplayDetailProperty
                {
                    PropertyTitle = AppResources.ControllerDetailPage_ControllerSerial_Text,
                    PropertyDisplayValue = Controller.Name
                }
            };
        }

        private void SetupConnectivityListItemSource()
        {
            ConnectivityList = new List<ControllerDisplayDetailProperty>
            {
                new ControllerDisplayDetailProperty
                {
                    // Remove the ":" from the property label because we want to display them to the user in a design
                    // that is not just Label: Value. Unfortunately the localization of these strings uses the ":"
                    PropertyTitle = AppResources.Generic_IPAddressPrompt_Text.Replace(":", string.Empty),
                    PropertyDisplayValue = Controller.IpAddress
                },
                new ControllerDisplayDetailProperty
                {
                    // Remove the ":" from the property label because we want to display them to the user in a design
                    // that is not just Label: Value. Unfortunately the localization of these strings uses the ":"
                    PropertyTitle = AppResources.Generic_PortPrompt_Text.Replace(":", string.Empty),
                    PropertyDisplayValue = Controller.Port
                }
            };
        }

        private void SetupControllerStatusListItemSource()
        {
            ControllerStatusList = new List<ControllerDisplayDetailProperty>
            {
                new ControllerDisplayDetailProperty
                {
                    // Remove the ":" from the property label because we want to display them to the user in a design
                    // that is not just Label: Value. Unfortunately the localization of these strings uses the ":"
                    PropertyTitle = AppResources.ControllerDetailPage_ControllerStatus_Text.Replace(":", string.Empty),
                    PropertyDisplayValue = Controller.ConnectionStatus
                },
                new ControllerDisplayDetailProperty
                {
                    // Remove the ":" from the property label because we want to display them to the user in a design
                    // that is not just Label: Value. Unfortunately the localization of these strings uses the ":"
                    PropertyTitle =
                        AppResources.ControllerDetailPage_ControllerConnectionType_Text.Replace(":", string.Empty),
                    PropertyDisplayValue = Controller.ConnectionType
                },
                new ControllerDisplayDetailProperty
                {
                    // Remove the ":" from the property label because we want to display them to the user in a design
                    // that is not just Label: Value. Unfortunately the localization of these strings uses the ":"
                    PropertyTitle =
                        AppResources.ControllerDetailPage_ControllerSignalStrength_Text.Replace(":", string.Empty),
                    PropertyDisplayValue = Controller.Rssi.ToString()
                }
            };
        }

        /// <summary>
        /// With no firmware, the list is empty rather than null, so bindings get an empty source.
        /// </summary>
        private void SetupFirmwareListItemSource()
        {
            if (Firmware == null)
            {
                FirmwareList = new List<ControllerDisplayDetailProperty>();
                return;
            }

            FirmwareList = new List<ControllerDisplayDetailProperty>
            {
                new ControllerDisplayDetailProperty
                {
                    // Remove the ":" from the property label because we want to display them to the user in a design
                    // that is not just Label: Value. Unfortunately the localization of these strings uses the ":"
                    PropertyTitle =
                        AppResources.ControllerDetailPage_ControllerFacepackApp_Text.Replace(":", string.Empty),
                    PropertyDisplayValue = Firmware.FpAppWithDots
                },
                new ControllerDisplayDetailProperty
                {
                    // Remove the ":" from the property label because we want to display them to the user in a design
                    // that is not just Label: Value. Unfortunately the localization of these strings uses the ":"
                    PropertyTitle =
                        AppResources.ControllerDetailPage_ControllerFacepackBoot_Text.Replace(":", string.Empty),
                    PropertyDisplayValue = Firmware.FpBootWithDots
                },
                new ControllerDisplayDetailProperty
                {
                    // Remove the ":" from the property label because we want to display them to the user in a design
                    // that is not just Label: Value. Unfortunately the localization of these strings uses the ":"
                    PropertyTitle = AppResources.ControllerDetailPage_ControllerChassis_Text.Replace(":", string.Empty),
                    PropertyDisplayValue = Firmware.ChassisWithDots
                },
                new ControllerDisplayDetailProperty
                {
                    // Remove the ":" from the property label because we want to display them to the user in a design
                    // that is not just Label: Value. Unfortunately the localization of these strings uses the ":"
                    PropertyTitle = AppResources.ControllerDetailPage_ControllerWifiApp_Text.Replace(":", string.Empty),
                    PropertyDisplayValue = Firmware.WiFiAppWithDots
                },
                new ControllerDisplayDetailProperty
                {
                    // Remove the ":" from the property label because we want to display them to the user in a design
                    // that is not just Label: Value. Unfortunately the localization of these strings uses the ":"
                    PropertyTitle =
                        AppResources.ControllerDetailPage_ControllerWifiBoot_Text.Replace(":", string.Empty),
                    PropertyDisplayValue = Firmware.WiFiBootWithDots
                },
                new ControllerDisplayDetailProperty
                {
                    // Remove the ":" from the property label because we want to display them to the user in a design
                    // that is not just Label: Value. Unfortunately the localization of these strings uses the ":"
                    PropertyTitle =
                        AppResources.ControllerDetailPage_ControllerChipset_text.Replace(":", string.Empty),
                    PropertyDisplayValue = Firmware.WiFiChipWithDots
                },
                new ControllerDisplayDetailProperty()
                {
                    // Remove the ":" from the property label because we want to display them to the user in a design
                    // that is not just Label: Value. Unfortunately the localization of these strings uses the ":"
                    PropertyTitle = AppResources.ControllerDetailPage_ControllerLwlApp_Text.Replace(":", string.Empty),
                    PropertyDisplayValue = Firmware.LwlAppWithDots
                },
                new ControllerDisplayDetailProperty
                {
                    // Remove the ":" from the property label because we want to display them to the user in a design
                    // that is not just Label: Value. Unfortunately the localization of these strings uses the ":"
                    PropertyTitle = AppResources.ControllerDetailPage_ControllerLwlBoot_Text.Replace(":", string.Empty),
                    PropertyDisplayValue = Firmware.LwlBootWithDots
                }
            };
        }

        /// <summary>
        /// async void, so exceptions here are not observed by the caller. The order matters: the
        /// setup action publishes the controller and firmware events that the list builders read
        /// right after it.
        /// </summary>
        public override async void OnNavigatingTo(INavigationParameters navParams)
        {
            base.OnNavigatingTo(navParams);
            IsUserInBeta = await _getFeatureFlags.IsUserInBeta();
            await _setupControllerDetailPageData.Execute(navParams);
            SetupGeneralListItemSource();
            SetupConnectivityListItemSource();
            SetupControllerStatusListItemSource();
            SetupFirmwareListItemSource();
        }

        /// <summary>
        /// Only cloud mode asks for confirmation; in local mode deletion happens at once. Both
        /// paths go back asking for a controller refresh.
        /// </summary>
        private async void OnDeleteController()
        {
            if (_authenticationData.IsVeldafenAppInCloudMode())
            {
                if (await _pageDialogService.DisplayAlertAsync(
                        AppResources.ControllerDetailsPageDialogBox_Title_Text,
                        AppResources.ControllerDetailsPageDialogBox_Instruction_Text,
                        AppResources.Generic_DeletePrompt_Text,
                        AppResources.Generic_DialogBox_Cancel))
                {
                    await _deleteControllerPageAction.Execute(Controller);
                    NavigateBack(true);
                }
            }
            else
            {
                await _deleteControllerPageAction.Execute(Controller);
                NavigateBack(true);
            }
        }

        private void OnChangeControllerDetailFirmwareTo(VeldafenFirmware veldafenFirmware) => Firmware = veldafenFirmware;

        private void OnChangeControllerDetailChassisTo(VeldafenChassisStatus veldafenChassis)
        {
            Chassis = veldafenChassis;
            RaisePropertyChanged(nameof(IsOverloadedStatusToDisplay));
        }

        private void OnChangeDeleteControllerButtonVisibilityTo(bool isVisible)
            => IsDeleteControllerButtonVisible = isVisible;

        private void OnChangeIsCustomControllerNameVisibilityTo(bool isVisible)
            => IsCustomControllerNameVisible = isVisible;

        /// <summary>
        /// Works on a clone so the blanking and renaming here do not change the controller held
        /// elsewhere, for example in session data.
        /// </summary>
        private void OnChangeControllerDetailTo(VeldafenController controller)
        {
            var clonedController = controller.SmartClone();
            if (clonedController.IsCloudController())
            {
                // For cloud controllers, IP and port show the unknown value instead of local
                // network details.
                BlankOutControllerValuesThatDoNotApplyToCloud(clonedController);
            }

            Controller = clonedController;
            // The edit field starts from the stored name; Save writes it back to the clone.
            CustomControllerName = Controller.CustomName;
        }

        private static void BlankOutControllerValuesThatDoNotApplyToCloud(VeldafenController clonedController)
        {
            clonedController.IpAddress = AppStrings.UNKNOWN_VALUE;
            clonedController.Port = AppStrings.UNKNOWN_VALUE;
        }

        private void OnChangeControllerDetailPageIsBusyTo(bool isBusy)
            => IsBusy = isBusy;

        private void OnPageAppearing()
            => SubscribeToEvents();

        private void OnPageDisappearing()
            => UnsubscribeFromEvents();

        private void BackButtonTapped() => NavigateBack(false);

        /// <summary>
        /// A missing chassis is reported to analytics but the user still navigates, using default
        /// values.
        /// </summary>
        private async void ChassisStatusTapped()
        {
            if (Chassis == null)
            {
                _errorHandler.TrackAndPublishToAnalytics(new Exception(
                    $"Chassis is null on {nameof(ControllerDetailPageViewModel)}"));
            }
            var chassis = Chassis ?? VeldafenChassisStatus.GetDefaultValues();
            // The target page reads this key as ChassisObject[], so ChassisList must keep that
            // runtime type.
            var parameters = new NavigationParameters{ { "ChassisList", chassis.ChassisList } };
            await TestableNavigateAsyncByString.Invoke(NavigationService, "ChassisStatusPage", parameters);
        }

        /// <summary>
        /// Same as ChassisStatusTapped but goes to the newer page.
        /// </summary>
        private async void NewChassisStatusTapped()
        {
            if (Chassis == null)
            {
                _errorHandler.TrackAndPublishToAnalytics(new Exception(
                    $"Chassis is null on {nameof(ControllerDetailPageViewModel)}"));
            }
            var chassis = Chassis ?? VeldafenChassisStatus.GetDefaultValues();
            var parameters = new NavigationParameters{ { "ChassisList", chassis.ChassisList } };
            await TestableNavigateAsyncByString.Invoke(NavigationService, "NewChassisStatusPage", parameters);
        }

        private async void OnSaveButtonTapped()
        {
            // The untrimmed text is stored on the clone and the trimmed one is passed to the
            // action; a null name stays null.
            Controller.CustomName = CustomControllerName;
            await _setControllerPageAction.Execute(Controller, Controller.CustomName?.Trim());
            NavigateBack(false);
        }

        /// <summary>
        /// The controller page reads shouldRefreshCloudControllers as a bool, so the value must
        /// stay a bool.
        /// </summary>
        private void NavigateBack(bool refreshControllers)
        {
            var parameters = new NavigationParameters
            {
                {"navigatedFromPage", "ControllerDetailPage"},
                {"shouldRefreshCloudControllers", refreshControllers}
            };
            TestableGoBackAsyncWithParams.Invoke(NavigationService, parameters, false, true);
        }

        /// <summary>
        /// Null chassis gives unknown. Overloaded takes precedence; otherwise any chassis with a
        /// load of 70 or more shows high, for example loads 40 and 70 give high, and 40 and 69 give
        /// okay.
        /// </summary>
        private string DetermineLoadStatusText()
        {
            if (Chassis == null)
            {
                return AppResources.AppStrings_UNKNOWN_VALUE;
            }

            return Chassis.IsOverloaded
                ? AppResources.ChassisStatusPage_ChassisOverloadedStatus_text
                : Chassis.ChassisList.Any(x => x.Load >= 70)
                    ? AppResources.ChassisStatusPage_ChassisHighStatus_text
                    : AppResources.ChassisStatusPage_ChassisOkayStatus_text;
        }
    }
}
