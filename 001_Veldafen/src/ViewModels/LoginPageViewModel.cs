/*
 * Runs the SSO login screen. The email and password go to the HunterSso service, and the returned
 * user is exchanged for AWS credentials through the Cognito service. On success, cloud access and
 * the new dashboard are switched on, controllers are refreshed, and the app moves to a site page.
 * The login command is enabled only while the email is valid, the password is non-empty and no
 * attempt is running. A failed AWS step shows an alert and sends an analytics event, while a
 * thrown exception shows its message in LoginStatusText. The other commands open registration or
 * password pages in a browser, or go back.
 */
using Amazon;
using Amazon.Runtime;
using Veldafen.Helpers;
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.Aws;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Browser;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using Veldafen.Services.HunterSso;
using Veldafen.Site.CurrentSite.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;

namespace Veldafen.ViewModels
{
    public class LoginPageViewModel : PageViewModelBase
    {
        internal readonly IHunterSsoService HunterSsoService;
        private readonly IBrowserService _browserService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IAwsCognitoService _awsCognitoService;
        private readonly ISessionData _sessionData;
        private readonly ICurrentSiteRepo _currentSiteRepo;
        private readonly IAppSettings _appSettings;

        public DelegateCommand LoginTappedCommand { get; }
        public DelegateCommand CreateNewSsoAccountCommand { get; }
        public DelegateCommand ForgotSsoPasswordCommand { get; }
        public DelegateCommand BackButtonTappedCommand { get; }

        private string _loginStatusText;
        public string LoginStatusText { get => _loginStatusText; set => SetProperty(ref _loginStatusText, value); }

        private string _userEmail;
        public string UserEmail { get => _userEmail; set => SetProperty(ref _userEmail, value); }

        private string _password;
        public string Password { get => _password; set => SetProperty(ref _password, value); }

        /// <summary>
        /// Neither validity flag is set anywhere in this class; they are only read, through
        /// CanLogin.
        /// </summary>
        private bool _emailAddressIsValid;
        public bool EmailAddressIsValid { get => _emailAddressIsValid; set => SetProperty(ref _emailAddressIsValid, value); }

        private bool _passwordHasAtLeastOneCharacter;
        public bool PasswordHasAtLeastOneCharacter { get => _passwordHasAtLeastOneCharacter; set => SetProperty(ref _passwordHasAtLeastOneCharacter, value); }

        private bool _isBusy;
        public bool IsBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }

        private string _awsLoginPageBusyText;
        public string AwsLoginPageBusyText { get => _awsLoginPageBusyText; set => SetProperty(ref _awsLoginPageBusyText, value); }

        public LoginPageViewModel(
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            IHunterSsoService hunterSsoService,
            IPageDialogService pageDialogService,
            IAwsCognitoService awsCognitoService,
            ISessionData sessionData,
            ICurrentSiteRepo currentSiteRepo,
            IBrowserService browserService,
            IAppSettings appSettings) : base(eventAggregator, navigationService)
        {
            // ObservesProperty makes the command re-evaluate CanLogin whenever any of the three
            // flags raises PropertyChanged, so the button enables and disables without manual
            // RaiseCanExecuteChanged calls.
            LoginTappedCommand = new DelegateCommand(OnLoginTapped, CanLogin)
                .ObservesProperty(() => EmailAddressIsValid)
                .ObservesProperty(() => PasswordHasAtLeastOneCharacter)
                .ObservesProperty(() => IsBusy);
            CreateNewSsoAccountCommand = new DelegateCommand(OnCreateNewSsoAccountTapped);
            ForgotSsoPasswordCommand = new DelegateCommand(OnForgotSsoPasswordTapped);
            BackButtonTappedCommand = new DelegateCommand(OnBackButtonTapped);
            _browserService = browserService;
            HunterSsoService = hunterSsoService;
            _pageDialogService = pageDialogService;
            _awsCognitoService = awsCognitoService;
            _sessionData = sessionData;
            _currentSiteRepo = currentSiteRepo;
            _appSettings = appSettings;
            AwsLoginPageBusyText = AppStrings.AWS_LOGIN_PAGE_BUSY_TEXT;
        }


        internal bool CanLogin() => EmailAddressIsValid && PasswordHasAtLeastOneCharacter && !IsBusy;

        private void OnBackButtonTapped()
        {
            // The userIntent value cancelledSsoLogin goes back to the previous page. The returned
            // task is discarded, so the handler returns before the navigation completes.
            var goBackParams = new NavigationParameters
            {
                { "userIntent", "cancelledSsoLogin" }
            };

            _ = Utilities.TestableGoBackAsyncWithParams.Invoke(NavigationService, goBackParams, false, true);
        }

        private void OnCreateNewSsoAccountTapped()
        {
            var url = "https://sso.lightingvendor.example/user/register";
            _browserService.OpenWebpage(url, "Create new SSO Account");
        }

        private void OnForgotSsoPasswordTapped()
        {
            var url = "https://sso.lightingvendor.example/user/password";
            _browserService.OpenWebpage(url, "Forgot SSO Password");
        }

        private async void OnLoginTapped()
        {
            // This is checked again because a DelegateCommand's Execute does not consult
            // CanExecute. The check also stops a second attempt while IsBusy is set.
            if (!CanLogin())
            { return; }

            // The previous error text is cleared before the new attempt. Setting IsBusy disables
            // the command through ObservesProperty.
            LoginStatusText = string.Empty;
            IsBusy = true;

            try
            {
                var ssoUser = await HunterSsoService.LoginToSsoAsync(UserEmail, Password);
                // A false result means the SSO step returned a user but the AWS exchange did not
                // succeed. That case does not throw; it falls through to the alert below.
                if (await _awsCognitoService.LoginToAwsWithHunterSsoUserAsync(ssoUser))
                {
                    _appSettings.SetCloudAccessIsEnabled(true);
                    _appSettings.SetNewDashboardEnabled(true);
                    // The cached controller list is emptied, and then a refresh is published for
                    // subscribers now that cloud access is enabled.
                    _sessionData.ClearControllersFound();
                    EventAggregator.GetEvent<RefreshSiteControllersEvent>().Publish();

                    // With a current site selected, the user goes to the tabbed main page; without
                    // one, to the page for adding a controller to a site.
                    await Utilities.BasicNavigateTo(_currentSiteRepo.CurrentSiteIsSelected() ? "NewVeldafenTabbedPage" : "NewAddControllerToSitePage", NavigationService, null);

                    return;
                }

                // This is reached only when the AWS step returned false. The user sees a
                // communication error, and an analytics event records the failed first login.
                await _pageDialogService.DisplayAlertAsync(AppStrings.AWS_COMMUNICATION_ERROR_TITLE, AppStrings.AWS_COMMUNICATION_ERROR_MESSAGE, AppStrings.OK_BUTTON_TEXT);

                Dictionary<string, string> eventArgs = new()
                { { "AWS Credentials renewal failed", "First AWS login through Lamda failed." } };

                AzureAnalyticsData azureAnalyticsData = new("AWS Credential renewal", eventArgs);
                EventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Publish(azureAnalyticsData);
            }
            catch (Exception ex)
            {
                // Any exception from either login step is shown to the user as its raw message,
                // not as an alert.
                LoginStatusText = ex.Message;
            }
            finally
            {
                // This also runs after the success return, so IsBusy is cleared on every path and
                // the command can re-enable.
                IsBusy = false;
            }
        }
    }
}
