/*
 * Backs a page with a bindable busy flag and navigation commands: back, to the controller list
 * with a refresh request, to the tabbed dashboard, or to the share site page. Navigation uses the
 * Utilities helpers with the base class's NavigationService. Each handler is async void, so the
 * command returns at once while navigation continues.
 */
using Veldafen.Services;
using static Veldafen.Services.Utilities;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;

namespace Veldafen.ViewModels
{
    public class SiteSharedVerifiedViewModel : PageViewModelBase, ICanBeBusy
    {
        #region  Variables

        /// <summary>
        /// Backing field for IsBusy, written only through the property so that bindings are
        /// notified.
        /// </summary>
        private bool _isBusy;

        #endregion

        #region Button Properties

        public DelegateCommand VerifyAuthCodeCommand { get; }
        public DelegateCommand BackButtonTappedCommand { get; }
        public DelegateCommand OpenCloudQuickStartGuideCommand { get; }
        public DelegateCommand NavigateToControllersListPageCommand { get; }
        public DelegateCommand NavigateToDashboardCommand { get; }
        public DelegateCommand NavigateToNewShareSitePageCommand { get; }

        #endregion

        #region STORE DATA
       
        public bool IsBusy
        {
            get => _isBusy;
            // The public setter lets outside code mark the page busy; the base class's SetProperty
            // stores the value.
            set => SetProperty(ref _isBusy, value);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Passes the event aggregator and navigation service to the base class, which exposes
        /// NavigationService to the handlers below.
        /// </summary>
        public SiteSharedVerifiedViewModel(IEventAggregator eventAggregator, INavigationService navigationService)
            : base(eventAggregator, navigationService)
        {
            BackButtonTappedCommand = new DelegateCommand(OnBackButtonTapped);
            NavigateToControllersListPageCommand = new DelegateCommand(NavigateToNewControllersPage);
            NavigateToDashboardCommand = new DelegateCommand(NavigateToDashboardPage);
            NavigateToNewShareSitePageCommand = new DelegateCommand(NavigateToNewShareSitePage);
        }

        #endregion

         #region Functions

        private async void OnBackButtonTapped()
        {
            // Goes back with null parameters and the same two flags used by the forward
            // navigations.
            await TestableGoBackAsyncWithParams.Invoke(NavigationService, null, false, true);
        }

        private async void NavigateToNewControllersPage()
        {
            // Only this target gets a parameter: shouldRefreshCloudControllers set to true; the
            // other navigations pass null.
            var navParam = new NavigationParameters{
                { "shouldRefreshCloudControllers", true }
            };
            await TestableNavigateAsyncByString.Invoke(NavigationService, "NewControllerListPage", navParam, false, true);
        }

        private async void NavigateToDashboardPage()
        {
            await TestableNavigateAsyncByString.Invoke(NavigationService, "NewVeldafenTabbedPage", null, false, true);
        }
        #endregion

        private async void NavigateToNewShareSitePage()
        {
            await TestableNavigateAsyncByString.Invoke(NavigationService, "NewShareSitePage", null, false, true);
        }
    }
}
