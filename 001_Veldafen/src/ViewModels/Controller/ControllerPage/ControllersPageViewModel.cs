/*
 * Backs the controller list page by keeping an observable controller list and an
 * is-discovery-active flag, both filled only by event-aggregator events, and by routing taps to
 * the add and detail pages. Wi-Fi discovery starts when the page appears and on pull-to-refresh,
 * through the injected discovery service; the appearing-time discovery is skipped in cloud mode.
 * Navigation parameters can set a one-shot flag that suppresses the next appearing-time discovery
 * after returning from the add or detail page. Controller status events are received only between
 * the appearing and disappearing commands, which subscribe and unsubscribe them.
 */
using Veldafen.Models.Controller;
using Veldafen.Services;
using Veldafen.Services.Data.AuthenticationData;
using Veldafen.Services.Errors;
using Veldafen.ViewModels.Controller.ControllerPage.Cloud;
using Veldafen.ViewModels.Controller.ControllerPage.Discovery;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using static Veldafen.Services.Utilities;

namespace Veldafen.ViewModels.Controller.ControllerPage
{
    public class ControllersPageViewModel : PageViewModelBase
    {
        private readonly IAuthenticationData _authenticationData;
        private readonly IControllerDiscovery _controllerDiscovery;
        private readonly ICloudControllerDiscovery _cloudControllerDiscovery;
        private readonly IErrorHandler _errorHandler;

        /// <summary>
        /// One-shot flag. OnNavigatingTo sets it when arriving from the add or detail page, and
        /// StartDiscoveryUnlessSkipRequested reads it and then resets it to false. It stays set
        /// until an appearing pass actually reaches that check. It is internal, so other code in
        /// the assembly can read or set it.
        /// </summary>
        internal bool ShouldSkipWifiDiscovery;

        private bool _isDiscoveryActive;
        private VeldafenController _selectedController;
        /// <summary>
        /// This initial collection is the one the constructor hooks for item-level change notices.
        /// </summary>
        private ObservableCollection<VeldafenController> _controllerList = new ObservableCollection<VeldafenController>();
        private bool _isResponding;
        #region Commands

        public DelegateCommand AddControllerManuallyCommand { get; }
        public DelegateCommand NewAddControllerManuallyCommand { get; }
        public DelegateCommand PullToRefreshCommand { get; }
        public DelegateCommand BackButtonTappedCommand { get; }
        public DelegateCommand<VeldafenController> ControllerTappedCommand { get; }
        public DelegateCommand OnPageAppearingCommand { get; }
        public DelegateCommand OnPageDisappearingCommand { get; }
        
        #endregion
        
        #region Properties

        /// <summary>
        /// True when the list is null or holds no items; it has no backing field, so every change
        /// to it must be announced by hand.
        /// </summary>
        public bool ControllerListIsEmpty => ControllerList == null || !(ControllerList.Count > 0);

        public bool IsDiscoveryActive
        {
            get => _isDiscoveryActive;
            set => SetProperty(ref _isDiscoveryActive, value);
        }

        public VeldafenController SelectedController
        {
            get => _selectedController;
            set => SetProperty(ref _selectedController, value);
        }

        public ObservableCollection<VeldafenController> ControllerList
        {
            get => _controllerList;

            set
            {
                SetProperty(ref _controllerList, value);
                // ControllerListIsEmpty is computed from the list, so its notice is raised after
                // every replacement of the list reference.
                RaisePropertyChanged(nameof(ControllerListIsEmpty));
            }
        }

        public bool IsResponding
        {
            get => _isResponding;
            set => SetProperty(ref _isResponding, value);
        }
        #endregion

        public ControllersPageViewModel(
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            IAuthenticationData authenticationData,
            IControllerDiscovery controllerDiscovery,
            ICloudControllerDiscovery cloudControllerDiscovery,
            IErrorHandler errorHandler)
            : base(eventAggregator, navigationService)
        {
            _authenticationData = authenticationData;
            _controllerDiscovery = controllerDiscovery;
            _cloudControllerDiscovery = cloudControllerDiscovery;
            _errorHandler = errorHandler;

            AddControllerManuallyCommand = new DelegateCommand(AddControllerManually);
            NewAddControllerManuallyCommand = new DelegateCommand(NewAddControllerManually);
            PullToRefreshCommand = new DelegateCommand(OnPullToRefresh);
            BackButtonTappedCommand = new DelegateCommand(BackButtonTapped);
            ControllerTappedCommand = new DelegateCommand<VeldafenController>(OnControllerTapped);
            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);

            // Adds and removes on the collection present at construction re-raise
            // ControllerListIsEmpty through this handler.
            ControllerList.CollectionChanged += ControllerList_CollectionChanged;
            // These two subscriptions last for the object's lifetime, unlike
            // ControllerStatusEvent, which SubscribeToEvents and UnsubscribeFromEvents toggle.
            eventAggregator.GetEvent<SetControllerPageIsDiscoveryActiveTo>().Subscribe(OnSetControllerPageIsDiscoveryActiveTo);
            eventAggregator.GetEvent<SetControllerPageControllerListTo>().Subscribe(OnSetControllerPageControllerListTo);
            // Returns nothing here; ControllerList is only ever assigned by the
            // SetControllerPageControllerListTo handler.
            _controllerDiscovery.RefreshControllerList();
        }

        public override void OnNavigatingTo(INavigationParameters navParams)
        {
            // A null parameter set returns before the base call, so neither the skip flag nor
            // cloud rediscovery is touched.
            if (navParams == null)
            {
                return;
            }

            base.OnNavigatingTo(navParams);
            SetupControllerWifiDiscoveryToBeSkippedWhenNavigatingFromCertainPages(navParams);
            // The cloud discovery service decides from these same parameters whether to
            // rediscover.
            _cloudControllerDiscovery.RediscoverIfRequestedAsync(navParams);
        }

        public override void SubscribeToEvents()
        {
            // Unsubscribing first means repeated appearances leave a single OnControllerStatus
            // registration rather than one per call.
            UnsubscribeFromEvents();
            base.SubscribeToEvents();
            EventAggregator.GetEvent<ControllerStatusEvent>().Subscribe(OnControllerStatus);
        }

        public override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            EventAggregator.GetEvent<ControllerStatusEvent>().Unsubscribe(OnControllerStatus);
        }

        /// <summary>
        /// Shared by pull-to-refresh and the appearing-time rediscovery; other code in the assembly
        /// can await it directly.
        /// </summary>
        internal async Task StartDiscovery()
        {
            await _controllerDiscovery.StartDiscovery();
        }

        /// <summary>
        /// The command runs this as async void, so nothing awaits it; exceptions are caught here
        /// and shown through the error handler. It subscribes first, so any status event raised
        /// during rediscovery is already handled.
        /// </summary>
        private async void OnPageAppearing()
        {
            try
            {
                SubscribeToEvents();
                await RediscoverWifiControllersIfNeeded();
            }
            catch (Exception e)
            {
                await _errorHandler.TrackAndShowPopUpFor(e);
            }
        }

        private void OnPageDisappearing()
        {
            UnsubscribeFromEvents();
        }
        
        private void BackButtonTapped()
        {
            TestableGoBackAsyncWithParams(NavigationService, null, false, true);
        }
        
        private void OnSetControllerPageIsDiscoveryActiveTo(bool isDiscoveryActive)
        {
            IsDiscoveryActive = isDiscoveryActive;
        }

        private void OnSetControllerPageControllerListTo(ObservableCollection<VeldafenController> controllers)
        {
            // Copies the items into a new collection, so later changes to the publisher's
            // collection don't reach the page. A null payload throws from the collection
            // constructor.
            ControllerList = new ObservableCollection<VeldafenController>(controllers);
        }

        /// <summary>
        /// Unlike the appearing path, this ignores cloud mode and the skip flag and always starts
        /// discovery.
        /// </summary>
        private async void OnPullToRefresh()
        {
            try
            {
                await StartDiscovery();
            }
            catch (Exception e)
            {
                await _errorHandler.TrackAndShowPopUpFor(e);
            }
        }

        private async void OnControllerTapped(VeldafenController tappedController)
        {
            var navParams = new NavigationParameters
            { {"controller", tappedController} };

            // The detail page depends on the current navigation URI: ControllerListDetailPage when
            // it contains NewControllerListPage, otherwise ControllerDetailPage. Either way the
            // tapped controller is passed under the key controller.
            if (TestableGetNavigationUri(NavigationService).Contains("NewControllerListPage"))
            {
                await TestableNavigateAsyncByString(NavigationService, "ControllerListDetailPage", navParams, false, true); 
            }
            else
            {
                await TestableNavigateAsyncByString(NavigationService, "ControllerDetailPage", navParams, false, true);
            }
        }

        private void OnControllerStatus(VeldafenController controller)
        {
            // Matches by IP address, so the event's controller need not be the listed instance.
            // Only the first match is updated, and a status for an address not in the list is
            // dropped.
            var existingController = ControllerList.FirstOrDefault(c => c.IpAddress == controller.IpAddress);
            if (existingController != null)
            {
                existingController.IsResponding = controller.IsResponding;
            }
        }

        private async void AddControllerManually()
        {
            // Cloud mode opens AddAwsControllerPage; otherwise AddControllerPage opens.
            if (_authenticationData.IsVeldafenAppInCloudMode())
            {
                await TestableNavigateAsyncByString(NavigationService, "AddAwsControllerPage", null, false, true); 
            }
            else
            {
                await TestableNavigateAsyncByString(NavigationService, "AddControllerPage", null, false, true);
            }
            
        }
        
        private async void NewAddControllerManually()
        {
            // Only cloud mode navigates; otherwise the command does nothing.
            if (_authenticationData.IsVeldafenAppInCloudMode())
            {
                await TestableNavigateAsyncByString(NavigationService, "NewAddAwsControllerPage", null, false, true);
            }
        }

        private void ControllerList_CollectionChanged(
            object sender,
            NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(ControllerListIsEmpty));
        }

        private void SetupControllerWifiDiscoveryToBeSkippedWhenNavigatingFromCertainPages(
            INavigationParameters navParams)
        {
            // The key is checked first because the helpers below index it directly. Any other page
            // name leaves the flag unchanged, and this method never clears it.
            if (navParams.ContainsKey("navigatedFromPage"))
            {
                if (NavigatedFromAddControllerPage(navParams) || NavigatedFromControllerDetailsPage(navParams))
                {
                    ShouldSkipWifiDiscovery = true;
                }
            }
        }

        private static bool NavigatedFromAddControllerPage(INavigationParameters parameters)
        {
            // Object.Equals against a string gives false for a non-string value, and a null stored
            // value throws.
            return parameters["navigatedFromPage"].Equals("AddControllerPage");
        }

        private static bool NavigatedFromControllerDetailsPage(INavigationParameters parameters)
        {
            return parameters["navigatedFromPage"].Equals("ControllerDetailPage");
        }

        private async Task RediscoverWifiControllersIfNeeded()
        {
            // Cloud mode returns before discovery and before the list refresh, and it leaves the
            // skip flag untouched.
            if (_authenticationData.IsVeldafenAppInCloudMode())
            {
                return;
            }

            // Discovery runs only when nothing was found before or some found controller is not
            // responding; otherwise only the refresh below happens.
            if (_controllerDiscovery.NoControllersPreviouslyFound() || 
                _controllerDiscovery.AnyPreviouslyFoundControllersAreNotResponding())
            {
                await StartDiscoveryUnlessSkipRequested();
            }

            // This runs whether or not discovery ran, so every non-cloud appearance refreshes the
            // list.
            _controllerDiscovery.RefreshControllerList();
        }

        private async Task StartDiscoveryUnlessSkipRequested()
        {
            // Example: returning from ControllerDetailPage sets the flag, so this pass skips
            // StartDiscovery and clears the flag, and the next qualifying pass discovers normally.
            if (!ShouldSkipWifiDiscovery)
            {
                await StartDiscovery();
            }

            // The reset runs on every call, not only when the flag was set.
            ShouldSkipWifiDiscovery = false;
        }
    }
}
