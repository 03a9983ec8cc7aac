/*
 * Chooses which setup actions the theme details page runs, based on the navigation parameters it
 * was opened with. One setup action is picked by testing keys in a fixed order of priority. The
 * letter picker is then appended unless the page is returning with group data, and the
 * restricted-controllers check always comes last. The picker and the new-theme initialiser are
 * built once per factory and reused on every call, while the other actions are created on each
 * call with the data they need.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Plugin.Settings.Abstractions;
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.Data;
using Veldafen.ViewModels.ThemeDetailsPage.Actions;
using Xamarin.Essentials.Interfaces;
using Prism.Navigation;
using Prism.Services;

namespace Veldafen.ViewModels.ThemeDetailsPage.ActionFactory
{
    public class ThemeDetailsActionFactory : IThemeDetailsActionFactory
    {
        private readonly ISettings _settingsService;
        private readonly ISessionData _sessionData;
        private readonly IDeviceService _deviceService;
        private readonly IPageDialogService _pageDialogService;
        private readonly INavigationService _navigationService;
        private readonly InitViewModelForNewTheme _initViewModelForNewTheme;
        private readonly PopulateThemeLetterPicker _populateThemeLetterPicker;
        private readonly IBrowser _browser;
        private readonly IControllerUtilities _controllerUtilities;

        public ThemeDetailsActionFactory(ISettings settingsService,
                                         ISessionData sessionData,
                                         IDeviceService deviceService,
                                         IPageDialogService pageDialogService,
                                         INavigationService navigationService,
                                         IBrowser browser,
                                         IControllerUtilities controllerUtilities)
        {
            _settingsService = settingsService;
            _sessionData = sessionData;
            _deviceService = deviceService;
            _pageDialogService = pageDialogService;
            _navigationService = navigationService;
            _browser = browser;
            _controllerUtilities = controllerUtilities;
            // These shared instances are handed to InitViewModelWithSelectedGroups and
            // InitViewModelForCopyTheme, which use these same objects instead of building their
            // own.
            _initViewModelForNewTheme = new InitViewModelForNewTheme();
            _populateThemeLetterPicker = new PopulateThemeLetterPicker(_sessionData, _deviceService, _pageDialogService, _navigationService, _browser, controllerUtilities);
        }

        public List<IThemeDetailsPageAction> GetActions(ThemeDetailsPageViewModel themeDetailsPageViewModel, INavigationParameters navParameters)
        {
            var list = new List<IThemeDetailsPageAction>();

            // Reset before any action runs, so the picker inserts a letter only if
            // SetupPageWithTheme sets one during this navigation.
            themeDetailsPageViewModel.CurrentThemeLetter = null;

            if(navParameters.ContainsKey("userIntent"))
			{
				// Without the key, UserIntent keeps the value already on the view model, so a copy
				// intent left from an earlier navigation still selects the copy branch.
				themeDetailsPageViewModel.UserIntent = (string)navParameters["userIntent"];
			}

			// Only the first matching branch is used. For example, parameters holding both "theme"
			// and "groupsSelected" get SetupPageWithTheme and no group action.
			if(string.Equals(themeDetailsPageViewModel.UserIntent, "copyTheme"))
            {
				var initViewModelForCopyThemes = new InitViewModelForCopyTheme(_populateThemeLetterPicker);
    			list.Add(initViewModelForCopyThemes);
            }
            else if(navParameters.ContainsKey("theme"))
            {
                var setupPageWithTheme = new SetupPageWithTheme(_sessionData,
                                                                _deviceService,
                                                                _pageDialogService,
                                                                _navigationService,
                                                                _browser,
                                                                _controllerUtilities);

                list.Add(setupPageWithTheme);
            }
            else if(navParameters.ContainsKey("groupEditedParameter"))
            {
                var updateSelectedGroup = new UpdateSelectedGroup();
                list.Add(updateSelectedGroup);
            }
            else if(navParameters.ContainsKey("groupsSelected"))
            {
                var groupsToAdd = (ObservableCollection<VeldafenGroup>)navParameters["groupsSelected"];
                // The flag is false here and true for the groups-page key below. Only the true
                // case also runs the new-theme setup before adding the groups.
                var initViewModelWithSelectedGroups = new InitViewModelWithSelectedGroups(false, groupsToAdd, _initViewModelForNewTheme);
                list.Add(initViewModelWithSelectedGroups);
            }
            else if(navParameters.ContainsKey("groupsSelectedFromGroupsPage"))
            {
                var groupsToAdd = (ObservableCollection<VeldafenGroup>)navParameters["groupsSelectedFromGroupsPage"];
                var initViewModelWithSelectedGroups = new InitViewModelWithSelectedGroups(true, groupsToAdd, _initViewModelForNewTheme);
                list.Add(initViewModelWithSelectedGroups);
            }
            else
            {
                list.Add(_initViewModelForNewTheme);
            }

            // Returning with edited or selected groups skips repopulating the letters, so the
            // picker keeps its current contents. In the example above, "theme" plus
            // "groupsSelected" also gets no picker.
            if(!navParameters.ContainsKey("groupsSelected") && !navParameters.ContainsKey("groupEditedParameter"))
            {
                list.Add(_populateThemeLetterPicker);
            }

            var alertUserToRestrictedControllers = new AlertUserToRestrictedControllers(_sessionData, _pageDialogService, _settingsService);
            list.Add(alertUserToRestrictedControllers);

            return list;
        }
    }
}
