/*
 * Lets the user submit an auth code for a cloud controller whose serial number arrives as a
 * navigation parameter. Two commands, both enabled only while the code is flagged as correct
 * length and numeric, send the code, serial number and current site Guid to the lambda service. On
 * success, one command goes to the controllers page and the other to a controller-verified page,
 * each with a refresh flag. Any exception is sent to analytics, shown in an alert, and followed by
 * going back. IsBusy is true for the whole call.
 */
using System;
using System.Threading.Tasks;
using Veldafen.Models.Sites;
using Veldafen.Services.Analytics;
using Veldafen.Services.Aws.Lambdas;
using Veldafen.Services.Browser;
using Veldafen.Services.Constants;
using Veldafen.Services.Errors;
using Veldafen.Site.CurrentSite.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;

namespace Veldafen.ViewModels
{
    public class VerifyAwsControllerPageViewModel : PageViewModelBase, ICanBeBusy
    {
        private readonly IAwsLambdaService _lambdaService;
        private readonly IErrorHandler _errorHandler;
        private readonly ICurrentSiteRepo _currentSiteRepo;
        private readonly IBrowserService _browserService;
        private string _serialNumber;
        private string _authCode;
        /// <summary>
        /// Nothing in this class derives these two flags from AuthCode; whatever binds to them must
        /// keep them in step with the entered code.
        /// </summary>
        private bool _isAuthCodeCorrectLength;
        private bool _isAuthCodeNumeric;
        private bool _isBusy;

        public DelegateCommand VerifyAuthCodeCommand { get; }
        public DelegateCommand NewVerifyAuthCodeCommand { get; }
        public DelegateCommand BackButtonTappedCommand { get; }
        public DelegateCommand OpenCloudQuickStartGuideCommand { get; }


        public string SerialNumber
        {
            get => _serialNumber;
            set => SetProperty(ref _serialNumber, value);
        }

        public string AuthCode
        {
            get => _authCode;
            set => SetProperty(ref _authCode, value);
        }

        public bool IsAuthCodeCorrectLength
        {
            get => _isAuthCodeCorrectLength;
            set
            {
                // IsAuthCodeValid has no backing field, so the change for it is raised by hand
                // here; without it, bindings to IsAuthCodeValid would keep showing the old result.
                SetProperty(ref _isAuthCodeCorrectLength, value);
                RaisePropertyChanged(nameof(IsAuthCodeValid));
            }
        }

        public bool IsAuthCodeNumeric
        {
            get => _isAuthCodeNumeric;
            set
            {
                SetProperty(ref _isAuthCodeNumeric, value);
                RaisePropertyChanged(nameof(IsAuthCodeValid));
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// Uses the same rule as the commands' can-execute check, so the view's validity display
        /// and command enablement always agree.
        /// </summary>
        public bool IsAuthCodeValid => CanVerifyAuthCode();

        public VerifyAwsControllerPageViewModel(IEventAggregator eventAggregator,
            INavigationService navigationService,
            IAwsLambdaService lambdaService,
            IErrorHandler errorHandler,
            ICurrentSiteRepo currentSiteRepo,
            IBrowserService browserService) : base(eventAggregator, navigationService)
        {
            _lambdaService = lambdaService;
            _errorHandler = errorHandler;
            _currentSiteRepo = currentSiteRepo;
            _browserService = browserService;

            // ObservesProperty re-runs CanVerifyAuthCode whenever either flag changes. For
            // example, if length is true and numeric is false, the command stays disabled until
            // numeric turns true.
            VerifyAuthCodeCommand = new DelegateCommand(VerifyAuthCode, CanVerifyAuthCode)
                .ObservesProperty(() => IsAuthCodeCorrectLength)
                .ObservesProperty(() => IsAuthCodeNumeric);

            // Same guard as VerifyAuthCodeCommand; only the page reached after success differs.
            NewVerifyAuthCodeCommand = new DelegateCommand(NewVerifyAuthCode, CanVerifyAuthCode)
                .ObservesProperty(() => IsAuthCodeCorrectLength)
                .ObservesProperty(() => IsAuthCodeNumeric);

            BackButtonTappedCommand = new DelegateCommand(OnBackButtonTapped);

            OpenCloudQuickStartGuideCommand = new DelegateCommand(OnOpenCloudQuickStartGuide);
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // If the key is absent, SerialNumber keeps its previous value, which is null on a
            // fresh instance.
            if (parameters.ContainsKey("awsControllerSerialNumber"))
            {
                SerialNumber = parameters["awsControllerSerialNumber"].ToString();
            }
        }

        internal bool CanVerifyAuthCode()
        {
            return IsAuthCodeCorrectLength && IsAuthCodeNumeric;
        }

        internal async Task VerifyAuthCodeAsync()
        {
            // Set before any work; the finally block clears it on success and failure alike.
            IsBusy = true;

            try
            {
                // The site's Guid tells the service which site the verified controller is added
                // to.
                var currentSite = _currentSiteRepo.GetCurrentSite();
                await _lambdaService.VerifyAuthCodeAndAddControllerAsync(AuthCode, SerialNumber, currentSite.Guid);

                // Navigation sits inside the try, so a navigation failure also triggers the alert
                // and going back.
                await NavigateToARefreshedControllersPage();
            }
            catch (Exception e)
            {
                // The exception is logged first, then shown to the user as an alert; the screen
                // goes back only after the alert has been shown.
                Services.Utilities.PublishExceptionToAnalytics(e, null);
                await _errorHandler.ShowAlertPopup(Views.Resources.Languages.AppResources.Generic_TryAgain_Text, AppStrings.FAILED_TO_VERIFY_AUTH_CODE);
                await Services.Utilities.TestableGoBackAsyncWithParams(NavigationService, null, false, true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same flow as VerifyAuthCodeAsync, but on success it goes to NewControllerVerifiedPage
        /// instead of ControllersPage.
        /// </summary>
        internal async Task NewVerifyAuthCodeAsync()
        {
            IsBusy = true;

            try
            {
                var currentSite = _currentSiteRepo.GetCurrentSite();
                await _lambdaService.VerifyAuthCodeAndAddControllerAsync(AuthCode, SerialNumber, currentSite.Guid);

                await NewNavigateToControllerVerifiedPage();
            }
            catch (Exception e)
            {
                Services.Utilities.PublishExceptionToAnalytics(e, null);
                await _errorHandler.ShowAlertPopup(Views.Resources.Languages.AppResources.Generic_TryAgain_Text, AppStrings.FAILED_TO_VERIFY_AUTH_CODE);
                await Services.Utilities.TestableGoBackAsyncWithParams(NavigationService, null, false, true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void OnOpenCloudQuickStartGuide()
        {
            const string quickStartGuideUrl = "https://docs.example/guides/cloud-quick-start.pdf#page=3";
            // The second argument is passed to the browser service together with the URL.
            _browserService.OpenWebpage(quickStartGuideUrl, "Open Cloud Quick Start Guide");
        }

        private async void OnBackButtonTapped()
        {
            // Uses the same go-back call and arguments as the failure path, so tapping back and a
            // failed verification leave the page the same way.
            await Services.Utilities.TestableGoBackAsyncWithParams.Invoke(NavigationService, null, false, true);
        }

        /// <summary>
        /// These wrappers fit DelegateCommand's Action signature; the internal Task-returning
        /// methods remain awaitable on their own.
        /// </summary>
        private async void VerifyAuthCode()
        {
            await VerifyAuthCodeAsync();
        }
        private async void NewVerifyAuthCode()
        {
            await NewVerifyAuthCodeAsync();
        }

        private async Task NavigateToARefreshedControllersPage()
        {
            // This flag asks the destination page to reload its cloud controller list, so the
            // newly added controller shows up.
            var parameters = new NavigationParameters { { "shouldRefreshCloudControllers", true } };

            await Services.Utilities.TestableNavigateAsyncByString(NavigationService, "ControllersPage", parameters, false, true);
        }

        private async Task NewNavigateToControllerVerifiedPage()
        {
            var parameters = new NavigationParameters { { "shouldRefreshCloudControllers", true } };

            await Services.Utilities.TestableNavigateAsyncByString(NavigationService, "NewControllerVerifiedPage", parameters, false, true);
        }
    }
}
