/*
 * Fills the theme letter picker on the theme details page from session data and selects a default
 * letter. If CurrentThemeLetter was set beforehand, it goes to the top of the list and becomes the
 * selection. Any failure shows the check-network alert instead of throwing.
 */
using System;
using System.Threading.Tasks;
using Veldafen.Services;
using Veldafen.Services.Data;
using Xamarin.Essentials.Interfaces;
using Prism.Navigation;
using Prism.Services;

namespace Veldafen.ViewModels.ThemeDetailsPage.Actions
{
    public class PopulateThemeLetterPicker : IThemeDetailsPageAction
    {
        private readonly ISessionData _sessionData;
        private readonly IDeviceService _deviceService;
        private readonly IPageDialogService _pageDialogService;
        private readonly INavigationService _navigationService;
        private IBrowser _browser;
        private readonly IControllerUtilities _controllerUtilities;

        public PopulateThemeLetterPicker(ISessionData sessionData,
                                        IDeviceService deviceService,
                                        IPageDialogService pageDialogService,
                                        INavigationService navigationService,
                                        IBrowser browser,
                                        IControllerUtilities controllerUtilities)
        {
            _sessionData = sessionData;
            _deviceService = deviceService;
            _pageDialogService = pageDialogService;
            _navigationService = navigationService;
            _browser = browser;
            _controllerUtilities = controllerUtilities;
        }

        public async Task Execute(ThemeDetailsPageViewModel themeDetailsPageViewModel, INavigationParameters navParameters)
        {
            // The existing collection is emptied before the fetch, so the picker shows nothing,
            // not old letters, if the fetch fails. The collection is then replaced, not refilled.
            themeDetailsPageViewModel.AvailableThemeLetters.Clear();

            try
            {
                themeDetailsPageViewModel.AvailableThemeLetters = await _sessionData.GetAvailableThemeLetters();

                if(themeDetailsPageViewModel.CurrentThemeLetter != null)
                {
                    // Example: free letters [B, C] with current letter A give [A, B, C] with A
                    // selected. With no current letter, B is selected.
                    themeDetailsPageViewModel.AvailableThemeLetters.Insert(0, themeDetailsPageViewModel.CurrentThemeLetter);
                }

                // An empty result leaves SelectedThemeLetter unchanged.
                if(themeDetailsPageViewModel.AvailableThemeLetters.Count > 0)
                {
                    themeDetailsPageViewModel.SelectedThemeLetter = themeDetailsPageViewModel.AvailableThemeLetters[0];
                }
            }
            catch(Exception)
            {
                // Every exception ends here and is not rethrown, so the caller sees the task
                // complete normally.
                await _controllerUtilities.AlertUserToCheckNetworkWhenNoControllersAreFound();
            }
        }
    }
}
