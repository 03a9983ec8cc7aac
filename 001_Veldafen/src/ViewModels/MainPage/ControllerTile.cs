/*
 * Controls what the main page's controller tile lets the user do. An action runs only when the
 * session already holds found controllers; otherwise an action sheet offers to find controllers,
 * add one manually, or open a help page. Every page change goes through NavigateToProperPage,
 * which picks the page from the app's mode and whether a current site is selected.
 */
using Veldafen.Services;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using Veldafen.Services.Data.AuthenticationData;
using Veldafen.Site.CurrentSite.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;
using static Veldafen.Services.Utilities;

namespace Veldafen.ViewModels.MainPage
{
    public class ControllerTile
    {
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _pageDialogService;
        private readonly ICurrentSiteRepo _currentSiteRepo;
        private readonly IAuthenticationData _authenticationData;
        private readonly ISessionData _sessionData;
        private readonly IBrowser _browser;

        public ControllerTile(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ICurrentSiteRepo currentSiteRepo,
            IAuthenticationData authenticationData,
            ISessionData sessionData,
            IBrowser browser)
        {
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;
            _currentSiteRepo = currentSiteRepo;
            _authenticationData = authenticationData;
            _sessionData = sessionData;
            _browser = browser;
        }

        /// <summary>
        /// Returns true as soon as the session's controller collection has at least one entry. When
        /// that collection is null or empty, it awaits the options action sheet and returns false.
        /// </summary>
        public async Task<bool> CheckForControllers()
        {
            if (_sessionData.ControllersFound != null
                && _sessionData.ControllersFound.Count > 0)
                return true;

            await ShowNoControllersFoundOptionsDialog();

            return false;
        }

        /// <summary>
        /// Both page names are the same here, so the mode matters only in cloud mode with no
        /// current site, which leads to SitesPage.
        /// </summary>
        internal async void NavToControllers()
        {
            await NavigateToProperPage("ControllersPage", "ControllersPage");
        }

        /// <summary>
        /// The manual-add button passes different names for each mode. Cloud mode can open
        /// AddAwsControllerPage, while the other mode opens AddControllerPage.
        /// </summary>
        private async Task ShowNoControllersFoundOptionsDialog()
        {
            var findControllersButton = ActionSheetButton.CreateButton
                (AppStrings.FIND_CONTROLLERS_BUTTON_TEXT,
                async () => await NavigateToProperPage("ControllersPage", "ControllersPage"));
            var addControllerManuallyButton = ActionSheetButton.CreateButton
                (AppStrings.ADD_CONTROLLER_MANUALLY_BUTTON_TEXT,
                async () => await NavigateToProperPage("AddAwsControllerPage", "AddControllerPage"));
            var helpButton = ActionSheetButton.CreateButton
                (AppStrings.HELP_BUTTON_TEXT,
                () => _browser.OpenAsync(new Uri("https://www.vendor.example/support/veldafen-setting-wi-fi-network")));

            await _pageDialogService.DisplayActionSheetAsync(AppStrings.NO_CONTROLLERS_DIALOG_TITLE,
                findControllersButton, addControllerManuallyButton, helpButton);
        }

        /// <summary>
        /// Outside cloud mode the wifiPage name is used directly. In cloud mode, cloudPage is used
        /// only if a current site is selected, and otherwise the result is "SitesPage". For
        /// example, cloud mode with no site turns ("AddAwsControllerPage", "AddControllerPage")
        /// into "SitesPage".
        /// </summary>
        private async Task NavigateToProperPage(string cloudPage, string wifiPage)
        {
            var destinationPageName = !_authenticationData.IsVeldafenAppInCloudMode() ? wifiPage
                : (_currentSiteRepo.CurrentSiteIsSelected() ? cloudPage : "SitesPage");
            await BasicNavigateTo(destinationPageName, _navigationService);
        }

        public void ClearControllerCollections()
        {
            _sessionData.ClearControllerCollections();
        }

        /// <summary>
        /// The returned command checks for controllers first and runs the action only when some are
        /// found.
        /// </summary>
        public DelegateCommand RunIfControllersPresent(Action action)
        {
            return new DelegateCommand(async () =>
            {
                if (!await CheckForControllers()) return;
                action();
            });
        }
    }
}
