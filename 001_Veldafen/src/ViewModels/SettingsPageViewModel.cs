/*
 * Backs the settings page: switches for cloud access, favorites and the new dashboard, a picker
 * for the per-site power-button option, and links to help pages and feedback email. OnNavigatingTo
 * loads each switch from IAppSettings, fills the power-button list from the controllers' synced
 * themes and then selects the stored option for the current site. Each switch setter starts an
 * async toggle without awaiting it, and each toggle first compares the new value with the stored
 * setting and returns when they match, so loading the stored values does not re-save or navigate.
 * Power-button choices are stored per site GUID, with the All Lights entry kept as a fixed string
 * rather than its localized label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Helpers;
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.Aws.Lambdas.GetFeatureFlags;
using Veldafen.Services.Browser;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using Veldafen.Services.Data.AuthenticationData;
using Veldafen.Services.Email;
using Veldafen.Services.Errors;
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.Views.Resources.Languages;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using static Veldafen.Services.Utilities;

namespace Veldafen.ViewModels
{
    public class SettingsPageViewModel : PageViewModelBase
    {
        #region FIELDS
        private readonly ISessionData _sessionData;
        private readonly IPageDialogService _pageDialogService;
        private readonly IEmailService _emailService;
        private readonly IAuthenticationData _authenticationData;
        private readonly IAwsLogoutOrchestrator _awsLogoutOrchestrator;
        private readonly IBrowserService _browserService;
        private readonly IErrorHandler _errorHandler;
        private readonly ICurrentSiteRepo _currentSiteRepo;
        private readonly IGetFeatureFlags _getFeatureFlags;

        private bool _isFavoritesSwitchVisible;
        private bool _isCloudEnabled;
        private bool _isFavoritesEnabled;
        private bool _isNewVeldafenDashboardEnabled;
        private bool _isChipsetUpdateVisible;
        /// <summary>
        /// Display strings for the power-button picker: a "none" label, then theme names, then the
        /// localized All Lights label.
        /// </summary>
        private List<string> _userPowerButtonOptions;
        private bool _isPowerButtonOptionSelectable;
        private string _selectedPowerButtonOption;
        private readonly IAppSettings _appSettings;
        private readonly IDeviceInfoService _deviceInfoService;

        #endregion // END OF FIELDS

        #region PROPERTIES

        public DelegateCommand OnPageAppearingCommand { get; }
        public DelegateCommand OnPageDisappearingCommand { get; }
        public DelegateCommand BackButtonTappedCommand { get; }
        public DelegateCommand SendFeedbackCommand { get; }
        public DelegateCommand OpenCloudQuickStartGuideCommand { get; }
        public DelegateCommand OpenCloudSupportPageCommand { get; }
        public DelegateCommand OpenVeldafenTechnologyWebpageCommand { get; }
        public DelegateCommand OpenVeldafenWhatsNewPageCommand { get; }

        public bool IsFavoritesSwitchVisible
        {
            get => _isFavoritesSwitchVisible;
            set => SetProperty(ref _isFavoritesSwitchVisible, value);
        }

        /// <summary>
        /// The toggle runs on every set, even when SetProperty saw no change; the stored-value
        /// check inside ToggleCloudAccess is what makes repeated sets harmless.
        /// </summary>
        public bool IsCloudEnabled
        {
            get => _isCloudEnabled;
            set
            {
                SetProperty(ref _isCloudEnabled, value);

                // Contains a fire-and-forget Task
                ToggleCloudAccess(_isCloudEnabled);
            }
        }

        public bool IsFavoritesEnabled
        {
            get => _isFavoritesEnabled;
            set
            {
                SetProperty(ref _isFavoritesEnabled, value);

                // Contains a fire-and-forget Task
                ToggleIsFavoritesEnabled(_isFavoritesEnabled);
            }
        }

        public bool IsNewVeldafenDashboardEnabled
        {
            get => _isNewVeldafenDashboardEnabled;
            set
            {
                SetProperty(ref _isNewVeldafenDashboardEnabled, value);

                // As with the other switches the returned task is not awaited, so failures are
                // handled inside ToggleIsNewDashboardEnabled and not by the caller.
                ToggleIsNewDashboardEnabled(_isNewVeldafenDashboardEnabled);
            }
        }

        public bool IsChipsetUpdateVisible
        {
            get => _isChipsetUpdateVisible;
            set => SetProperty(ref _isChipsetUpdateVisible, value);
        }

        public List<string> UserPowerButtonOptions
        {
            get => _userPowerButtonOptions;
            private set => SetProperty(ref _userPowerButtonOptions, value);
        }

        public bool IsPowerButtonOptionSelectable
        {
            get => _isPowerButtonOptionSelectable;
            private set => SetProperty(ref _isPowerButtonOptionSelectable, value);
        }

        public string SelectedPowerButtonOption
        {
            get => _selectedPowerButtonOption;
            set
            {
                // A null value is dropped, leaving the field unchanged and not calling
                // SavePowerButtonTheme.
                if (value == null)
                    return;

                SetProperty(ref _selectedPowerButtonOption, value);
                // Save runs after the field is set because it reads SelectedPowerButtonOption.
                SavePowerButtonTheme();
            }
        }
        #endregion // END OF PROPERTIES

        #region METHODS
        public SettingsPageViewModel(
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            ISessionData sessionData,
            IPageDialogService pageDialogService,
            IEmailService emailService,
            IAuthenticationData authenticationData,
            IAwsLogoutOrchestrator awsLogoutOrchestrator,
            IBrowserService browserService,
            IErrorHandler errorHandler,
            ICurrentSiteRepo currentSiteRepo,
            IGetFeatureFlags getFeatureFlags,
            IAppSettings appSettings,
            IDeviceInfoService deviceInfoService) : base(eventAggregator, navigationService)
        {
            _sessionData = sessionData;
            _pageDialogService = pageDialogService;
            _emailService = emailService;
            _appSettings = appSettings;
            _deviceInfoService = deviceInfoService;
            _authenticationData = authenticationData;
            _awsLogoutOrchestrator = awsLogoutOrchestrator;
            _browserService = browserService;
            _errorHandler = errorHandler;
            _currentSiteRepo = currentSiteRepo;
            _getFeatureFlags = getFeatureFlags;
            BackButtonTappedCommand = new DelegateCommand(BackButtonTapped);

            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);

            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);

            SendFeedbackCommand = new DelegateCommand(SendFeedback);

            OpenCloudQuickStartGuideCommand = new DelegateCommand(OnOpenCloudQuickStartGuide);
            OpenCloudSupportPageCommand = new DelegateCommand(OnOpenCloudSupportPage);
            OpenVeldafenTechnologyWebpageCommand = new DelegateCommand(OnOpenVeldafenTechnologyWebpage);
            OpenVeldafenWhatsNewPageCommand = new DelegateCommand(OnOpenVeldafenWhatsNewPage);
        }

        public override async void OnNavigatingTo(INavigationParameters parameters)
        {
            try
            {
                base.OnNavigatingTo(parameters);
                // This turns the switch off before the stored values are applied below; it goes
                // through ToggleCloudAccess, which does nothing if the stored cloud setting is
                // already off.
                if (parameters.ContainsKey("userIntent") &&
                parameters["userIntent"].ToString() == "cancelledSsoLogin")
                {
                    IsCloudEnabled = false;
                }

                // True when any found controller has the Lxtwo type; a null ControllersFound
                // throws and lands in the catch below.
                IsChipsetUpdateVisible = _sessionData.ControllersFound.Any(controller => controller.VeldafenControllerType == ControllerType.Lxtwo);
                IsFavoritesEnabled = _appSettings.IsFavoritesEnabled();
                IsCloudEnabled = _appSettings.IsCloudAccessEnabled();
                IsNewVeldafenDashboardEnabled = _appSettings.IsNewDashboardEnabled();
                // The list must be filled before the stored option is looked up, because
                // GetSelectedPowerButtonTheme checks membership in UserPowerButtonOptions.
                await PopulatePowerButtonOptions();
                GetSelectedPowerButtonTheme();
            }
            catch (Exception exception)
            {
                await _errorHandler.TrackAndShowPopUpFor(exception);
            }
        }

        private void OnPageAppearing()
        {
            SubscribeToEvents();
            // Re-read on every appearance, so the favorites switch follows cloud mode after
            // returning from another page.
            IsFavoritesSwitchVisible = _authenticationData.IsVeldafenAppInCloudMode();
        }

        private void OnPageDisappearing()
        {
            UnsubscribeFromEvents();
        }

        private async Task ToggleIsFavoritesEnabled(bool isEnabled)
        {
            try
            {
                // Matching the stored value means nothing changed, which is the case when
                // OnNavigatingTo loads the switch, so no alert, save or analytics event follows.
                if (_appSettings.IsFavoritesEnabled() == isEnabled)
                {
                    return;
                }

                // The beta alert appears only when turning favorites on, and the setting is saved
                // only after it is dismissed.
                if (isEnabled)
                {
                    await _pageDialogService.DisplayAlertAsync(AppResources.SettingsPage_FavoritesTitle_Text, AppResources.SettingsPage_FavoritesBetaPopUpMessage_Text, AppStrings.OK_BUTTON_TEXT);
                }

                _appSettings.SetFavoritesEnabled(isEnabled);
                TrackInAnalytics(isEnabled);
            }

            catch (Exception ex)
            {
                await _errorHandler.TrackAndShowPopUpFor(ex);

            }
        }
        private async Task ToggleIsNewDashboardEnabled(bool shouldBeEnabled)
        {
            try
            {
                if (_appSettings.IsNewDashboardEnabled() == shouldBeEnabled)
                {
                    return;
                }

                // Turning the new dashboard on or off needs cloud access. When it is off, the
                // switch is reset to the stored value, the setting is not saved, and no navigation happens.
                if (_appSettings.IsCloudAccessEnabled() == false)
                {
                    await _pageDialogService.DisplayAlertAsync(AppResources.SettingsPage_CloudSupportRequired_Title, AppResources.SettingsPage_CloudSupportRequired_Body, AppStrings.OK_BUTTON_TEXT);
                    // Assigning the switch re-enters the setter and calls this method again; that
                    // call finds the stored value equal and returns, so the alert is not shown
                    // twice.
                    IsNewVeldafenDashboardEnabled = _appSettings.IsNewDashboardEnabled();
                    return;
                }

                _appSettings.SetNewDashboardEnabled(shouldBeEnabled);

                if (shouldBeEnabled)
                {
                    // Cleared each time the new dashboard is turned on, before the absolute URI
                    // replaces the navigation stack with the tabbed page.
                    _deviceInfoService.HasWorkaroundPageBeenShown = false;
                    await TestableNavigateAsyncByUri.Invoke(NavigationService, new Uri("veldafen:///NavigationPage/NewVeldafenTabbedPage"));

                }
                else
                {
                    await BasicNavigateTo("MainPage", NavigationService);
                }

            }
            catch (Exception ex)
            {
                await _errorHandler.TrackAndShowPopUpFor(ex);
            }
        }

        private async void SavePowerButtonTheme()
        {

            try
            {
                string siteGuid = _currentSiteRepo.GetCurrentSite().Guid;
                string currentPowerButton = _appSettings.GetPowerButtonOption(siteGuid);
                string newPowerButton = SelectedPowerButtonOption;
                // The localized label is stored as the fixed key "All Lights", so the saved value
                // does not depend on the app language.
                if (newPowerButton == AppResources.SettingsPage_AllLights_text)
                {
                    newPowerButton = "All Lights";
                }
                // No save and no analytics event when nothing changed; this is the path taken when
                // GetSelectedPowerButtonTheme restores the stored option through the setter.
                if (newPowerButton == currentPowerButton)
                {
                    return;
                }

                _appSettings.SetPowerButtonOption(siteGuid, newPowerButton);
                var param = new Dictionary<string, string>
                {
                    {"Master Power Option", newPowerButton }
                };
                AzureAnalyticsData analyticsData = new AzureAnalyticsData("Updating Master Power Option", param);
                EventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Publish(analyticsData);

            }
            catch (Exception)
            {
                // The user sees a localized save-failed message in place of the original
                // exception, which is not passed on.
                var errorMessage = new Exception(AppResources.PowerButton_SaveFailed_text);
                await _errorHandler.TrackAndShowPopUpFor(errorMessage);
            }
        }

        private async Task PopulatePowerButtonOptions()
        {
            var userAvailableOptions = await _sessionData.GetSyncedThemeListFromControllersAsync();
            // Example: synced themes A and B give [none label, A, B, All Lights label]; a null
            // theme list gives just the two fixed entries.
            var userDisplayOptions = new List<string>() { AppResources.SettingsPage_NoPowerButtonOptionSelected_text };

            if (userAvailableOptions != null)
            {
                userDisplayOptions.AddRange(userAvailableOptions.Select(t => t.Name).ToList());
            }
            
            userDisplayOptions.Add(AppResources.SettingsPage_AllLights_text);
            UserPowerButtonOptions = userDisplayOptions;
            // A new list is assigned rather than the old one edited, so the setter raises the
            // change for the picker.
            IsPowerButtonOptionSelectable = true;
        }

        private void GetSelectedPowerButtonTheme()
        {
            string siteGuid = _currentSiteRepo.GetCurrentSite().Guid;
            string powerButton = _appSettings.GetPowerButtonOption(siteGuid);

            // Reverse of the mapping in SavePowerButtonTheme: the stored key is turned back into
            // the localized label so it can match a list entry.
            if (powerButton == "All Lights")
            {
                powerButton = AppResources.SettingsPage_AllLights_text;
            }
            if (UserPowerButtonOptions.Contains(powerButton))
            {
                SelectedPowerButtonOption = powerButton;
            }

            else
            {
                // A stored option that is not in the list, such as a theme name no longer among
                // the controller themes, is removed for this site. Setting the "none" label
                // afterwards also goes through the setter and so through SavePowerButtonTheme.
                _appSettings.RemovePowerButtonOption(siteGuid);
                SelectedPowerButtonOption = AppResources.SettingsPage_NoPowerButtonOptionSelected_text;
            }
        }

        private void TrackInAnalytics(bool shouldEnableFavorites)
        {
            var param = new Dictionary<string, string>
            {
                { "Is Favorites Feature Turned On", shouldEnableFavorites.ToString() }
            };
            AzureAnalyticsData analyticsData = new AzureAnalyticsData("Favorite Feature Toggle Status", param);
            EventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Publish(analyticsData);
        }

        private async void SendFeedback()
        {
            var couldSendEmail = false;

            try
            {
                couldSendEmail = await _emailService.SendEmailAsync();
            }
            catch (Exception ex)
            {
                couldSendEmail = false;
                // A thrown exception is tracked without its own popup, so the finally block shows
                // the single cannot-send dialog for both a false result and a failure.
                _errorHandler.TrackAndPublishToAnalytics(ex);
            }
            finally
            {
                if (!couldSendEmail)
                {
                    await _pageDialogService.DisplayAlertAsync(AppStrings.CANNOT_SEND_EMAIL_DIALOG_TITLE,
                        AppStrings.CANNOT_SEND_EMAIL_DIALOG_MESSAGE,
                        AppStrings.OK_BUTTON_TEXT);
                }
            }
        }

        private void OnOpenCloudQuickStartGuide()
        {
            _browserService.OpenExternalWebpage("https://www.lighting-vendor.example/files/cloud-quick-start-guide.pdf", "Open Cloud Quick Start Guide");
        }

        private void OnOpenCloudSupportPage()
        {
            _browserService.OpenExternalWebpage("https://www.lighting-vendor.example/support/cloud-connecting", "Open Cloud Support Page");
        }

        private void OnOpenVeldafenTechnologyWebpage()
        {
            _browserService.OpenExternalWebpage("https://www.lighting-vendor.example/technology", "Open Veldafen Technology Page");
        }

        private async void OnOpenVeldafenWhatsNewPage()
        {
            await BasicNavigateTo("WhatsNewPage", NavigationService);
        }

        private async void BackButtonTapped()
        {
            await TestableGoBackAsyncWithParams.Invoke(NavigationService);
        }

        private async Task ToggleCloudAccess(bool shouldBeEnabled)
        {
            try
            {
                if (_appSettings.IsCloudAccessEnabled() == shouldBeEnabled)
                {
                    return;
                }

                // Enabling does not write the cloud setting here; it only opens the login page,
                // whose name GetLoginPageName picks.
                if (shouldBeEnabled)
                {
                    await BasicNavigateTo(GetLoginPageName(), NavigationService);
                }
                else
                {
                    // Logout is awaited before leaving, so MainPage opens only after it completes;
                    // a failure skips the navigation and shows the error popup.
                    await _awsLogoutOrchestrator.LogoutAsync();

                    await BasicNavigateTo("MainPage", NavigationService);
                }
            }
            catch (Exception ex)
            {
                await _errorHandler.TrackAndShowPopUpFor(ex);
            }
        }

        private string GetLoginPageName()
        {
            // The IsMvpReleased flag alone picks between the two login pages.
            var isMvpReleased = _appSettings.IsMvpReleased();
            return isMvpReleased ? "NewLoginPage" : "LoginPage";
        }
        #endregion // END OF METHODS
    }
}
