/*
 * Drives the page where the user enters a controller serial number and has an authorization code
 * sent to that controller through the AWS Lambda service. Two flags, IsSerialNumberCorrectLength
 * and IsSerialNumberNumeric, are set from outside this class and together enable the send and
 * dialog commands. OpenDialog shows "IsControllerReadyDialog". Only when that dialog returns a
 * true "Verify Controller" value is the code sent and the app sent on to
 * "NewVerifyAwsControllerPage" with the serial number. Separately, the view model subscribes to
 * the sites-list and selected-site events at construction and unsubscribes in Destroy, and it uses
 * the sites-page action factory to run its appearing and site-selection actions.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models.Sites;
using Veldafen.Services;
using Veldafen.Services.Aws.Lambdas;
using Veldafen.Services.Browser;
using Veldafen.Services.Errors;
using Veldafen.Services.WrappedServices.Interfaces;
using Veldafen.ViewModels.Sites;
using Veldafen.ViewModels.Sites.SitesPage.Actions.Factory;
using Veldafen.Views.Resources.Languages;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services.Dialogs;

namespace Veldafen.ViewModels
{
    public class AddAwsControllerPageViewModel : PageViewModelBase, ICanBeBusy
    {
        #region --- Constructor ---
        private readonly ISitesPageActionFactory _sitesPageActionFactory;
        private readonly IAwsLambdaService _lambdaService;
        private readonly IErrorHandler _errorHandler;
        private readonly IBrowserService _browserService;
        private readonly IDialogServiceWrapper _dialogService;

        public DelegateCommand SendAuthCodeToControllerCommand { get; set; }

        public DelegateCommand BackButtonTappedCommand { get; set; }
        public DelegateCommand OpenCloudQuickStartGuideCommand { get; set; }

        public DelegateCommand OpenDialogCommand { get; set; }

        /// <summary>
        /// Starts empty and is then replaced as a whole by OnChangeSitesListTo, so bindings learn
        /// of it only through the explicit RaisePropertyChanged there.
        /// </summary>
        public ObservableCollection<SiteViewModel> SitesList { get; set; }

        public DelegateCommand OnPageAppearingCommand { get; private set; }

        string _serialNumber;
        public string SerialNumber
        {
            get => _serialNumber;
            set => SetProperty(ref _serialNumber, value);
        }

        bool _isSerialNumberCorrectLength;
        public bool IsSerialNumberCorrectLength
        {
            get => _isSerialNumberCorrectLength;
            set
            {
                SetProperty(ref _isSerialNumberCorrectLength, value);
                // IsSerialNumberValid has no backing field, so each flag setter must raise its
                // change by hand for bound views to re-read it.
                RaisePropertyChanged(nameof(IsSerialNumberValid));
            }
        }

        bool _isSerialNumberNumeric;
        public bool IsSerialNumberNumeric
        {
            get => _isSerialNumberNumeric;
            set
            {
                SetProperty(ref _isSerialNumberNumeric, value);
                RaisePropertyChanged(nameof(IsSerialNumberValid));
            }
        }

        /// <summary>
        /// True only when both flags are true, so for example a numeric serial of the wrong length
        /// gives false.
        /// </summary>
        public bool IsSerialNumberValid => CanSendAuthCodeToController();

        string _currentSiteName;
        public string CurrentSiteName
        {
            get => _currentSiteName;
            set => SetProperty(ref _currentSiteName, value);
        }

        bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }


        public AddAwsControllerPageViewModel(
            IEventAggregator eventAggregator, 
            INavigationService navigationService, 
            IAwsLambdaService lambdaService, 
            IErrorHandler errorHandler, 
            IBrowserService browserService,
            IDialogServiceWrapper dialogService,
            ISitesPageActionFactory sitesPageActionFactory)
            : base(eventAggregator, navigationService)
        {
            _lambdaService = lambdaService;
            _errorHandler = errorHandler;
            _browserService = browserService;
            _dialogService = dialogService;
            _sitesPageActionFactory = sitesPageActionFactory;

            // ObservesProperty re-runs CanSendAuthCodeToController and raises CanExecuteChanged
            // whenever either flag changes, so the command enables itself as the serial number
            // becomes valid.
            SendAuthCodeToControllerCommand = new DelegateCommand(SendAuthCodeToController, CanSendAuthCodeToController)
                .ObservesProperty(() => IsSerialNumberCorrectLength)
                .ObservesProperty(() => IsSerialNumberNumeric);

            BackButtonTappedCommand = new DelegateCommand(OnBackButtonTapped);
            OpenCloudQuickStartGuideCommand = new DelegateCommand(OnOpenCloudQuickStartGuide);

            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);

            // The subscriptions are made here, once per instance, and are undone only by Destroy.
            SetupEvents(eventAggregator);
            SitesList = new ObservableCollection<SiteViewModel>();

            // Uses the same gate as the send command, so the dialog can only be opened for a valid
            // serial number.
            OpenDialogCommand = new DelegateCommand(OpenDialog, CanSendAuthCodeToController)
                .ObservesProperty(() => IsSerialNumberCorrectLength)
                .ObservesProperty(() => IsSerialNumberNumeric);
        }

        void SetupEvents(IEventAggregator eventAggregator)
        {
            eventAggregator.GetEvent<ChangeSitesListTo>().Subscribe(OnChangeSitesListTo);
            eventAggregator.GetEvent<ChangeSelectedSiteTo>().Subscribe(OnChangeSelectedSiteTo);
        }

        /// <summary>
        /// A page left behind must not select its site again when another page publishes these.
        /// </summary>
        public override void Destroy()
        {
            EventAggregator.GetEvent<ChangeSitesListTo>().Unsubscribe(OnChangeSitesListTo);
            EventAggregator.GetEvent<ChangeSelectedSiteTo>().Unsubscribe(OnChangeSelectedSiteTo);
        }

        void OnChangeSitesListTo(ObservableCollection<SiteViewModel> sitesList)
        {
            // The incoming collection replaces the current one by reference, and later site
            // lookups search it.
            SitesList = sitesList;
            RaisePropertyChanged(nameof(SitesList));
        }

        public void OnChangeSelectedSiteTo(Models.Sites.Site currentSite)
        {
            // The published site is not used for the lookup; the match is by CurrentSiteName. If
            // no name matches, or CurrentSiteName is still null, selectedSite is null and
            // OnSelectSite does nothing. With duplicate names, the first match wins.
            SiteViewModel selectedSite = SitesList.FirstOrDefault(svm => svm.Site.Name == CurrentSiteName);

            OnSelectSite(selectedSite);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Reads the site name passed by the navigating page. OnChangeSelectedSiteTo uses it
            // later to find the matching SiteViewModel.
            CurrentSiteName = (string)parameters["CurrentSiteName"];
        }
        #endregion -------------

        #region --- Overrides ---

        async void OnSelectSite(SiteViewModel selectedSite)
        {
            if (selectedSite != null)
            {
                // The factory returns the navigation action registered under the name
                // "OnSelectSite", and this passes it the underlying Site model.
                await _sitesPageActionFactory.GetNavAction(nameof(OnSelectSite)).Execute(selectedSite.Site);
            }
        }

        public async void OnPageAppearing()
        {
            // The factory action is looked up by the string "OnPageAppearing" on each appearance.
            var action = _sitesPageActionFactory.GetAction(nameof(OnPageAppearing));
            await action.Execute();
        }

        internal bool CanSendAuthCodeToController()
        {
            return IsSerialNumberCorrectLength && IsSerialNumberNumeric;
        }

        /// <summary>
        /// The auth code is sent first. Navigation to "VerifyAwsControllerPage" happens only if the
        /// send does not throw. Any exception from either step is shown under the generic error
        /// title, and the finally block clears IsBusy on both paths.
        /// </summary>
        internal async Task SendAuthCodeToControllerAsync()
        {
            IsBusy = true;
            try
            {
                await _lambdaService.SendAuthCodeToControllerAsync(SerialNumber);

                var parameters = new NavigationParameters();
                parameters.Add("awsControllerSerialNumber", SerialNumber);

                await Utilities.TestableNavigateAsyncByString(NavigationService, "VerifyAwsControllerPage", parameters, useModalNavigation: false);
            }
            catch (Exception e)
            {
                await _errorHandler.TrackAndShowPopUpWithTitleFor(e, AppResources.Generic_Error_Text);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same flow as SendAuthCodeToControllerAsync, except that it navigates to
        /// "NewVerifyAwsControllerPage". This is the path reached through the confirmation dialog.
        /// </summary>
        internal async Task NewSendAuthCodeToControllerAsync()
        {
            IsBusy = true;
            try
            {
                await _lambdaService.SendAuthCodeToControllerAsync(SerialNumber);
                INavigationParameters parameters = new NavigationParameters();
                parameters.Add("awsControllerSerialNumber", SerialNumber);

                await Utilities.TestableNavigateAsyncByString(NavigationService, "NewVerifyAwsControllerPage", parameters, useModalNavigation:false);
            }
            catch (Exception e)
            {
                await _errorHandler.TrackAndShowPopUpWithTitleFor(e, AppResources.Generic_Error_Text);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async void OnBackButtonTapped()
        {
            // Passes no parameters, so the previous page receives none from this page.
            await Utilities.TestableGoBackAsyncWithParams(NavigationService, parameters: null, useModalNavigation:false);
        }
        #endregion --------------

        #region --- Events ---
        void OnOpenCloudQuickStartGuide()
        {
            // Hands a fixed guide address and a title to the browser service, which opens it
            // outside the app.
            _browserService.OpenExternalWebpage("https://docs.example/cloud-quick-start-guide.pdf#page=2", "Open Cloud Quick Start Guide");
        }

        void OpenDialog()
        {
            _dialogService.ShowDialog("IsControllerReadyDialog", async (IDialogResult result) =>
            {
                // The send starts only when the dialog result carries true under "Verify
                // Controller"; any other outcome leaves the page as it is.
                if(result.Parameters.GetValue<bool>("Verify Controller") == true)
                {
                    NewSendAuthCodeToController();
                }
            });
        }

        /// <summary>
        /// These async void wrappers exist because DelegateCommand takes a plain Action. The
        /// awaited Task methods catch their own exceptions.
        /// </summary>
        async void SendAuthCodeToController()
        {
            await SendAuthCodeToControllerAsync();
        }

        async void NewSendAuthCodeToController()
        {
            await NewSendAuthCodeToControllerAsync();
        }
        #endregion
    }
}
