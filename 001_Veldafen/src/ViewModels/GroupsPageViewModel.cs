using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Helpers;
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using Veldafen.Services.Errors;
using Veldafen.Views.Resources.Languages;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace Veldafen.ViewModels
{
    /// <summary>
    /// View model for GroupsPage and NewGroupsPage: lists the named groups of the current site,
    /// renames a group in place, sets its intensity, opens its details or colour, adds groups,
    /// sorts the list, and starts a theme from the groups the user selects. The New... commands
    /// open the new dashboard's pages, the others the classic ones.
    /// </summary>
    public class GroupsPageViewModel : PageViewModelBase
    {
        private readonly ISessionData _sessionData;
        private readonly IPageDialogService _pageDialogService;
        private readonly IErrorHandler _errorHandler;
        private readonly IControllerUtilities _controllerUtilities;
        private readonly ISetupWizard _setupWizard;

        private ObservableCollection<VeldafenGroup> _groupList = new ObservableCollection<VeldafenGroup>();
        private bool _isRefreshActive;
        private bool _isBusy;
        private string _busyModalText;
        private bool _isLoadingThemes;
        private bool _groupSelectionModeIsVisible;
        private string _groupToScrollTo;
        private IEnumerable<string> _groupNumbersToHighlight;

        /// <summary>
        /// The name a group had when its name field took focus, so an edit can be sent as a
        /// rename or undone.
        /// </summary>
        private string _groupNameBeforeEdit;

        public GroupsPageViewModel(IEventAggregator eventAggregator,
                                   INavigationService navigationService,
                                   ISessionData sessionData,
                                   IPageDialogService pageDialogService,
                                   IErrorHandler errorHandler,
                                   IControllerUtilities controllerUtilities,
                                   ISetupWizard setupWizard)
            : base(eventAggregator, navigationService)
        {
            _sessionData = sessionData;
            _pageDialogService = pageDialogService;
            _errorHandler = errorHandler;
            _controllerUtilities = controllerUtilities;
            _setupWizard = setupWizard;

            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);
            PullToRefreshCommand = new DelegateCommand(PullToRefresh);
            ShowGroupSettingsCommand = new DelegateCommand(ShowGroupSettings);
            ShowGroupSettingsNewCommand = new DelegateCommand(ShowGroupSettingsNew);
            AddGroupCommand = new DelegateCommand(AddGroup);
            NewAddGroupCommand = new DelegateCommand(NewAddGroup);
            GroupEditTappedCommand = new DelegateCommand<VeldafenGroup>(group => EditGroup(group, PageNames.GROUP_DETAILS_PAGE_NAME));
            NewGroupEditTappedCommand = new DelegateCommand<VeldafenGroup>(group => EditGroup(group, PageNames.NEW_GROUP_DETAILS_PAGE_NAME));
            EditColorCommand = new DelegateCommand<VeldafenGroup>(group => EditColor(group, PageNames.SELECT_COLOR_PAGE_NAME));
            NewEditColorCommand = new DelegateCommand<VeldafenGroup>(group => EditColor(group, PageNames.NEW_SELECT_COLOR_PAGE_NAME));
            GroupNameFocusedCommand = new DelegateCommand<VeldafenGroup>(OnGroupNameFocused);
            GroupNameUnfocusedCommand = new DelegateCommand<VeldafenGroup>(OnGroupNameUnfocused);
            GroupIntensityChangedCommand = new DelegateCommand<VeldafenGroup>(OnGroupIntensityChanged);
            ToggleGroupSelectionCommand = new DelegateCommand<VeldafenGroup>(ToggleGroupSelection);
            CreateThemeCommand = new DelegateCommand(CreateTheme);
            NewCreateThemeCommand = new DelegateCommand(NewCreateTheme);
            CancelCreateThemeCommand = new DelegateCommand(LeaveGroupSelectionMode);

            // Groups added in bulk on the new dashboard are announced while this page is hidden
            // behind the add pages, so this subscription lasts as long as the view model.
            EventAggregator.GetEvent<GroupsAddedEvent>().Subscribe(OnGroupsAdded);
        }

        public DelegateCommand OnPageAppearingCommand { get; }
        public DelegateCommand OnPageDisappearingCommand { get; }
        public DelegateCommand PullToRefreshCommand { get; }
        public DelegateCommand ShowGroupSettingsCommand { get; }
        public DelegateCommand ShowGroupSettingsNewCommand { get; }
        public DelegateCommand AddGroupCommand { get; }
        public DelegateCommand NewAddGroupCommand { get; }
        public DelegateCommand<VeldafenGroup> GroupEditTappedCommand { get; }
        public DelegateCommand<VeldafenGroup> NewGroupEditTappedCommand { get; }
        public DelegateCommand<VeldafenGroup> EditColorCommand { get; }
        public DelegateCommand<VeldafenGroup> NewEditColorCommand { get; }
        public DelegateCommand<VeldafenGroup> GroupNameFocusedCommand { get; }
        public DelegateCommand<VeldafenGroup> GroupNameUnfocusedCommand { get; }
        public DelegateCommand<VeldafenGroup> GroupIntensityChangedCommand { get; }
        public DelegateCommand<VeldafenGroup> ToggleGroupSelectionCommand { get; }
        public DelegateCommand CreateThemeCommand { get; }
        public DelegateCommand NewCreateThemeCommand { get; }
        public DelegateCommand CancelCreateThemeCommand { get; }

        /// <summary>
        /// The site's named groups; the unnamed placeholders the session keeps for unused group
        /// numbers are left out.
        /// </summary>
        public ObservableCollection<VeldafenGroup> GroupList
        {
            get => _groupList;
            set => SetProperty(ref _groupList, value);
        }

        public bool IsRefreshActive
        {
            get => _isRefreshActive;
            set => SetProperty(ref _isRefreshActive, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string BusyModalText
        {
            get => _busyModalText;
            set => SetProperty(ref _busyModalText, value);
        }

        /// <summary>
        /// True while the theme count is checked before a theme is created from the groups.
        /// </summary>
        public bool IsLoadingThemes
        {
            get => _isLoadingThemes;
            set => SetProperty(ref _isLoadingThemes, value);
        }

        /// <summary>
        /// True while the user picks groups for a new theme; each card then shows a check box.
        /// </summary>
        public bool GroupSelectionModeIsVisible
        {
            get => _groupSelectionModeIsVisible;
            set
            {
                SetProperty(ref _groupSelectionModeIsVisible, value);
                RaisePropertyChanged(nameof(ShouldAllowPullToRefresh));
            }
        }

        /// <summary>
        /// A refresh would replace the groups being picked, so it is off in selection mode.
        /// </summary>
        public bool ShouldAllowPullToRefresh => !GroupSelectionModeIsVisible;

        /// <summary>
        /// Number of the group the list scrolls to, for example the first of the groups just
        /// added.
        /// </summary>
        public string GroupToScrollTo
        {
            get => _groupToScrollTo;
            set => SetProperty(ref _groupToScrollTo, value);
        }

        public string AddGroupText => "+ " + AppResources.ThemeDetailsPage_AddGroup_Text;

        public override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            EventAggregator.GetEvent<GroupDeletedEvent>().Subscribe(OnGroupDeleted);
        }

        public override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            EventAggregator.GetEvent<GroupDeletedEvent>().Unsubscribe(OnGroupDeleted);
        }

        /// <summary>
        /// A group handed back by the details or colour page replaces the listed group with its
        /// number, or joins the list when it was just created. Groups just added in bulk come as
        /// "HighlightedGroups" and are marked once the list is there.
        /// </summary>
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            if (parameters.ContainsKey(NavigationParameterKeys.GROUP_EDITED_PARAMETER_KEY) &&
                parameters[NavigationParameterKeys.GROUP_EDITED_PARAMETER_KEY] is VeldafenGroup editedGroup)
            {
                UpdateGroupInList(editedGroup);
            }

            if (parameters.ContainsKey(NavigationParameterKeys.HIGHLIGHTED_GROUPS))
            {
                _groupNumbersToHighlight = parameters[NavigationParameterKeys.HIGHLIGHTED_GROUPS] as IEnumerable<string>;
                HighlightGroups();
            }
        }

        /// <summary>
        /// The list comes from the session's cache and only when nothing is listed yet; the
        /// controllers are asked on pull-to-refresh.
        /// </summary>
        private async void OnPageAppearing()
        {
            try
            {
                SubscribeToEvents();

                if (GroupList == null || GroupList.Count == 0)
                {
                    await PopulateGroupListUsingCache();
                }

                await CreateThemeIfSetupWizardIsAtThatStep();
            }
            catch (Exception ex)
            {
                await _errorHandler.TrackAndShowPopUpFor(ex);
            }
        }

        private void OnPageDisappearing()
        {
            UnsubscribeFromEvents();
            LeaveGroupSelectionMode();
        }

        private async Task PopulateGroupListUsingCache()
        {
            if (_sessionData.ControllerGroups == null || _sessionData.ControllerGroups.Count == 0)
            {
                await _sessionData.PreCacheGroups();
            }

            GroupList = NamedGroupsOf(_sessionData.ControllerGroups);
            HighlightGroups();
        }

        private async void PullToRefresh()
        {
            IsRefreshActive = true;
            try
            {
                GroupList = NamedGroupsOf(await _sessionData.GetGroupsForUseInAppAsync());
                HighlightGroups();
            }
            catch (Exception)
            {
                await _controllerUtilities.AlertUserToCheckNetworkWhenNoControllersAreFound();
            }
            IsRefreshActive = false;
        }

        private static ObservableCollection<VeldafenGroup> NamedGroupsOf(IEnumerable<VeldafenGroup> groups)
        {
            return new ObservableCollection<VeldafenGroup>((groups ?? Enumerable.Empty<VeldafenGroup>())
                .Where(group => !string.IsNullOrWhiteSpace(group.Name)));
        }

        private void HighlightGroups()
        {
            if (_groupNumbersToHighlight == null || GroupList == null || GroupList.Count == 0)
            {
                return;
            }

            foreach (var group in GroupList)
            {
                group.IsHighlighted = _groupNumbersToHighlight.Contains(group.GroupNumber);
            }

            GroupToScrollTo = _groupNumbersToHighlight.FirstOrDefault();
            _groupNumbersToHighlight = null;
        }

        /// <summary>
        /// Skipped while nothing is listed yet: the list then comes whole from the session.
        /// </summary>
        private void UpdateGroupInList(VeldafenGroup editedGroup)
        {
            if (GroupList.Count == 0 || string.IsNullOrWhiteSpace(editedGroup.Name))
            {
                return;
            }

            var listedGroup = GroupList.FirstOrDefault(group => group.GroupNumber == editedGroup.GroupNumber);
            if (listedGroup == null)
            {
                // A new group is placed by number, so the list stays in the controllers' order.
                var index = GroupList.TakeWhile(group => group.GroupNumberInt < editedGroup.GroupNumberInt).Count();
                GroupList.Insert(index, editedGroup);
            }
            else if (!ReferenceEquals(listedGroup, editedGroup))
            {
                listedGroup.UpdateFromGroup(editedGroup);
            }
        }

        private void OnGroupsAdded(List<VeldafenGroup> addedGroups)
        {
            foreach (var group in addedGroups)
            {
                UpdateGroupInList(group);
            }

            _groupNumbersToHighlight = addedGroups.Select(group => group.GroupNumber).ToList();
            HighlightGroups();
        }

        /// <summary>
        /// Removes the first listed group with the deleted group's name.
        /// </summary>
        private void OnGroupDeleted(string groupName)
        {
            var group = GroupList.FirstOrDefault(listedGroup => listedGroup.Name == groupName);
            if (group != null)
            {
                GroupList.Remove(group);
            }
        }

        private async void ShowGroupSettings()
        {
            await _pageDialogService.DisplayActionSheetAsync(
                AppStrings.GROUP_SETTINGS_ACTION_SHEET_TITLE,
                ActionSheetButton.CreateButton(AppStrings.GROUP_SETTINGS_SORT_BY_NAME, SortGroupsByName),
                ActionSheetButton.CreateButton(AppStrings.GROUP_SETTINGS_SORT_BY_NUMBER, SortGroupsByNumber),
                ActionSheetButton.CreateButton(AppStrings.GROUP_SETTINGS_CREATE_THEME, EnterGroupSelectionMode),
                ActionSheetButton.CreateButton(AppResources.AddGroupsPage_Title, AddGroupsInBulk),
                ActionSheetButton.CreateButton(AppResources.Generic_DialogBox_Cancel, () => { }));
        }

        /// <summary>
        /// The new page has its own create-theme and add buttons, so its sheet only sorts.
        /// </summary>
        private async void ShowGroupSettingsNew()
        {
            await _pageDialogService.DisplayActionSheetAsync(
                AppStrings.GROUP_SETTINGS_ACTION_SHEET_TITLE,
                ActionSheetButton.CreateButton(AppStrings.GROUP_SETTINGS_SORT_BY_NAME, SortGroupsByName),
                ActionSheetButton.CreateButton(AppStrings.GROUP_SETTINGS_SORT_BY_NUMBER, SortGroupsByNumber),
                ActionSheetButton.CreateButton(AppResources.Generic_DialogBox_Cancel, () => { }));
        }

        private async void SortGroupsByName()
        {
            GroupList = new ObservableCollection<VeldafenGroup>(GroupList.OrderBy(group => group.Name));
            await SendSortOrderToControllers();
        }

        private async void SortGroupsByNumber()
        {
            GroupList = new ObservableCollection<VeldafenGroup>(GroupList.OrderBy(group => group.GroupNumberInt));
            await SendSortOrderToControllers();
        }

        private async Task SendSortOrderToControllers()
        {
            try
            {
                await _sessionData.ReorderGroupsOnAllControllers(GroupList);
            }
            catch (Exception)
            {
                await _controllerUtilities.AlertUserToCheckNetworkWhenNoControllersAreFound();
            }
        }

        /// <summary>
        /// A site holds at most 250 groups; at the limit the user is told and nothing opens.
        /// </summary>
        private async Task<bool> CanAddGroup()
        {
            if (GroupList.Count < 250)
            {
                return true;
            }

            await _pageDialogService.DisplayAlertAsync(AppStrings.GROUP_LIMIT_DIALOG_TITLE, AppStrings.GROUP_LIMIT_DIALOG_MESSAGE, AppStrings.OK_BUTTON_TEXT);
            return false;
        }

        /// <summary>
        /// The classic page adds one group through the group details page.
        /// </summary>
        private async void AddGroup()
        {
            if (!await CanAddGroup())
            {
                return;
            }

            var navParams = new NavigationParameters
            {
                { NavigationParameterKeys.USER_INTENTION_KEY, NavigationParameterValues.CREATING_NEW_GROUP }
            };
            await Utilities.TestableNavigateAsyncByString(NavigationService, PageNames.GROUP_DETAILS_PAGE_NAME, navParams, false);
        }

        private async void AddGroupsInBulk()
        {
            if (await CanAddGroup())
            {
                await Utilities.TestableNavigateAsyncByString(NavigationService, PageNames.ADD_GROUPS, null, false);
            }
        }

        /// <summary>
        /// The new page adds one group or many through NewAddGroupsPage.
        /// </summary>
        private async void NewAddGroup()
        {
            if (await CanAddGroup())
            {
                await Utilities.TestableNavigateAsyncByString(NavigationService, PageNames.NEW_ADD_GROUPS, null, false);
            }
        }

        private async void EditGroup(VeldafenGroup group, string groupDetailsPageName)
        {
            if (group == null)
            {
                return;
            }

            var navParams = new NavigationParameters
            {
                { NavigationParameterKeys.GROUP_PARAMETER_KEY, group },
                { NavigationParameterKeys.USER_INTENTION_KEY, NavigationParameterValues.EDIT_EXISTING_GROUP }
            };
            await Utilities.TestableNavigateAsyncByString(NavigationService, groupDetailsPageName, navParams, false);
        }

        /// <summary>
        /// The colour page sets the colour on this very group and on the controllers, then hands
        /// the group back.
        /// </summary>
        private async void EditColor(VeldafenGroup group, string selectColorPageName)
        {
            if (group == null)
            {
                return;
            }

            var navParams = new NavigationParameters
            {
                { NavigationParameterKeys.GROUP_PARAMETER_KEY, group },
                { NavigationParameterKeys.SELECTED_VELDAFEN_COLOR_KEY, group.GroupColor },
                { NavigationParameterKeys.USER_INTENTION_KEY, NavigationParameterValues.SELECTING_COLOR_FOR_EXISTING_GROUP }
            };
            await Utilities.TestableNavigateAsyncByString(NavigationService, selectColorPageName, navParams, false);
        }

        private void OnGroupNameFocused(VeldafenGroup group)
        {
            _groupNameBeforeEdit = group?.Name;
        }

        /// <summary>
        /// Sends a changed name to the controllers as a rename. A blank, badly formed or already
        /// used name is refused with an alert and the old name put back, as is a rename the
        /// controllers did not take.
        /// </summary>
        private async void OnGroupNameUnfocused(VeldafenGroup group)
        {
            var originalName = _groupNameBeforeEdit;
            _groupNameBeforeEdit = null;

            if (group == null || originalName == null || string.Equals(group.Name, originalName))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(group.Name))
            {
                group.Name = originalName;
                await _pageDialogService.DisplayAlertAsync(AppResources.GroupsPage_CannotRenameGroup_Text, AppResources.Generic_NoEmptyGroupName_Text, AppStrings.OK_BUTTON_TEXT);
                return;
            }

            if (!group.Name.All(character => char.IsLetterOrDigit(character) || char.IsWhiteSpace(character)))
            {
                group.Name = originalName;
                await _pageDialogService.DisplayAlertAsync(AppStrings.SAVE_GROUP_ERROR_TITLE, AppStrings.GROUP_HAS_INVALID_CHARACTERS_ERROR_MESSAGE, AppStrings.OK_BUTTON_TEXT);
                return;
            }

            if (GroupList.Any(other => !ReferenceEquals(other, group) && string.Equals(other.Name, group.Name, StringComparison.OrdinalIgnoreCase)))
            {
                var message = string.Format(AppResources.SAVE_GROUP_ERROR_TEXT, group.Name);
                group.Name = originalName;
                await _pageDialogService.DisplayAlertAsync(AppStrings.SAVE_GROUP_ERROR_TITLE, message, AppStrings.OK_BUTTON_TEXT);
                return;
            }

            BusyModalText = string.Format(AppResources.AppStrings_SAVING_TEXT, group.Name);
            IsBusy = true;
            try
            {
                await _sessionData.EditOrRenameGroupOnAllControllers(new GroupEditEventArgs
                {
                    OriginalGroupName = originalName,
                    EditedGroup = group
                });
            }
            catch (Exception)
            {
                group.Name = originalName;
                await _pageDialogService.DisplayAlertAsync(AppResources.GroupsPage_CannotRenameGroup_Text, AppResources.GroupsPage_EditGroupError_Text, AppStrings.OK_BUTTON_TEXT);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The card's slider has already set the group's intensity; it is sent to the controllers.
        /// </summary>
        private async void OnGroupIntensityChanged(VeldafenGroup group)
        {
            if (group == null)
            {
                return;
            }

            try
            {
                await _sessionData.IlluminateGroupOnAllControllers(group.GroupNumber, group.Intensity);
            }
            catch (Exception)
            {
                await _controllerUtilities.AlertUserToCheckNetworkWhenNoControllersAreFound();
            }
        }

        private void EnterGroupSelectionMode()
        {
            if (Utilities.CanProceedWithCommandThatWouldModifyTheme(_sessionData))
            {
                GroupSelectionModeIsVisible = true;
            }
        }

        private void LeaveGroupSelectionMode()
        {
            GroupSelectionModeIsVisible = false;
            foreach (var group in GroupList.Where(group => group.IsSelected))
            {
                group.IsSelected = false;
            }
        }

        /// <summary>
        /// A theme holds at most MaxNumberOfGroupsInTheme groups, so a selection beyond that is
        /// refused.
        /// </summary>
        private async void ToggleGroupSelection(VeldafenGroup group)
        {
            if (group == null)
            {
                return;
            }

            if (!group.IsSelected && GroupList.Count(listedGroup => listedGroup.IsSelected) >= VeldafenConstants.MaxNumberOfGroupsInTheme)
            {
                await _pageDialogService.DisplayAlertAsync(AppStrings.TOO_MANY_GROUPS_IN_THEME_DIALOG_TITLE, AppStrings.TOO_MANY_GROUPS_IN_THEME_DIALOG_MESSAGE, AppStrings.OK_BUTTON_TEXT);
                return;
            }

            group.IsSelected = !group.IsSelected;
        }

        private async void CreateTheme()
        {
            await CreateThemeFromSelectedGroups(PageNames.THEME_DETAILS_PAGE_NAME);
        }

        /// <summary>
        /// The new page's create-theme button first turns selection on; pressed again it creates
        /// the theme from the selected groups, or turns selection off when none is selected.
        /// </summary>
        private async void NewCreateTheme()
        {
            if (!GroupSelectionModeIsVisible)
            {
                EnterGroupSelectionMode();
                return;
            }

            if (!GroupList.Any(group => group.IsSelected))
            {
                LeaveGroupSelectionMode();
                return;
            }

            await CreateThemeFromSelectedGroups(PageNames.NEW_THEME_DETAILS_PAGE_NAME);
        }

        /// <summary>
        /// Opens the theme details page with copies of the selected groups, unless the site
        /// already holds MaxNumberOfThemes themes.
        /// </summary>
        private async Task CreateThemeFromSelectedGroups(string themeDetailsPageName)
        {
            var selectedGroups = new ObservableCollection<VeldafenGroup>(GroupList
                .Where(group => group.IsSelected)
                .Select(group => group.CloneFromGroup()));
            if (selectedGroups.Count == 0)
            {
                return;
            }

            IsLoadingThemes = true;
            try
            {
                if (await _sessionData.GetNumberOfThemes() >= VeldafenConstants.MaxNumberOfThemes)
                {
                    await _pageDialogService.DisplayAlertAsync(AppStrings.THEME_LIMIT_DIALOG_TITLE, AppStrings.THEME_LIMIT_DIALOG_MESSAGE, AppStrings.OK_BUTTON_TEXT);
                    return;
                }
            }
            catch (Exception)
            {
                await _controllerUtilities.AlertUserToCheckNetworkWhenNoControllersAreFound();
                return;
            }
            finally
            {
                IsLoadingThemes = false;
            }

            foreach (var group in selectedGroups)
            {
                group.IsSelected = false;
            }

            var navParams = new NavigationParameters
            {
                { NavigationParameterKeys.USER_INTENTION_KEY, NavigationParameterValues.CREATE_NEW_THEME_FROM_GROUPS },
                { NavigationParameterKeys.GROUPS_SELECTED_FROM_GROUPS_PAGE_PARAMETER_KEY, selectedGroups }
            };
            LeaveGroupSelectionMode();
            await Utilities.TestableNavigateAsyncByString(NavigationService, themeDetailsPageName, navParams, false);
        }

        /// <summary>
        /// The setup wizard's step after adding groups: when the user agrees, the new dashboard's
        /// theme page opens to create the first theme.
        /// </summary>
        private async Task CreateThemeIfSetupWizardIsAtThatStep()
        {
            if (await _setupWizard.AddThemesIfAppropriate())
            {
                await Utilities.TestableNavigateAsyncByString(NavigationService, PageNames.NEW_THEME_DETAILS_PAGE_NAME, null, false);
            }
        }
    }
}
