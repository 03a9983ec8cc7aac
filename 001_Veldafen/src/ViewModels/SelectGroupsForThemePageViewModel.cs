/*
 * Backs a page that lets the user add more named groups to a theme and hands the result back to
 * the previous page. Each navigation resets the page state, loads the app's named groups, passes
 * each through CloneFromGroup, drops those whose GroupNumberInt is already in the theme, sorts the
 * rest by number and preselects as many as the limit allows. Taps move a group in and out of
 * GroupsToAdd and refuse new picks once the limit is reached. Save and back return GroupsToAdd,
 * while cancel returns the theme's existing groups, both under the same userIntent value.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using static Veldafen.Services.Utilities;
using Veldafen.Views.Resources.Languages;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials.Interfaces;

namespace Veldafen.ViewModels
{
    /// <summary>
    /// Lets the user add named zones to a theme, limited so the theme's existing groups plus the
    /// new selection stay under VeldafenConstants.MaxNumberOfGroupsInTheme, and returns the picks
    /// through the back navigation.
    /// </summary>
    public class SelectGroupsForThemePageViewModel : PageViewModelBase
    {
        readonly ISessionData _sessionData;
        readonly IPageDialogService _pageDialogService;
        readonly IDeviceService _deviceService;
        readonly IBrowser _browser;
        bool _isBusy;
        string _modalBusyText;
        string _themeLetter;
        /// <summary>
        /// Holds at most the one letter of the theme passed in; it is cleared on every navigation.
        /// </summary>
        ObservableCollection<string> _themeLetterCollection = new ();
        VeldafenTheme _theme;
        ObservableCollection<VeldafenGroup> _availableGroups = new ();
        string _headerLabel;
        /// <summary>
        /// The groups picked on this page, the same objects as the selected entries of
        /// AvailableGroups; save and back return this collection.
        /// </summary>
        ObservableCollection<VeldafenGroup> _groupsToAdd = new ();
        /// <summary>
        /// Named groups loaded for the current navigation; AvailableGroups holds what
        /// CloneFromGroup returns for each of them, so selection flags are set on those results.
        /// </summary>
        ObservableCollection<VeldafenGroup> _groupList = new ();

        public DelegateCommand BackButtonTappedCommand { get; }
        public DelegateCommand<VeldafenGroup> ToggleGroupSelectionCommand { get; }
        public DelegateCommand OnPageAppearingCommand { get; }
        public DelegateCommand OnPageDisappearingCommand { get; }
        public DelegateCommand AddGroupsToThemeCommand { get; }
        public DelegateCommand CancelAddGroupsForThemeCommand { get; }
        public bool IsBusy
        {
            get => _isBusy;
            private set => SetProperty(ref _isBusy, value);
        }
        public string ModalBusyText
        {
            get => _modalBusyText;
            private set => SetProperty(ref _modalBusyText, value);
        }
        public string ThemeLetter
        {
            get => _themeLetter;
            set => SetProperty(ref _themeLetter, value);
        }
        public ObservableCollection<string> ThemeLetterCollection
        {
            get => _themeLetterCollection;
            set => SetProperty(ref _themeLetterCollection, value);
        }
        public VeldafenTheme Theme
        {
            get => _theme;
            set => SetProperty(ref _theme, value);
        }
        public ObservableCollection<VeldafenGroup> AvailableGroups
        {
            get => _availableGroups;
            set => SetProperty(ref _availableGroups, value);
        }
        public string HeaderLabel
        {
            get => _headerLabel;
            set => SetProperty(ref _headerLabel, value);
        }
        public ObservableCollection<VeldafenGroup> GroupsToAdd
        {
            get => _groupsToAdd;
            set => SetProperty(ref _groupsToAdd, value);
        }
        public ObservableCollection<VeldafenGroup> GroupList
        {
            get => _groupList;
            set => SetProperty(ref _groupList, value);
        }

        public SelectGroupsForThemePageViewModel(IEventAggregator eventAggregator, ISessionData sessionData, INavigationService navigationService, IPageDialogService pageDialogService, IDeviceService deviceService, IBrowser browser)
            : base(eventAggregator, navigationService)
        {
            _sessionData = sessionData;
            _pageDialogService = pageDialogService;
            _deviceService = deviceService;
            _browser = browser;

            BackButtonTappedCommand = new DelegateCommand(BackButtonTapped);
            ToggleGroupSelectionCommand = new DelegateCommand<VeldafenGroup>(ToggleGroupSelection);
            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);
            AddGroupsToThemeCommand = new DelegateCommand(NewSaveGroupsForTheme);
            CancelAddGroupsForThemeCommand = new DelegateCommand(CancelAddGroupsForTheme);

            HeaderLabel = AppResources.AddGroupsPage_Title;
        }

        /// <summary>
        /// OnNavigatingToAsync returns a Task and is internal, so it can also be awaited directly,
        /// unlike this async void override.
        /// </summary>
        public override async void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            await OnNavigatingToAsync(parameters);
        }

        internal async Task OnNavigatingToAsync(INavigationParameters parameters)
        {
            // Busy is raised before the reset and lowered in the finally block, so it clears
            // whether loading succeeds or fails.
            IsBusy = true;

            // Resets state from any earlier visit so letters, groups and picks do not pile up
            // across navigations.
            ThemeLetterCollection.Clear();
            AvailableGroups = null;
            GroupsToAdd.Clear();

            if (parameters.ContainsKey("theme"))
            {
                Theme = parameters["theme"] as VeldafenTheme;

                // Throws if the theme parameter is present but is not a VeldafenTheme, since Theme is
                // then null; that happens outside the try block.
                ThemeLetterCollection.Add(Theme.ThemeIndexLetter);
                ThemeLetter = Theme.ThemeIndexLetter;
            }

            ObservableCollection<VeldafenGroup> clonedAllGroups = new ();

            try
            {
                GroupList = await PopulateNamedGroupsForAssignment();
                foreach (var groupInGroupList in GroupList)
                {
                    clonedAllGroups.Add(groupInGroupList.CloneFromGroup());
                }

                // Matches by GroupNumberInt, and a theme group with no match is ignored. Example:
                // named groups 1, 2, 4, 6 with theme groups 2 and 3 leave 1, 4, 6.
                if (Theme?.GroupsInTheme is not null)
                {
                    foreach (var group in Theme.GroupsInTheme)
                    {
                        var itemToRemove = (from g in clonedAllGroups where g.GroupNumberInt == @group.GroupNumberInt select g).FirstOrDefault();
                        if (itemToRemove is not null)
                        {
                            clonedAllGroups.Remove(itemToRemove);
                        }
                    }
                }

                // Ascending GroupNumberInt order also sets the order in which PreSelectNamedGroups
                // fills the quota.
                AvailableGroups = new ObservableCollection<VeldafenGroup>((from gn in clonedAllGroups orderby gn.GroupNumberInt select gn).ToList());

                PreSelectNamedGroups();
            }
            catch (Exception)
            {
                await _deviceService.AlertUserToNoControllerSituationAndNavigateToControllersAsync(_pageDialogService, NavigationService, _browser);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Fetches the app's groups, passes them through CloneGroupList, and keeps those with a
        /// non-empty Name, in the same order, in a fresh collection.
        /// </summary>
        private async Task<ObservableCollection<VeldafenGroup>> PopulateNamedGroupsForAssignment()
        {
            var allGroups = Veldafen.Models.VeldafenGroup.CloneGroupList(await _sessionData.GetGroupsForUseInAppAsync());
            var overWriteGroupsList = new ObservableCollection<VeldafenGroup>(allGroups.Where(g => !string.IsNullOrEmpty(g.Name)));
            var returnList = new ObservableCollection<VeldafenGroup>();
            foreach (var veldafenGroup in overWriteGroupsList)
            {
                returnList.Add(veldafenGroup);
            }

            return returnList;
        }

        /// <summary>
        /// Counts the theme's existing groups plus each selected available group. Example: 3 groups
        /// in the theme and 2 selected give 5. Theme and its GroupsInTheme must be non-null.
        /// </summary>
        internal int GetNumberOfGroupsInThemePlusSelected()
        {
            var numberOfGroupsInTheme = Theme.GroupsInTheme.Count;
            foreach (var group in AvailableGroups)
            {
                if (group.IsSelected)
                {
                    numberOfGroupsInTheme += 1;
                }
            }

            return numberOfGroupsInTheme;
        }

        /// <summary>
        /// Used by the back button; it passes GroupsToAdd itself, so the receiver gets the same
        /// collection instance this page fills.
        /// </summary>
        internal async void SaveGroupsForTheme()
        {
            var parameters = new NavigationParameters
            {
                { "userIntent", "userSelectedGroupsForTheme" },
                { "groupsSelected", GroupsToAdd }
            };

            await NavigationService.TestableGoBackAsyncWithParams(parameters);
        }

        /// <summary>
        /// Returns the theme's current groups instead of the picks, or null when no theme was
        /// passed, under the same userIntent as a save.
        /// </summary>
        internal async void CancelAddGroupsForTheme()
        {
            var parameters = new NavigationParameters
            {
                { "userIntent", "userSelectedGroupsForTheme" },
                { "groupsSelected", Theme?.GroupsInTheme }
            };

            await NavigationService.TestableGoBackAsyncWithParams(parameters);
        }

        /// <summary>
        /// Bound to the add command; it sends the same parameters as SaveGroupsForTheme.
        /// </summary>
        internal async void NewSaveGroupsForTheme()
        {
            var parameters = new NavigationParameters
            {
                { "userIntent", "userSelectedGroupsForTheme" },
                { "groupsSelected", GroupsToAdd }
            };

            await NavigationService.TestableGoBackAsyncWithParams(parameters);
        }

        private void OnPageAppearing()
        {
            SubscribeToEvents();
        }

        private void OnPageDisappearing()
        {
            UnsubscribeFromEvents();
        }

        /// <summary>
        /// Deselecting always succeeds, while selecting checks the limit first. For instance, were
        /// the limit 8, a theme with 6 groups and 2 picks gives 8, which is not below it, so the
        /// alert shows and nothing changes.
        /// </summary>
        private async void ToggleGroupSelection(VeldafenGroup group)
        {
            if (group is null)
            {
                return;
            }

            //if it's already selected, unselect it
            if (group.IsSelected)
            {
                group.IsSelected = false;
                GroupsToAdd.Remove(group);
            }
            else
            {
                //only allow the user to select a group if it won't put them over the limit
                if (GetNumberOfGroupsInThemePlusSelected() >= VeldafenConstants.MaxNumberOfGroupsInTheme)
                {
                    await _pageDialogService.DisplayAlertAsync(AppStrings.TOO_MANY_GROUPS_IN_THEME_DIALOG_TITLE, AppStrings.TOO_MANY_GROUPS_IN_THEME_DIALOG_MESSAGE, AppStrings.OK_BUTTON_TEXT);
                }
                else
                {
                    group.IsSelected = true; //select it..
                    // Keeps GroupsToAdd free of duplicates even though IsSelected was just set.
                    if (GroupsToAdd.Contains(group))
                    {
                        return;
                    }

                    GroupsToAdd.Add(group); //put it in the group list
                }
            }
        }

        private void BackButtonTapped() => SaveGroupsForTheme();

        /// <summary>
        /// Every available group is named after the filter at load, so this selects them in order and
        /// fills GroupsToAdd on entry. It stops once the limit used in
        /// ToggleGroupSelection is reached.
        /// </summary>
        private void PreSelectNamedGroups()
        {
            // With no theme or no GroupsInTheme, the limit check is skipped and every named group
            // is selected. Otherwise the check runs before each pick, so picks stop when theme
            // groups plus picks reach the limit, and none are made if the theme already has that
            // many.
            foreach (var groupInAvailableGroups in AvailableGroups)
            {
                if (string.IsNullOrEmpty(groupInAvailableGroups.Name)) continue;
                if (Theme?.GroupsInTheme is not null && GetNumberOfGroupsInThemePlusSelected() >= VeldafenConstants.MaxNumberOfGroupsInTheme) break;
                {
                    groupInAvailableGroups.IsSelected = true;
                    GroupsToAdd.Add(groupInAvailableGroups);
                }
            }
        }
    }
}
