/*
 * Drives the progress page for a firmware update covering four parts: facepack, Wi-Fi, chipset and
 * chassis. Navigation hands it a dictionary that maps controllers to their S3 firmware objects. It
 * then shows the latest available versions, disables the button and starts the update through the
 * firmware update service. Progress arrives as aggregator events: one marks a part as updating,
 * another marks it finished with a check or delete icon, and a last one re-enables the button and
 * offers a retry if anything failed. These events are subscribed only between the page's appearing
 * and disappearing commands.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Amazon.S3.Model;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services;
using Veldafen.Services.Constants;
using static Veldafen.Services.Utilities;
using Veldafen.Views.Resources.Languages;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Prism.Unity;

namespace Veldafen.ViewModels
{
    public class FirmwareUpdatePageViewModel : PageViewModelBase
    {
        private readonly IVeldafenFirmwareUpdateService _veldafenFirmwareUpdateService;
        private readonly IPageDialogService _pageDialogService;

        private string _buttonText;
        private string _firmwareUpdateMessageText;
        private bool _isButtonEnabled;
        private string _firmwareFacepackTypeText;
        private string _firmwareWiFiTypeText;
        private string _firmwareChipsetTypeText;
        private string _firmwareChassisTypeText;
        /// <summary>
        /// Available-version labels; they stay unset until PopulateAwsFirmwareVersionsAndLabels
        /// gets AWS firmware data.
        /// </summary>
        private string _firmwareFacepackAvailableText;
        private string _firmwareWiFiAvailableText;
        private string _firmwareChipsetAvailableText;
        private string _firmwareChassisAvailableText;
        /// <summary>
        /// Per-part state comes in four parallel sets, each bound by the page: an updating flag, a
        /// completed flag and a status image file name.
        /// </summary>
        private bool _isFacepackUpdating;
        private bool _isWifiUpdating;
        private bool _isChipsetUpdating;
        private bool _isChassisUpdating;
        private bool _facepackUpdateCompleted;
        private bool _wifiUpdateCompleted;
        private bool _chipsetUpdateCompleted;
        private bool _chassisUpdateCompleted;
        /// <summary>
        /// Holds checked.png after a part succeeds and ic_Cells_Editing_Delete.png after it fails.
        /// It is null before any result, and again after a retry clears a failure.
        /// </summary>
        private string _facepackStatusImage;
        private string _wifiStatusImage;
        private string _chipsetStatusImage;
        private string _chassisStatusImage;

        public DelegateCommand OnPageAppearingCommand { get; }
        public DelegateCommand OnPageDisappearingCommand { get; }
        public DelegateCommand UpdateButtonTappedCommand { get; }

        public string ButtonText
        {
            get => _buttonText;
            set => SetProperty(ref _buttonText, value);
        }

        public string FirmwareUpdateMessageText
        {
            get => _firmwareUpdateMessageText;
            set => SetProperty(ref _firmwareUpdateMessageText, value);
        }

        public bool IsButtonEnabled
        {
            get => _isButtonEnabled;
            set => SetProperty(ref _isButtonEnabled, value);
        }

        public string FirmwareFacepackTypeText
        {
            get => _firmwareFacepackTypeText;
            private set => SetProperty(ref _firmwareFacepackTypeText, value);
        }

        public string FirmwareWiFiTypeText
        {
            get => _firmwareWiFiTypeText;
            private set => SetProperty(ref _firmwareWiFiTypeText, value);
        }

        public string FirmwareChipsetTypeText
        {
            get => _firmwareChipsetTypeText;
            private set => SetProperty(ref _firmwareChipsetTypeText, value);
        }

        public string FirmwareChassisTypeText
        {
            get => _firmwareChassisTypeText;
            private set => SetProperty(ref _firmwareChassisTypeText, value);
        }

        public string FirmwareFacepackAvailableText
        {
            get => _firmwareFacepackAvailableText;
            private set => SetProperty(ref _firmwareFacepackAvailableText, value);
        }

        public string FirmwareWiFiAvailableText
        {
            get => _firmwareWiFiAvailableText;
            private set => SetProperty(ref _firmwareWiFiAvailableText, value);
        }

        public string FirmwareChipsetAvailableText
        {
            get => _firmwareChipsetAvailableText;
            private set => SetProperty(ref _firmwareChipsetAvailableText, value);
        }

        public string FirmwareChassisAvailableText
        {
            get => _firmwareChassisAvailableText;
            private set => SetProperty(ref _firmwareChassisAvailableText, value);
        }

        public bool IsFacepackUpdating
        {
            get => _isFacepackUpdating;
            set => SetProperty(ref _isFacepackUpdating, value);
        }

        public bool IsWifiUpdating
        {
            get => _isWifiUpdating;
            set => SetProperty(ref _isWifiUpdating, value);
        }

        public bool IsChipsetUpdating
        {
            get => _isChipsetUpdating;
            set => SetProperty(ref _isChipsetUpdating, value);
        }

        public bool IsChassisUpdating
        {
            get => _isChassisUpdating;
            set => SetProperty(ref _isChassisUpdating, value);
        }

        public bool FacepackUpdateCompleted
        {
            get => _facepackUpdateCompleted;
            set => SetProperty(ref _facepackUpdateCompleted, value);
        }

        public bool WifiUpdateCompleted
        {
            get => _wifiUpdateCompleted;
            set => SetProperty(ref _wifiUpdateCompleted, value);
        }

        public bool ChipsetUpdateCompleted
        {
            get => _chipsetUpdateCompleted;
            set => SetProperty(ref _chipsetUpdateCompleted, value);
        }

        public bool ChassisUpdateCompleted
        {
            get => _chassisUpdateCompleted;
            set => SetProperty(ref _chassisUpdateCompleted, value);
        }

        public string FacepackStatusImage
        {
            get => _facepackStatusImage;
            set => SetProperty(ref _facepackStatusImage, value);
        }

        public string WifiStatusImage
        {
            get => _wifiStatusImage;
            set => SetProperty(ref _wifiStatusImage, value);
        }

        public string ChipsetStatusImage
        {
            get => _chipsetStatusImage;
            set => SetProperty(ref _chipsetStatusImage, value);
        }

        public string ChassisStatusImage
        {
            get => _chassisStatusImage;
            set => SetProperty(ref _chassisStatusImage, value);
        }

        public FirmwareUpdatePageViewModel(IEventAggregator eventAggregator, INavigationService navigationService,
            IVeldafenFirmwareUpdateService veldafenFirmwareUpdateService, IPageDialogService pageDialogService)
            : base(eventAggregator, navigationService)
        {
            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);
            UpdateButtonTappedCommand = new DelegateCommand(OnUpdateButtonTapped);

            _veldafenFirmwareUpdateService = veldafenFirmwareUpdateService;
            _pageDialogService = pageDialogService;

            // Fixed labels for the four parts and the initial texts; the button starts enabled,
            // before any update runs.
            Title = AppStrings.FIRMWARE_UPDATE_PAGE_TITLE;
            ButtonText = AppStrings.FIRMWARE_UPDATE_BUTTON_TEXT;
            FirmwareFacepackTypeText = AppStrings.FIRMWARE_FACEPACK_TYPE_TEXT;
            FirmwareWiFiTypeText = AppStrings.FIRMWARE_WIFI_TYPE_TEXT;
            FirmwareChipsetTypeText = AppStrings.FIRMWARE_CHIPSET_TYPE_TEXT;
            FirmwareChassisTypeText = AppStrings.FIRMWARE_CHASSIS_TYPE_TEXT;
            FirmwareUpdateMessageText = AppStrings.FIRMWARE_UPDATE_MESSAGE_TEXT;
            IsButtonEnabled = true;
        }

        /// <summary>
        /// Subscribes the three progress handlers; the appearing and disappearing commands pair
        /// this with UnsubscribeFromEvents, so no progress reaches this view model while the page
        /// is hidden.
        /// </summary>
        public override void SubscribeToEvents()
        {
            EventAggregator.GetEvent<FirmwareUpdateBeganForTypeEvent>().Subscribe(OnFirmwareUpdateBeganForType);
            EventAggregator.GetEvent<FirmwareUpdateFinishedForTypeEvent>().Subscribe(OnFirmwareUpdateFinishedForType);
            EventAggregator.GetEvent<FirmwareUpdateCompletedEvent>().Subscribe(OnFirmwareUpdateCompleted);
        }

        public override void UnsubscribeFromEvents()
        {
            EventAggregator.GetEvent<FirmwareUpdateBeganForTypeEvent>().Unsubscribe(OnFirmwareUpdateBeganForType);
            EventAggregator.GetEvent<FirmwareUpdateFinishedForTypeEvent>().Unsubscribe(OnFirmwareUpdateFinishedForType);
            EventAggregator.GetEvent<FirmwareUpdateCompletedEvent>().Unsubscribe(OnFirmwareUpdateCompleted);
        }

        /// <summary>
        /// Starts an update only when navigation carries controllersWithS3Objects. The value is
        /// cast straight to a dictionary of controller to S3 object list, so a value of any other
        /// type throws InvalidCastException. Without the key, the page stays idle.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (!parameters.ContainsKey("controllersWithS3Objects")) return;

            var controllersToUpdateDictionary = (Dictionary<VeldafenController, List<S3Object>>)parameters["controllersWithS3Objects"];

            StartFirmwareUpdate(controllersToUpdateDictionary);
        }

        /// <summary>
        /// Puts the button into its disabled updating state and fills the version labels before
        /// handing the dictionary to the service. The service call is not awaited, so this method
        /// returns while the update goes on, and results come back only through the subscribed
        /// events.
        /// </summary>
        internal void StartFirmwareUpdate(Dictionary<VeldafenController, List<S3Object>> controllersToUpdateDictionary)
        {
            ButtonText = AppStrings.FIRMWARE_UPDATING_BUTTON_TEXT;
            IsButtonEnabled = false;
            PopulateAwsFirmwareVersionsAndLabels();
            _veldafenFirmwareUpdateService.SendFirmwareUpdatesToControllersWithExistingDictAsync(controllersToUpdateDictionary);
        }

        internal void PopulateAwsFirmwareVersionsAndLabels()
        {
            // Returns early on null, leaving the four labels at their previous values.
            var awsFirmware = _veldafenFirmwareUpdateService.GetLastAwsFirmwareVersions();

            if (awsFirmware == null) return;

            // Each label shows the dotted version string, or UNKNOWN_VALUE when that string is
            // null, empty or whitespace; for example, a whitespace FpAppWithDots makes the
            // facepack label UNKNOWN_VALUE.
            FirmwareFacepackAvailableText = string.IsNullOrWhiteSpace(awsFirmware.FpAppWithDots)
                ? AppStrings.UNKNOWN_VALUE
                : awsFirmware.FpAppWithDots;
            FirmwareWiFiAvailableText = string.IsNullOrWhiteSpace(awsFirmware.WiFiAppWithDots)
                ? AppStrings.UNKNOWN_VALUE
                : awsFirmware.WiFiAppWithDots;
            // The chipset label is taken from WiFiChipWithDots.
            FirmwareChipsetAvailableText = string.IsNullOrWhiteSpace(awsFirmware.WiFiChipWithDots)
                ? AppStrings.UNKNOWN_VALUE
                : awsFirmware.WiFiChipWithDots;
            FirmwareChassisAvailableText = string.IsNullOrWhiteSpace(awsFirmware.ChassisWithDots)
                ? AppStrings.UNKNOWN_VALUE
                : awsFirmware.ChassisWithDots;
        }

        /// <summary>
        /// Runs when the whole update ends. Whatever the individual results, the button becomes an
        /// enabled Done button, the message is cleared and every updating flag is turned off.
        /// </summary>
        internal async Task OnFirmwareUpdateCompletedAsync(bool allUpdatesSucceeded)
        {
            ButtonText = AppStrings.DONE_TEXT;
            FirmwareUpdateMessageText = string.Empty;
            IsButtonEnabled = true;
            IsFacepackUpdating = false;
            IsWifiUpdating = false;
            IsChipsetUpdating = false;
            IsChassisUpdating = false;
            
            // On any failure the user chooses between Try Again and Not Now; DisplayAlertAsync
            // returns true for the first, accept button.
            if (!allUpdatesSucceeded)
            {
                var retrySelected = await _pageDialogService.DisplayAlertAsync(AppStrings.FIRMWARE_UPDATE_FAILED_TITLE,
                    AppStrings.FIRMWARE_UPDATE_FAILED_MESSAGE, AppResources.Generic_TryAgain_Text,
                    AppStrings.NOT_NOW_TEXT);
                
                // A retry disables the button again and clears only the failed parts' delete
                // icons, so parts showing checked.png keep it. It calls the parameterless
                // SendFirmwareUpdatesToControllersAsync rather than passing the navigation
                // dictionary again, and awaits it.
                if (retrySelected)
                {
                    ButtonText = AppStrings.FIRMWARE_UPDATING_BUTTON_TEXT;
                    IsButtonEnabled = false;
                    if (FacepackStatusImage == "ic_Cells_Editing_Delete.png") FacepackStatusImage = null;
                    if (WifiStatusImage == "ic_Cells_Editing_Delete.png") WifiStatusImage = null;
                    if (ChipsetStatusImage == "ic_Cells_Editing_Delete.png") ChipsetStatusImage = null;
                    if (ChassisStatusImage == "ic_Cells_Editing_Delete.png") ChassisStatusImage = null;
                    await _veldafenFirmwareUpdateService.SendFirmwareUpdatesToControllersAsync();
                }
            }
        }

        /// <summary>
        /// Marks one part finished: it turns off that part's updating flag, sets its completed flag
        /// and picks the icon from UpdateSucceeded. A FirmwareType value outside these four cases
        /// changes nothing.
        /// </summary>
        internal void OnFirmwareUpdateFinishedForType(FirmwareUpdateResults firmwareTypeResult)
        {
            switch (firmwareTypeResult.FirmwareTypeUpdated)
            {
                case FirmwareType.Facepack:
                    IsFacepackUpdating = false;
                    FacepackUpdateCompleted = true;
                    FacepackStatusImage = firmwareTypeResult.UpdateSucceeded
                        ? "checked.png"
                        : "ic_Cells_Editing_Delete.png";
                    break;
                case FirmwareType.Wifi:
                    IsWifiUpdating = false;
                    WifiUpdateCompleted = true;
                    WifiStatusImage = firmwareTypeResult.UpdateSucceeded ? "checked.png" : "ic_Cells_Editing_Delete.png";
                    break;
                case FirmwareType.Chipset:
                    IsChipsetUpdating = false;
                    ChipsetUpdateCompleted = true;
                    ChipsetStatusImage = firmwareTypeResult.UpdateSucceeded
                        ? "checked.png"
                        : "ic_Cells_Editing_Delete.png";
                    break;
                case FirmwareType.Chassis:
                    IsChassisUpdating = false;
                    ChassisUpdateCompleted = true;
                    ChassisStatusImage = firmwareTypeResult.UpdateSucceeded
                        ? "checked.png"
                        : "ic_Cells_Editing_Delete.png";
                    break;
            }
        }

        private void OnPageAppearing()
        {
            SubscribeToEvents();
        }

        private void OnPageDisappearing()
        {
            UnsubscribeFromEvents();
        }

        /// <summary>
        /// Does not start an update: it navigates back, passing null and true to the navigation
        /// helper, without awaiting the returned task.
        /// </summary>
        private void OnUpdateButtonTapped()
        {
            NavigationService.TestableGoBackAsyncWithParams(null, true);
        }

        /// <summary>
        /// Async void adapter that lets the aggregator's plain bool callback run the awaitable
        /// completion logic.
        /// </summary>
        private async void OnFirmwareUpdateCompleted(bool allUpdatesSucceeded)
        {
            await OnFirmwareUpdateCompletedAsync(allUpdatesSucceeded);
        }

        /// <summary>
        /// Sets only the updating flag for the part that began; the completed flag and the icon are
        /// left to OnFirmwareUpdateFinishedForType.
        /// </summary>
        private void OnFirmwareUpdateBeganForType(FirmwareType firmwareType)
        {
            switch (firmwareType)
            {
                case FirmwareType.Facepack:
                    IsFacepackUpdating = true;
                    break;
                case FirmwareType.Wifi:
                    IsWifiUpdating = true;
                    break;
                case FirmwareType.Chipset:
                    IsChipsetUpdating = true;
                    break;
                case FirmwareType.Chassis:
                    IsChassisUpdating = true;
                    break;
            }
        }
    }
}
