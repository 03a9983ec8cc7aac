/*
 * Shows a "no controllers found" dialog and acts on the user's answer. Choosing Help opens a
 * support web page in the browser. Choosing OK navigates to NewControllerListPage when the new
 * dashboard is enabled in app settings, otherwise to ControllersPage.
 * AlertUserToCheckNetworkWhenNoControllersAreFound only queues
 * NavigateToCorrectControllerListBasedOnUserInput onto the main thread, so the dialog itself
 * always runs there.
 */
using System;
using System.Threading.Tasks;
using Veldafen.Helpers;
using Veldafen.Services.Constants;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials.Interfaces;

namespace Veldafen.Services
{
    public class ControllerUtilities : IControllerUtilities
    {
        private readonly IDeviceService _deviceService;
        private readonly IPageDialogService _pageDialogService;
        private readonly INavigationService _navigationService;
        private readonly IBrowser _browser;
        private readonly IAppSettings _appSettings;

        public ControllerUtilities(IDeviceService deviceService, 
            IPageDialogService pageDialogService, 
            INavigationService navigationService,
            IAppSettings appSettings,
            IBrowser browser)
        {
            _deviceService = deviceService;
            _pageDialogService = pageDialogService;
            _navigationService = navigationService;
            _browser = browser; 
            _appSettings = appSettings;
        }

        /// <summary>
        /// Returns as soon as the work is queued on the main thread, so callers do not wait for the
        /// dialog or for the navigation that follows it.
        /// </summary>
        public async Task AlertUserToCheckNetworkWhenNoControllersAreFound()
        {
            //Device service so method can be called on background thread
            _deviceService.BeginInvokeOnMainThread(async () =>
            {
                await NavigateToCorrectControllerListBasedOnUserInput();
            });
        }

        public async Task NavigateToCorrectControllerListBasedOnUserInput()
        {
            // DisplayAlertAsync returns true for the accept button (Help) and false for the cancel
            // button (OK).
            var choice = await _pageDialogService
                .DisplayAlertAsync(AppStrings.NO_CONTROLLERS_DIALOG_TITLE,
                    AppStrings.NO_CONTROLLERS_DIALOG_MESSAGE, AppStrings.HELP_BUTTON_TEXT, AppStrings.OK_BUTTON_TEXT);

            if (choice)
            {
                await _browser.OpenAsync(new Uri("https://www.lighting-vendor.example/support/veldafen-setting-wi-fi-network"));
            }
            else if (_appSettings.IsNewDashboardEnabled())
            {
                // Both navigation branches pass the same flags to TestableNavigateAsyncByString
                // and differ only in the page name chosen by the dashboard setting.
                await Utilities.TestableNavigateAsyncByString(_navigationService, "NewControllerListPage", null, false, true);
            }
            else
            {
                await Utilities.TestableNavigateAsyncByString(_navigationService, "ControllersPage", null, false, true);
            }
        }
    }
}
