/*
 * Handles the page shown after a controller is verified. Each of its commands navigates by page
 * name: back, to the controller list with a request to refresh cloud controllers, to the
 * dashboard, or to the share-site page.
 */
using Veldafen.Helpers;
using static Veldafen.Services.Utilities;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;

namespace Veldafen.ViewModels
{
    public class ControllerVerifiedViewModel : PageViewModelBase, ICanBeBusy
    {
        private readonly ISetupWizard _setupWizard;
        private bool _isBusy;
        private IAppSettings _appSettings;

        public DelegateCommand BackButtonTappedCommand { get; }
        public DelegateCommand NavigateToControllersListPageCommand { get; }
        public DelegateCommand NavigateToDashboardCommand { get; }
        public DelegateCommand NavigateToNewShareSitePageCommand { get; }

        /// <summary>
        /// Bindable busy flag required by ICanBeBusy.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public ControllerVerifiedViewModel(IEventAggregator eventAggregator, INavigationService navigationService, IAppSettings appSettings, ISetupWizard setupWizard)
            : base(eventAggregator, navigationService)
        {
            _appSettings = appSettings;
            _setupWizard = setupWizard;
            BackButtonTappedCommand = new DelegateCommand(OnBackButtonTapped);
            NavigateToControllersListPageCommand = new DelegateCommand(NavigateToNewControllersPage);
            NavigateToDashboardCommand = new DelegateCommand(NavigateToDashboardPage);
            NavigateToNewShareSitePageCommand = new DelegateCommand(NavigateToNewShareSitePage);
        }


        private async void OnBackButtonTapped()
        {
            await NavigationService.TestableGoBackAsyncWithParams();
        }

        private async void NavigateToNewControllersPage()
        {
            // The receiving page gets shouldRefreshCloudControllers set to true under that key.
            var parameters = new NavigationParameters(){{"shouldRefreshCloudControllers", true}};
            await NavigationService.TestableNavigateAsyncByString("NewControllerListPage", parameters);
        }

        private async void NavigateToDashboardPage()
        {
            // The setup wizard is activated before navigating, so it is already active by the time
            // the tabbed dashboard page is requested.
            _setupWizard.Activate();
            await NavigationService.TestableNavigateAsyncByString("NewVeldafenTabbedPage");
        }

        private async void NavigateToNewShareSitePage()
        {
            await NavigationService.TestableNavigateAsyncByString("NewShareSitePage");
        }
    }
}
