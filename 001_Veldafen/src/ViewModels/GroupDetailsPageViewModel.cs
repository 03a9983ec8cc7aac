/*
 * Backs a page for creating or editing a lighting group: choosing its name, number and color, and
 * optionally removing it from a theme. OnNavigatingTo reads the navigation parameters and takes
 * one of three setup paths: edit a clone of a passed group, apply a color returned from a color
 * page to the group already held, or start a blank group. It then loads the unused group numbers.
 * Save runs CanSaveGroup, then OnSaveGroup, which checks the name is unique, writes through
 * session data or the group command handler, and navigates back with the group and UserIntent.
 * Group, OriginalGroup, EditEventArgs and UserIntent are shared state that every later step reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.CommandHandlers.Interfaces;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using Veldafen.Views.Resources.Languages;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace Veldafen.ViewModels
{
    #region Collapsed by Default ( a big regions )
    /// <summary>
    /// Group details page view model.
    ///
    /// Regions:
    ///     Dependencies------------------------
    ///     Commands----------------------------
    ///     Properties--------------------------
    ///     Navigation--------------------------
    ///     Methods-----------------------------
    ///     Support Methods----------------------
    /// </summary>
    public class GroupDetailsPageViewModel : PageViewModelBase
    {
        #region -- Dependencies --
        readonly IPageDialogService _pageDialogService;
        readonly ISessionData _sessionData;
        readonly IDeviceService _deviceService;
        readonly IControllerUtilities _controllerUtilities;
        readonly IGroupCommandHandler _groupCommandHandler;
        #endregion



        #region -- Commands --
        public DelegateCommand DeleteGroupCommand { get; }
        public DelegateCommand SelectGroupColorCommand { get; }
        public DelegateCommand NewSelectGroupColorCommand { get; }
        public DelegateCommand SaveCommand { get; }
        public DelegateCommand CancelNewGroupCommand { get; }
        public DelegateCommand OnPageAppearingCommand { get; }
        public DelegateCommand OnPageDisappearingCommand { get; }
        public DelegateCommand RemoveGroupFromThemeCommand { get; }
        #endregion



        #region -- Properties --
        /// <summary>
        /// Unedited group passed in for editing; Group is a clone of it. After a rename is pushed
        /// before color selection, it is replaced by a fresh clone of Group.
        /// </summary>
        internal VeldafenGroup OriginalGroup;
        /// <summary>
        /// Carries the name the controllers currently know (OriginalGroupName) and, at save time,
        /// the edited group, so session data can rename as well as edit.
        /// </summary>
        private GroupEditEventArgs _editEventArgs;
        private VeldafenGroup _group;
        private string _groupNamePlaceholderText;
        private ObservableCollection<string> _availableGroupNumbers;
        private string _selectedGroupNumber;
        private bool _isEditMode;
        private bool _isColorGroup;
        private bool _deleteButtonIsVisible = true;
        private bool _isGroupNameValid;
        private bool _isBusy;
        private string _modalBusyText;
        private bool _shouldNavigateAfterSave;
        private bool _isGroupInTheme;
        private bool _trashCanVisible = true;
        /// <summary>
        /// Compared against "editExistingGroup", "creatingNewGroup" and
        /// "selectingColorForUnnamedGroupInTheme"; any other value makes a save write nothing but
        /// still navigate back.
        /// </summary>
        internal string UserIntent = string.Empty;
        private readonly IBrowser _browser;
        private VeldafenTheme _theme;

        /// <summary>
        /// White when there is no group or no color; otherwise the color's hue and saturation at
        /// full level. Group_PropertyChanged re-raises this so the frame follows color edits.
        /// </summary>
        public Xamarin.Forms.Color ColorFrameColor
        {
            get
            {
                Xamarin.Forms.Color color = Xamarin.Forms.Color.White;
                if (Group?.GroupColor != null)
                {
                    color = Group.GroupColor.ColorFromHueSatAt100;
                }
                return color;
            }
        }

        public GroupEditEventArgs EditEventArgs
        {
            get => _editEventArgs;
            set => SetProperty(ref _editEventArgs, value);
        }

        public VeldafenGroup Group
        {
            get => _group;
            // The handler is detached from the outgoing group before replacement, so an old group
            // can no longer refresh this page's derived color properties.
            set
            {
                if (Group != null)
                {
                    Group.PropertyChanged -= Group_PropertyChanged;
                }

                SetProperty(ref _group, value);

                if (Group != null)
                {
                    Group.PropertyChanged += Group_PropertyChanged;
                }

                // GroupUsesColorWheelColor is computed from Group, so it is raised by hand
                // whenever the group instance changes.
                RaisePropertyChanged("GroupUsesColorWheelColor");
            }
        }

        public string GroupNamePlaceholderText
        {
            get => _groupNamePlaceholderText;
            set => SetProperty(ref _groupNamePlaceholderText, value);
        }

        public ObservableCollection<string> AvailableGroupNumbers
        {
            get => _availableGroupNumbers;
            private set => SetProperty(ref _availableGroupNumbers, value);
        }

        public string SelectedGroupNumber
        {
            get => _selectedGroupNumber;
            // Writes the picked number straight into the working group, so saving needs no
            // separate copy step.
            set
            {
                SetProperty(ref _selectedGroupNumber, value);
                if (Group != null)
                {
                    Group.GroupNumber = SelectedGroupNumber;
                }
            }
        }

        public bool IsEditMode
        {
            get => _isEditMode;
            // Leaving edit mode hides the delete button, but entering it never shows the button
            // again.
            set
            {
                SetProperty(ref _isEditMode, value);
                if (!IsEditMode)
                {
                    DeleteButtonIsVisible = false;
                }
            }
        }

        public bool IsColorGroup
        {
            get => _isColorGroup;
            // Turning the flag off wipes the group's color (ColorId "0", GroupColor null). Turning
            // it on leaves the color as it is, so a color group without a chosen color is stopped
            // later by the save checks.
            set
            {
                SetProperty(ref _isColorGroup, value);
                if (_isColorGroup)
                    return;
                Group.ColorId = "0";
                Group.GroupColor = null;
            }
        }


        public bool DeleteButtonIsVisible
        {
            get => _deleteButtonIsVisible;
            private set => SetProperty(ref _deleteButtonIsVisible, value);
        }

        /// <summary>
        /// True only for a non-null group whose numeric color id is greater than 250; for example
        /// 251 gives true and 250 gives false.
        /// </summary>
        public bool GroupUsesColorWheelColor => Group != null && Group.ColorIdInt > 250;

        public bool IsGroupNameValid
        {
            get => _isGroupNameValid;
            set => SetProperty(ref _isGroupNameValid, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string ModalBusyText
        {
            get => _modalBusyText;
            private set => SetProperty(ref _modalBusyText, value);
        }

        public bool ShouldNavigateAfterSave
        {
            get => _shouldNavigateAfterSave;
            set => SetProperty(ref _shouldNavigateAfterSave, value);
        }

        public bool IsGroupInTheme
        {
            get => _isGroupInTheme;
            set => SetProperty(ref _isGroupInTheme, value);
        }

        public bool TrashCanVisible
        {
            get => _trashCanVisible;
            set => SetProperty(ref _trashCanVisible, value);
        }

        public VeldafenTheme Theme
        {
            get => _theme;
            set => SetProperty(ref _theme, value);
        }

        /// <summary>
        /// The label getters strip every ':' from the prompt resources, so a prompt such as "Name:"
        /// is shown as "Name".
        /// </summary>
        public string GroupNameLabelText => AppResources.GroupDetailsPage_GroupNamePrompt_Text.Replace(":", "");

        public string GroupNumberLabelText => AppResources.GroupDetailsPage_GroupNumberPrompt_Text.Replace(":", "");

        public string FixtureTypeLabelText => AppResources.GroupDetailsPage_FixtureType_Text;

        public string ColorText => AppResources.GroupDetailsPage_ColorPrompt_Text.Replace(":", "");

        #endregion



        /// <summary>
        /// Each command is bound to a private handler; none is given a can-execute predicate, so
        /// the save checks run inside SaveGroup instead.
        /// </summary>
        public GroupDetailsPageViewModel(IPageDialogService pageDialogService, IEventAggregator eventAggregator,
            INavigationService navigationService, ISessionData sessionData, IDeviceService deviceService,
            IGroupCommandHandler groupCommandHandler, IBrowser browser, IControllerUtilities controllerUtilities)
            : base(eventAggregator, navigationService)
        {
            _pageDialogService = pageDialogService;
            _deviceService = deviceService;
            _groupCommandHandler = groupCommandHandler;
            _sessionData = sessionData;
            _browser = browser;
            _controllerUtilities = controllerUtilities;

            DeleteGroupCommand = new DelegateCommand(DeleteGroup);
            SelectGroupColorCommand = new DelegateCommand(SelectGroupColor);
            NewSelectGroupColorCommand = new DelegateCommand(NewSelectGroupColor);
            SaveCommand = new DelegateCommand(SaveGroup);
            CancelNewGroupCommand = new DelegateCommand(CancelNewGroup);
            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);
            RemoveGroupFromThemeCommand = new DelegateCommand(RemoveGroupFromTheme);
        }



        #region -- Navigation --
        /// <summary>
        /// Busy state is raised first, and the finally block clears it whatever path is taken. The
        /// three setup branches are exclusive. The color branch needs an existing Group, so it
        /// applies only when this instance was already set up earlier, and it skips reloading group
        /// numbers so the number already picked survives.
        /// </summary>
        public override async void OnNavigatingTo(INavigationParameters navParams)
        {
            ModalBusyText = AppResources.Generic_Loading_Text;
            IsBusy = true;

            base.OnNavigatingTo(navParams);
            ShouldNavigateAfterSave = true;
            bool setupAvailableGroupNumbers = true;

            // Read before the setup branch, because SetupGroupWithNew and
            // UpdateFlagsAndPlaceholderFrom both depend on UserIntent.
            GetUserIntentFrom(navParams);

            if (GroupExistsAndIsDefinedIn(navParams))
            {
                SetupPageToEditExistingGroup(navParams);
            }
            else if (ColorExistsIn(navParams) && PagesGroupAlreadyExists())
            {
                await SetupPagesGroupWithColor(navParams);
                setupAvailableGroupNumbers = false;
            }
            else
            {
                SetupPageForCreatingANewGroup();
            }

            if (navParams.ContainsKey("navigatedFromPage"))
            {
                UpdateFlagsAndPlaceholderFrom(navParams);
            }

            // theme group, cannot be deleted directly
            if (navParams.ContainsKey("removeGroup"))
            {
                TrashCanVisible = false;
            }

            if (navParams.ContainsKey("theme"))
            {
                // A clone is stored so removing a group edits this page's copy until it is passed
                // back in the navigation parameters.
                Theme = ((VeldafenTheme)navParams["theme"]).CloneFromTheme();
            }


            //  setting the number has to go after the assignment of the group
            //      because the group IS the source of the groupnumber
            try
            {
                if (setupAvailableGroupNumbers)
                {
                    // Example: unused numbers ["3","5"]. Editing group "2" turns the list into
                    // ["2","3","5"] with "2" selected, so the picker can show the current number.
                    // A new group takes "3", or null if the list is empty.
                    AvailableGroupNumbers = await _sessionData.GetUnusedGroupNumbersAsync();

                    if (IsEditMode && Group != null && AvailableGroupNumbers != null &&
                        !AvailableGroupNumbers.Contains(Group.GroupNumber))
                    {
                        AvailableGroupNumbers.Insert(0, Group.GroupNumber);
                    }
                    else if (!IsEditMode && AvailableGroupNumbers != null)
                    {
                        Group.GroupNumber = AvailableGroupNumbers.FirstOrDefault();
                    }
                }

                // Runs even when the list was not reloaded; the setter writes the same value back
                // into Group.
                SelectedGroupNumber = Group.GroupNumber;
            }
            catch (Exception)
            {
                await _controllerUtilities.AlertUserToCheckNetworkWhenNoControllersAreFound();
            }
            finally
            {
                IsBusy = false;
                RaisePropertyChanged("ColorFrameColor");
            }
        }
        private void OnPageAppearing()
        {
            SubscribeToEvents();
        }
        /// <summary>
        /// Clearing ShouldNavigateAfterSave means a save still in flight after the page disappears
        /// will not navigate back. OnNavigatingTo sets it true again.
        /// </summary>
        private void OnPageDisappearing()
        {
            UnsubscribeFromEvents();
            ShouldNavigateAfterSave = false;
        }
        #endregion



        #region -- Methods --
        /// <summary>
        ///     All code which the viewmodel uses to Save data goes in here
        /// </summary>
        public async void OnSaveGroup()
        {
            try
            {
                ModalBusyText = string.Format(AppResources.AppStrings_SAVING_TEXT, Group.Name);
                IsBusy = true;
                if (await IsGroupNameUnique())
                {
                    try
                    {
                        if (string.Equals(UserIntent, "editExistingGroup"))
                        {
                            EditEventArgs.EditedGroup = Group;
                            await _sessionData.EditOrRenameGroupOnAllControllers(EditEventArgs);
                        }
                        else if (string.Equals(UserIntent, "creatingNewGroup"))
                        {
                            await _groupCommandHandler.AddGroup(Group);
                        }

                        // The edited group and the intent are handed back so the previous page can
                        // tell whether to update or add an entry.
                        if (ShouldNavigateAfterSave)
                        {
                            var navigationParameters = new NavigationParameters
                            {
                                { "groupEditedParameter", Group },
                                { "userIntent", UserIntent }
                            };
                            await Services.Utilities.TestableGoBackAsyncWithParams(
                                NavigationService,
                                navigationParameters, useModalNavigation: false);
                        }
                    }
                    catch (Exception)
                    {
                        await _controllerUtilities.AlertUserToCheckNetworkWhenNoControllersAreFound();
                    }
                }
                else
                {
                    string msg = string.Format(AppResources.SAVE_GROUP_ERROR_TEXT, Group.Name);
                    await _pageDialogService.DisplayAlertAsync(
                        AppStrings.SAVE_GROUP_ERROR_TITLE,
                        msg, AppStrings.OK_BUTTON_TEXT);
                }
            }
            catch (Exception ex)
            {
                Services.Utilities.PublishExceptionToAnalytics(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// All code for the visibility/enablity of controls on the page
        /// </summary>
        /// <returns>true when ready to save</returns>
        public bool CanSaveGroup()
        {
            if (IsGroupInTheme ? CanSaveGroupInTheme() : CanSaveStandAloneGroup())
            {
                // if the user intends to save the group,
                // group name CANNOT be invalid regardless of which page was navigated from
                return GroupNameIsValid(Group?.Name);
            }
            
            string errorMessage = IsColorGroup
                    ? AppStrings.SAVE_COLOR_GROUP_ERROR_MESSAGE
                    : AppStrings.SAVE_MONOCHROME_GROUP_ERROR_MESSAGE;

            DisplayPageDialogGroupErrorAlert(errorMessage);

            return false;
        }
        /// <summary>
        /// A name compared case-insensitively equal to the original counts as unchanged and skips
        /// the controller query; for example renaming "Kitchen" to "KITCHEN" is accepted without a
        /// lookup.
        /// </summary>
        internal async Task<bool> IsGroupNameUnique()
        {
            bool groupNameIsUnique;

            if (!IsEditMode)
            {
                // newly created group, check against all groups
                groupNameIsUnique = !(await DoesGroupNameExistOnControllers());
            }
            else
            {
                // editing existing group
                if (string.Equals(OriginalGroup.Name, Group.Name, StringComparison.OrdinalIgnoreCase))
                    // hasn't changed its name, is valid
                {
                    groupNameIsUnique = true;
                }
                else
                {
                    groupNameIsUnique = !(await DoesGroupNameExistOnControllers());
                }
            }

            return groupNameIsUnique;
        }


        /// <summary>
        /// Compares case-insensitively against every group session data returns. In edit mode it is
        /// reached only when the name changed, so the group's own entry does not block it.
        /// </summary>
        internal async Task<bool> DoesGroupNameExistOnControllers()
        {
            return (await _sessionData.GetGroupsForUseInAppAsync())
                .Any(g => string.Equals(g.Name, Group.Name, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// Returns the unedited OriginalGroup rather than the working copy, so edits made on this
        /// page are not handed back.
        /// </summary>
        private void CancelNewGroup()
        {
            var navigationParameters = new NavigationParameters
                {
                    { "groupEditedParameter", OriginalGroup },
                    { "userIntent", UserIntent }
                };
            Services.Utilities.TestableGoBackAsyncWithParams(
                NavigationService,
                navigationParameters, useModalNavigation: false);
        }

        /// <summary>
        /// Any property change on the working group, not only color, re-raises both color-derived
        /// properties.
        /// </summary>
        void Group_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("GroupUsesColorWheelColor");
            RaisePropertyChanged("ColorFrameColor");
        }

        /// <summary>
        /// Validation alerts are raised inside CanSaveGroup, so a failed check just ends here.
        /// </summary>
        private void SaveGroup()
        {
            if (CanSaveGroup())
            {
                OnSaveGroup();
            }
        }

        /// <summary>
        /// Coming back from either color page leaves the flags from the earlier setup untouched.
        /// The theme page names are compared case-sensitively, unlike the color page names.
        /// </summary>
        private void UpdateFlagsAndPlaceholderFrom(INavigationParameters navParams)
        {
            string navigatedFromPage = (string)navParams["navigatedFromPage"];
            if (!string.Equals("SelectColorPage", navigatedFromPage, StringComparison.OrdinalIgnoreCase)
                && !string.Equals("NewSelectColorPage", navigatedFromPage, StringComparison.OrdinalIgnoreCase))
            {
                if (string.Equals(navigatedFromPage, "ThemeDetailsPage") || string.Equals(navigatedFromPage, "NewThemeDetailsPage"))
                {
                    DeleteButtonIsVisible = false;
                    IsGroupInTheme = true;
                    GroupNamePlaceholderText = AppResources.GroupDetailsPage_GroupNamePlaceholder_Text;
                    
                    // An unnamed theme group is given the placeholder text as its name so the name
                    // check has something to accept.
                    if (UserIntent == "selectingColorForUnnamedGroupInTheme")
                    {
                        Group.Name = AppResources.GroupDetailsPage_GroupNamePlaceholder_Text;
                    }
                }
                else
                {
                    IsGroupInTheme = false;
                    GroupNamePlaceholderText = AppStrings.STAND_ALONE_GROUP_PLACEHOLDER_TEXT;
                }
            }
        }

        /// <summary>
        /// Setting IsEditMode false also hides the delete button through its setter.
        /// </summary>
        private void SetupPageForCreatingANewGroup()
        {
            Title = "New Group";
            Group = new VeldafenGroup();
            Group.ColorId = "0";

            IsEditMode = false;
        }

        /// <summary>
        /// True when this instance already holds a group, as when the page is navigated back to
        /// after an earlier setup.
        /// </summary>
        private bool PagesGroupAlreadyExists()
        {
            return Group != null;
        }

        private static bool ColorExistsIn(INavigationParameters navParams)
        {
            return navParams.ContainsKey("selectedVeldafenColor");
        }

        /// <summary>
        /// A color key whose value is null is treated as clearing the color.
        /// </summary>
        private async Task SetupPagesGroupWithColor(INavigationParameters navParams)
        {
            VeldafenColor veldafenColor = (VeldafenColor)navParams["selectedVeldafenColor"];
            if (veldafenColor == null)
            {
                SetupGroupWithBlankColor();
            }
            else
            {
                await SetupGroupWithNew(veldafenColor);
            }
        }

        /// <summary>
        /// While editing an existing group the color goes to the controllers at once. On failure
        /// the check-network alert is shown, but the new color stays on the local group.
        /// </summary>
        private async Task SetupGroupWithNew(VeldafenColor veldafenColor)
        {
            Group.GroupColor = veldafenColor;
            Group.ColorId = Group.GroupColor.ColorId;
            try
            {
                if (string.Equals(UserIntent, "editExistingGroup"))
                {
                    // update the controllers immediately
                    await _sessionData.EditGroupOnAllControllers(Group);
                }
            }
            catch (Exception)
            {
                await _controllerUtilities.AlertUserToCheckNetworkWhenNoControllersAreFound();
            }
        }

        private void SetupGroupWithBlankColor()
        {
            Group.GroupColor = null;
            Group.ColorId = "0";
        }

        /// <summary>
        /// Only overwrites when the key is present, so a return navigation without an intent keeps
        /// the earlier one.
        /// </summary>
        private void GetUserIntentFrom(INavigationParameters navParams)
        {
            if (navParams.ContainsKey("userIntent"))
            {
                UserIntent = navParams["userIntent"].ToString();
            }
        }

        /// <summary>
        /// Edits go to a clone so OriginalGroup keeps the old values for name comparison and
        /// cancel. The IsColorGroup setter clears the clone's color when the group is not a color
        /// group.
        /// </summary>
        private void SetupPageToEditExistingGroup(INavigationParameters parameters)
        {
            OriginalGroup = GetGroupFrom(parameters);
            Group = new VeldafenGroup();
            Group = OriginalGroup.CloneFromGroup();

            EditEventArgs = new GroupEditEventArgs { OriginalGroupName = OriginalGroup.Name };

            Title = "Group Details";
            IsEditMode = true;
            IsColorGroup = Group.IsColorGroup;
        }

        /// <summary>
        /// The key is checked first so GetGroupFrom never indexes a missing key; a key present with
        /// a null value still counts as no group.
        /// </summary>
        private static bool GroupExistsAndIsDefinedIn(INavigationParameters navParams)
        {
            if (GroupDoesNotExistIn(navParams))
            {
                return false;
            }
            return GetGroupFrom(navParams) != null;
        }

        private static bool GroupDoesNotExistIn(INavigationParameters navParams)
        {
            return navParams.ContainsKey("group") == false;
        }

        /// <summary>
        /// A value that is not a VeldafenGroup throws InvalidCastException at the cast.
        /// </summary>
        private static VeldafenGroup GetGroupFrom(INavigationParameters parameters)
        {
            return (VeldafenGroup)parameters["group"];
        }
        #endregion


        
        #region -- Support Methods --
        /// <summary>
        /// Any failure while pushing the rename or navigating shows the generic color-selection
        /// error dialog rather than the network alert.
        /// </summary>
        private async void SelectGroupColor()
        {
            // IF editing an existing group AND has renamed it, we MUST update sessiondata before navigating
            //      to the color page; that page queries sessiondata to determine which controllers the group is active in
            try
            {
                if (UserIntendsToEditARenamedGroup())
                {
                    await UpdateGroupWithAnyChanges();
                }
                await Nav2ColorPage();
            }
            catch (Exception)
            {
                await _pageDialogService.DisplayAlertAsync(
                    AppResources.Generic_DialogBox_FatalExceptionTitle,
                    AppResources.GroupDetailsPage_ColorSelectionErrorDialogBox_Text, AppStrings.OK_BUTTON_TEXT);
            }
        }

        /// <summary>
        /// Same flow as SelectGroupColor, but it navigates to NewSelectColorPage.
        /// </summary>
        private async void NewSelectGroupColor()
        {
            // IF editing an existing group AND has renamed it, we MUST update sessiondata before navigating
            //      to the color page; that page queries sessiondata to determine which controllers the group is active in
            try
            {
                if (UserIntendsToEditARenamedGroup())
                {
                    await UpdateGroupWithAnyChanges();
                }
                await NewNav2ColorPage();
            }
            catch (Exception)
            {
                await _pageDialogService.DisplayAlertAsync(
                    AppResources.Generic_DialogBox_FatalExceptionTitle,
                    AppResources.GroupDetailsPage_ColorSelectionErrorDialogBox_Text, AppStrings.OK_BUTTON_TEXT);
            }
        }

        /// <summary>
        /// Unlike the uniqueness check, this comparison is case-sensitive, so "Kitchen" to
        /// "kitchen" counts as a rename here.
        /// </summary>
        private bool UserIntendsToEditARenamedGroup()
        {
            return string.Equals(UserIntent, "editExistingGroup") &&
                   !string.Equals(Group.Name, OriginalGroup.Name);
        }

        /// <summary>
        /// After the push the rename becomes the new baseline. Example: renaming "A" to "B" leaves
        /// OriginalGroup.Name and OriginalGroupName as "B", so a later save edits "B" instead of
        /// renaming "A" again.
        /// </summary>
        private async Task UpdateGroupWithAnyChanges()
        {
            EditEventArgs.EditedGroup = Group;
            await _sessionData.EditOrRenameGroupOnAllControllers(EditEventArgs);
            OriginalGroup = Group.CloneFromGroup();
            EditEventArgs.OriginalGroupName = OriginalGroup.Name;
        }

        /// <summary>
        /// The current color is always sent, and may be null. The group is sent only in edit mode,
        /// and the intent is forwarded so it can come back with the chosen color.
        /// </summary>
        private async Task Nav2ColorPage()
        {
            var navigationParameters = new NavigationParameters
                {
                    { "selectedVeldafenColor", Group.GroupColor }
                };
            if (IsEditMode)
            {
                navigationParameters.Add("group", Group);
            }

            navigationParameters.Add("userIntent", UserIntent);

            await Services.Utilities.TestableNavigateAsyncByString(NavigationService, "SelectColorPage", navigationParameters, useModalNavigation: false);
        }

        /// <summary>
        /// Builds the same parameters as Nav2ColorPage but targets NewSelectColorPage.
        /// </summary>
        private async Task NewNav2ColorPage()
        {
            var navigationParameters = new NavigationParameters
                {
                    { "selectedVeldafenColor", Group.GroupColor }
                };
            if (IsEditMode)
            {
                navigationParameters.Add("group", Group);
            }

            navigationParameters.Add("userIntent", UserIntent);

            await Services.Utilities.TestableNavigateAsyncByString(NavigationService, "NewSelectColorPage", navigationParameters, useModalNavigation: false);
        }

        /// <summary>
        /// Only letters, digits and whitespace pass; "Room 2" is valid and "Room-2" is not. A blank
        /// or null name shows the same invalid-characters message.
        /// </summary>
        private bool GroupNameIsValid(string groupName)
        {
            if (string.IsNullOrWhiteSpace(groupName))
            {
                DisplayPageDialogGroupErrorAlert(AppStrings.GROUP_HAS_INVALID_CHARACTERS_ERROR_MESSAGE);
                return false;
            }

            bool nameIsValid = groupName.All(thisChar => char.IsLetterOrDigit(thisChar) || char.IsWhiteSpace(thisChar));

            if (!nameIsValid)
            {
                DisplayPageDialogGroupErrorAlert(AppStrings.GROUP_HAS_INVALID_CHARACTERS_ERROR_MESSAGE);
            }

            return nameIsValid;
        }

        /// <summary>
        /// The alert is started without awaiting, so the synchronous validators can return their
        /// result at once.
        /// </summary>
        private void DisplayPageDialogGroupErrorAlert(string groupErrorMessage)
        {
            _pageDialogService.DisplayAlertAsync(
                AppStrings.SAVE_GROUP_ERROR_TITLE,
                groupErrorMessage, AppStrings.OK_BUTTON_TEXT);
        }

        /// <summary>
        /// Needs the bound IsGroupNameValid flag and no save in progress. A color group also needs
        /// ColorId other than "0"; for example a color group with ColorId "0" is rejected, while a
        /// monochrome group with "0" passes.
        /// </summary>
        private bool CanSaveStandAloneGroup()
        {
            if (!IsGroupNameValid || IsBusy)
            {
                return false;
            }

            return !IsColorGroup || !string.Equals(Group.ColorId, "0");
        }

        /// <summary>
        /// Unlike the stand-alone check this ignores IsGroupNameValid; the name is still checked by
        /// GroupNameIsValid afterwards.
        /// </summary>
        private bool CanSaveGroupInTheme()
        {
            if (IsBusy)
            {
                return false;
            }

            return !IsColorGroup || !string.Equals(Group.ColorId, "0");
        }

        /// <summary>
        /// Publishes the original, unedited group rather than the working copy, then goes back
        /// without parameters. The page does not wait for the deletion to finish.
        /// </summary>
        private async void DeleteGroup()
        {
            bool didConfirmDelete = await _pageDialogService.DisplayAlertAsync(AppStrings.DELETE_GROUP_CONFIRMATION_TITLE,
                AppStrings.DELETE_GROUP_CONFIRMATION_MESSAGE, AppResources.Generic_DeletePrompt_Text,
                AppResources.Generic_DialogBox_Cancel);

            if (!didConfirmDelete)
                return;

            EventAggregator.GetEvent<DeleteGroupFromAllControllersRequestedEvent>().Publish(OriginalGroup);
            await Services.Utilities.TestableGoBackAsyncWithParams(NavigationService, null, useModalNavigation: false);
        }

        /// <summary>
        /// Groups are matched by number string here but by numeric number in UpdateGroupsInTheme.
        /// The last remaining group cannot be removed. Once removal is confirmed, the page goes
        /// back with the theme whether or not the cache write succeeded.
        /// </summary>
        private async void RemoveGroupFromTheme()
        {
            if (Group == null)
            {
                return;
            }

            VeldafenGroup groupInTheme = Theme.GroupsInTheme.FirstOrDefault(g => g.GroupNumber == Group.GroupNumber);
            if (groupInTheme == null)
            {
                return;
            }

            if (Theme.GroupsInTheme.Count == 1)
            {
                await _pageDialogService.DisplayAlertAsync(
                    AppResources.GroupDetailsPage_AlertForRemovingLastGroup,
                    AppResources.GroupDetailsPage_MessageForLastGroupAlert_Text,
                    AppResources.Generic_DialogBox_Cancel);

                return;
            }

            bool shouldRemove = await _pageDialogService.DisplayAlertAsync(AppResources.AppStrings_REMOVE_GROUP,
                AppResources.AppString_Remove_Group_Confirm_Test, AppResources.AppStrings_REMOVE,
                AppResources.Generic_DialogBox_Cancel);

            if (shouldRemove)
            {
                IsBusy = true;
                ModalBusyText = string.Format(AppResources.GroupDetailsPage_RemovingGroup_Text, Group.Name);

                try
                {
                    // on theme page, the groups in the collectioview are bound to Theme.GroupsInTheme
                    //      but a new collectionview is bound to Theme.GroupsInTheme when navigating to the 
                    //      themedetails page, so we must let the themelist page know that the edit theme list
                    //      has changed

                    // update the items collection, removing the group
                    UpdateGroupsInTheme(null, groupInTheme);

                    // trigger the subscribed event
                    EventAggregator.GetEvent<GroupRemovedFromThemeUiEvent>().Publish(Group);

                    // save to cache
                    await _sessionData.SetGroupsInTheme(Theme);
                }
                catch (Exception)
                {
                }
                finally
                {
                    IsBusy = false;

                    var navigationParameters = new NavigationParameters { { "theme", Theme } };
                    await Services.Utilities.TestableGoBackAsyncWithParams(NavigationService, navigationParameters, useModalNavigation: false);
                }
            }
        }

        /// <summary>
        /// Adds skip numbers already present and a remove takes out the first match, both by
        /// numeric group number. The result is rebuilt sorted as a new collection instance.
        /// Example: [5,2] plus [2,7] gives [5,2,7], stored as [2,5,7].
        /// </summary>
        internal void UpdateGroupsInTheme(ObservableCollection<VeldafenGroup> groupsToAdd, VeldafenGroup groupToRemove)
        {
            // if adding a new group to the theme
            if (groupsToAdd != null)
            {
                // then updating the groups in the theme
                foreach (VeldafenGroup g in groupsToAdd)
                {
                    // skip groups that are already in the theme
                    VeldafenGroup groupExists =
                        Theme.GroupsInTheme.FirstOrDefault(thisGroup => thisGroup.GroupNumberInt == g.GroupNumberInt);

                    if (groupExists == null)
                    {
                        Theme.GroupsInTheme.Add(g);
                    }
                }
            }

            // if removing one of the groups from the theme
            if (groupToRemove != null)
            {
                VeldafenGroup groupToRemoveFromTheme =
                    Theme.GroupsInTheme.FirstOrDefault(group => group.GroupNumberInt == groupToRemove.GroupNumberInt);
                if (groupToRemoveFromTheme != null)
                {
                    Theme.GroupsInTheme.Remove(groupToRemoveFromTheme);
                }
            }

            // Assigning a new instance means anyone holding the previous collection keeps the
            // unsorted one.
            Theme.GroupsInTheme = new ObservableCollection<VeldafenGroup>(Theme.GroupsInTheme.OrderBy(group => group.GroupNumberInt));
        }
        #endregion
    }


    /// <summary>
    /// An empty ListView subclass that adds nothing to its base class.
    /// </summary>
    public class GroupsListViewViewModel : ListView
    {
        public GroupsListViewViewModel()
        {
        }
    }
    #endregion
}
