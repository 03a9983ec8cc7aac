/*
 * Backs a side-menu page with Prism commands that switch to other pages, open an external support
 * page, or start a feedback email. The constructor binds each command to a private handler. Most
 * handlers pass a page key to a shared navigation helper along with the NavigationService from the
 * base class. The assign-lights handler first checks that a device is plugged in and then asks for
 * microphone permission, and navigates only if both succeed. DestinationPage is filled from a
 * navigation parameter when this page is shown, and property-change notification lets bindings
 * react to it.
 */
using System;
using System.Threading.Tasks;
using Veldafen.Helpers;
using Veldafen.Services;
using Veldafen.Services.Browser;
using Veldafen.Services.Constants;
using Veldafen.Services.Email;
using Veldafen.Services.Errors;
using Veldafen.Services.LightAssignmentModule;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace Veldafen.ViewModels
{
    public class FlyoutPageViewModel : PageViewModelBase
    {
        private readonly IBrowserService _browserService;
        private readonly IEmailService _emailService;
        private readonly IErrorHandler _errorHandler;
        private readonly IPageDialogService _pageDialogService;
        /// <summary>
        /// Backing field for DestinationPage; written only through that property's setter.
        /// </summary>
        private string _destinationPage;

        private readonly IAppSettings _appSettings;
        private readonly IPermissionUtils _permissionUtilities;
        private readonly IAudioJackService _audioJackService;

        public DelegateCommand SendFeedbackCommand { get; set; }
        public DelegateCommand NavToOriginalMainPageCommand { get; set; }
        public DelegateCommand NavToDestinationTabbedPageCommand { get; set; }
        public DelegateCommand NavToNewSitesPageCommand { get; set; }
        public DelegateCommand NavToNewControllersListPageCommand { get; set; }
        public DelegateCommand NavToWhatsNewPageCommand { get; set; }
        public DelegateCommand NavToAssignLightsCommand { get; set; }
        public DelegateCommand OpenCloudSupportPageCommand { get; set; }

        public DelegateCommand NavToHelpVideosPageCommand { get; set; }

        public FlyoutPageViewModel(IEventAggregator eventAggregator,
            INavigationService navigationService, IBrowserService browserService,
            IEmailService emailService,
            IErrorHandler errorHandler, IPageDialogService pageDialogService,
            IAppSettings appSettings,
            IPermissionUtils permissionUtilities,
            IAudioJackService audioJackService
            )
            : base(eventAggregator, navigationService)
        {
            _browserService = browserService;
            _emailService = emailService;
            _errorHandler = errorHandler;
            _pageDialogService = pageDialogService;
            _appSettings = appSettings;
            _permissionUtilities = permissionUtilities;
            _audioJackService = audioJackService;

            // None of these commands has a CanExecute predicate, so every menu entry stays enabled
            // regardless of state.
            SendFeedbackCommand = new DelegateCommand(SendFeedback);
            NavToOriginalMainPageCommand = new DelegateCommand(NavToOriginalMainPage);
            NavToDestinationTabbedPageCommand = new DelegateCommand(NavToDestinationTabbedPage);
            NavToNewSitesPageCommand = new DelegateCommand(NavToNewSitesPage);
            NavToNewControllersListPageCommand = new DelegateCommand(NavToNewControllersListPage);
            NavToAssignLightsCommand = new DelegateCommand(NavToNewAssignLightsPage);
            NavToWhatsNewPageCommand = new DelegateCommand(NavToWhatsNewPage);
            OpenCloudSupportPageCommand = new DelegateCommand(OnOpenCloudSupportPage);
            NavToHelpVideosPageCommand = new DelegateCommand(NavToHelpVideosPage);
        }

        public override void OnNavigatedTo(INavigationParameters navParams)
        {
            // DestinationPage is only overwritten when the key is present, so a navigation without
            // it keeps the value from an earlier visit.
            if (navParams.ContainsKey("destinationPage"))
                DestinationPage = navParams.GetValue<string>("destinationPage");
        }

        public string DestinationPage
        {
            get => _destinationPage;
            // SetProperty raises change notification only when the new string differs from the
            // stored one.
            set => SetProperty(ref _destinationPage, value);
        }

        private async void NavToNewSitesPage()
        {
            await Utilities.BasicNavigateTo("NewSitesListPage", NavigationService);
        }

        private async void NavToNewControllersListPage()
        {
            await Utilities.BasicNavigateTo("NewControllerListPage", NavigationService);
        }

        /// <summary>
        /// Goes back on the navigation stack instead of naming a page, so where the user lands
        /// depends on which page opened this one.
        /// </summary>
        private async void NavToDestinationTabbedPage()
        {
            await Utilities.TestableGoBackAsync(NavigationService);
        }

        private async void NavToNewAssignLightsPage()
        {
            // If the device is not plugged in, the user gets an alert and returns here, with no
            // permission prompt and no navigation.
            if(!_audioJackService.IsLamPluggedIn())
            {
                await _pageDialogService.DisplayAlertAsync(
                    AppStrings.ASSIGN_LIGHTS_LAM_REQUIRED_TITLE,
                    AppStrings.ASSIGN_LIGHTS_LAM_REQUIRED_MESSAGE,
                    AppStrings.OK_BUTTON_TEXT);
                return;
            }

            // we ask for audio recording permission here, before navigation
            var micPermissionResult = await _permissionUtilities.CheckAndRequestPermissions(Plugin.Permissions.Abstractions.Permission.Microphone, AppStrings.MICROPHONE_PERMISSION_DIALOG_MESSAGE);
            
            // Any status other than Granted ends the handler silently, leaving the user on the
            // current page with no message.
            if (micPermissionResult == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                await Utilities.TestableNavigateAsyncByString(NavigationService, "NewAssignLightsPage", null, false, true);
            }

        }

        private async void NavToWhatsNewPage()
        {
            await Utilities.BasicNavigateTo("WhatsNewPage", NavigationService);
        }

        private async void NavToHelpVideosPage()
        {
            await Utilities.BasicNavigateTo("SupportVideosPage", NavigationService);
        }

        private async void NavToOriginalMainPage()
        {
            // The setting is changed before navigation is awaited, so it stays off even if the
            // navigation that follows fails.
            _appSettings.SetNewDashboardEnabled(false);
            await NavigateToMainPage();
        }

        private async Task NavigateToMainPage()
        {
            await Utilities.BasicNavigateTo("MainPage", NavigationService);
        }

        public void OnOpenCloudSupportPage()
        {
            // Unlike the other handlers, nothing here is awaited; the second argument is passed to
            // the browser service along with the address.
            _browserService.OpenExternalWebpage("https://www.vendor.example/support/control/veldafen-app-beta", 
                "Open Cloud Support Page");
        }

        public async void SendFeedback()
        {
            // Starts false so that both failure routes, a false return or a thrown exception,
            // reach the alert in the finally block.
            var couldSendEmail = false;

            try
            {
                couldSendEmail = await _emailService.SendEmailAsync();
            }
            catch (Exception error)
            {
                couldSendEmail = false;
                // The exception is reported to analytics and not rethrown, so the user only sees
                // the dialog below.
                _errorHandler.TrackAndPublishToAnalytics(error);
            }
            finally
            {
                // Because this check is in finally, the alert appears for a false result and for a
                // caught exception alike; a successful send shows nothing.
                if (!couldSendEmail)
                {
                    await _pageDialogService.DisplayAlertAsync(
                        AppStrings.CANNOT_SEND_EMAIL_DIALOG_TITLE,
                        AppStrings.CANNOT_SEND_EMAIL_DIALOG_MESSAGE,
                        AppStrings.OK_BUTTON_TEXT);
                }
            }
        }
    }
}
