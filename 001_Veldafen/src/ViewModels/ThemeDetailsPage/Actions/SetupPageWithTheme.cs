/*
 * Sets the theme details page up to edit an existing theme passed in the "theme" parameter. It
 * fills in the header and edit flags, plus the name and letter the page starts from. It then loads
 * the theme's groups from session data by theme index. On failure it clears the busy flag, shows
 * the check-network alert and rethrows.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.Data;
using Veldafen.Views.Resources.Languages;
using Xamarin.Essentials.Interfaces;
using Prism.Navigation;
using Prism.Services;

namespace Veldafen.ViewModels.ThemeDetailsPage.Actions
{
    public class SetupPageWithTheme : IThemeDetailsPageAction
    {
        private readonly ISessionData _sessionData;
        private readonly IDeviceService _deviceService;
        private readonly IPageDialogService _pageDialogService;
        private readonly INavigationService _navigationService;
        private readonly IBrowser _browser;
        private readonly IControllerUtilities _controllerUtilities;

        public SetupPageWithTheme(ISessionData sessionData,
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
            themeDetailsPageViewModel.IsEditMode = true;
            // The cast throws if the value is not a VeldafenTheme, and the call on its result
            // throws if the value is missing. The page then works on what CloneFromTheme returns,
            // not on the passed object.
            themeDetailsPageViewModel.Theme = ((VeldafenTheme)navParameters["theme"]).CloneFromTheme();
            // Recorded before any edits, so the name the theme had on arrival is kept even if the
            // user renames it.
            themeDetailsPageViewModel.EditThemeEventArgs.OriginalThemeName = themeDetailsPageViewModel.Theme.Name;
            // PopulateThemeLetterPicker reads this and puts the letter first in the picker.
            themeDetailsPageViewModel.CurrentThemeLetter = themeDetailsPageViewModel.Theme.ThemeIndexLetter;
            themeDetailsPageViewModel.HeaderLabel = themeDetailsPageViewModel.Theme.Name;
            themeDetailsPageViewModel.IsDeleteThemesButtonVisible = true;
            try
            {
                // Caches the groups before the lookup below reads ControllerThemes. If no theme
                // has a matching ThemeIndex, null is passed as the group list.
                await _sessionData.PreCacheGroupsInTheme(themeDetailsPageViewModel.Theme.ThemeIndex);

                var groupsInTheme = _sessionData.ControllerThemes.FirstOrDefault((t) => t.ThemeIndex == themeDetailsPageViewModel.Theme.ThemeIndex)
                                                                 ?.GroupsInTheme;

                themeDetailsPageViewModel.UpdateGroupsInTheme(groupsInTheme, null);
            }
            catch(Exception)
            {
                // The busy flag is cleared here because the exception is rethrown. The alert is
                // awaited before rethrowing, so it shows before the caller sees the error.
                themeDetailsPageViewModel.IsBusy = false;
                await _controllerUtilities.AlertUserToCheckNetworkWhenNoControllersAreFound();
                throw;
            }
        }
    }
}
