/*
 * Backs the page for picking a color for a lighting group, reached either from group editing or
 * from schedule event editing. On navigation it loads colors from all controllers, then reads the
 * incoming parameters (intent, preselected color, group, schedule, event) and marks the matching
 * list entry as selected. A tap first rejects a null group and warns once about the color wheel.
 * It then writes the color onto the group; for existing groups it also pushes the edit to the
 * controllers, and then it returns or moves on to the schedule event page. The "New" tap path only
 * writes the color onto the group. The back button restores the original color and returns with
 * the original values. Intent strings and parameter keys must match what the neighbouring pages
 * send and expect.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Settings.Abstractions;
using static Veldafen.Services.Utilities;
using Veldafen.Views.Resources.Languages;
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.Data;
using Veldafen.Services.Constants;
using Xamarin.Essentials.Interfaces;

namespace Veldafen.ViewModels
{
    public class SelectColorPageViewModel : PageViewModelBase
    {
        #region class fields

        private readonly ISessionData _sessionData;
        private readonly IPageDialogService _pageDialogService;
        private readonly IDeviceService _deviceService;
        private readonly ISettings _settingsService;
        private readonly IBrowser _browser;
        private bool _isBusy = false;

        private ObservableCollection<VeldafenColor> _colorList = new ObservableCollection<VeldafenColor>();
        private VeldafenSchedule _schedule;
        private VeldafenColor _initialColor;
        private VeldafenGroup _initialGroup;
        /// <summary>
        /// Starts as an empty group, so the null check in CrashAppWhenGroupIsInvalid only fails if
        /// a null is assigned later, for example from a "group" parameter.
        /// </summary>
        private VeldafenGroup _groupToPickColorFor = new VeldafenGroup();
        private VeldafenColor _selectedColor;
        private VeldafenScheduleEvent _scheduleEvent;
        private bool _isRefreshActive = false;

        /// <summary>
        /// Set to true only when the "NavigatingFromScheduleEvent" key is present; nothing here
        /// resets it. It decides whether a selection goes back or on to the schedule event page.
        /// </summary>
        public bool navigatedFromScheduleEvent = false;

        internal string PageNavigatedFrom = string.Empty;
        /// <summary>
        /// Compared against fixed strings such as "selectColorForAllLightsEvents" and the two
        /// existing-group intents; an empty value matches none of them.
        /// </summary>
        internal string UserIntent = string.Empty;

        #endregion

        #region constructor / destructor

        public SelectColorPageViewModel(ISessionData sessionData,
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IDeviceService deviceService,
            ISettings settingsService,
            IBrowser browser)
            : base(eventAggregator, navigationService)
        {
            _sessionData = sessionData;
            _pageDialogService = pageDialogService;
            _deviceService = deviceService;
            _settingsService = settingsService;
            _browser = browser;
            ColorTappedCommand = new DelegateCommand<VeldafenColor>(ColorTapped);
            NewColorTappedCommand = new DelegateCommand<VeldafenColor>(NewColorTapped);
            NavToColorDetailsCommand = new DelegateCommand<VeldafenColor>(NavToColorDetails);
            NewNavToNewColorDetailsCommand = new DelegateCommand<VeldafenColor>(NewNavToNewColorDetails);
            PullToRefreshCommand = new DelegateCommand(PullToRefresh);
            SaveCommand = new DelegateCommand(SaveSelection);
            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);
            OnBackButtonTappedCommand = new DelegateCommand(OnBackButtonTapped);
        }

        #endregion

        #region Prism events

        public override async void OnNavigatingTo(INavigationParameters parameters)
        {
            IsBusy = true;
            base.OnNavigatingTo(parameters);
            // Colors are loaded before parameters are parsed, so the ColorIdInt lookups in
            // ParseNavigationParameters search the fresh controller list. IsBusy stays true across
            // both steps.
            await RefreshColorListFromControllers();
            ParseNavigationParameters(parameters);
            IsBusy = false;
        }

        #endregion

        #region public properties

        public Veldafen.Models.VeldafenSchedule Schedule
        {
            get { return _schedule; }
            set { SetProperty(ref _schedule, value); }
        }

        /// <summary>
        /// Keeps track of the colors on the current controller.  Colors are updated when refreshed.
        /// </summary>
        public ObservableCollection<VeldafenColor> ColorList
        {
            get { return _colorList; }
            set { SetProperty(ref _colorList, value); }
        }

        public VeldafenColor InitialColor
        {
            get { return _initialColor; }
            set { SetProperty(ref _initialColor, value); }
        }

        public VeldafenGroup InitialGroup
        {
            get { return _initialGroup; }
            set { SetProperty(ref _initialGroup, value); }
        }

        /// <summary>
        /// Gets and sets the selected color selection.
        /// </summary>
        public VeldafenColor SelectedColor
        {
            get { return _selectedColor; }
            // Clears the flag on the old color before storing the new one and sets it on the new
            // one. For example, selecting A and then B leaves A unflagged and B flagged; assigning
            // null just clears the previous color.
            set
            {
                if (_selectedColor != null)
                {
                    _selectedColor.IsSelected = false;
                }
                SetProperty(ref _selectedColor, value);
                if (_selectedColor != null)
                {
                    _selectedColor.IsSelected = true;
                }
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            private set => SetProperty(ref _isBusy, value);
        }

        public bool IsRefreshActive
        {
            get { return _isRefreshActive; }
            set { SetProperty(ref _isRefreshActive, value); }
        }

        public VeldafenGroup GroupToPickColorFor
        {
            get { return _groupToPickColorFor; }
            set { SetProperty(ref _groupToPickColorFor, value); }
        }

        public VeldafenScheduleEvent ScheduleEvent
        {
            get { return _scheduleEvent; }
            set { SetProperty(ref _scheduleEvent, value); }
        }

        public DelegateCommand<VeldafenColor> ColorTappedCommand { get; }
        public DelegateCommand<VeldafenColor> NewColorTappedCommand { get; }
        public DelegateCommand<VeldafenColor> NavToColorDetailsCommand { get; }
        public DelegateCommand<VeldafenColor> NewNavToNewColorDetailsCommand { get; }
        public DelegateCommand PullToRefreshCommand { get; }
        public DelegateCommand SaveCommand { get; }
        public DelegateCommand OnPageAppearingCommand { get; }
        public DelegateCommand OnPageDisappearingCommand { get; }
        public DelegateCommand OnBackButtonTappedCommand { get; }
        public bool SaveButtonVisible => true;
        public bool SelectEllipseVisible => true;

        #endregion

        #region public methods

        /// <summary>
        /// Navigates to <see cref="ColorDetailsPage"/> if selected color is not a Color Wheel.
        /// </summary>
        /// <param name="colorToEdit"></param>
        internal async void NavToColorDetails(VeldafenColor colorToEdit)
        {
            // A color wheel cannot be edited: the user sees an alert and the selection is left
            // unchanged.
            if (colorToEdit.IsColorWheel) // Cannot edit Color Wheel
            {
                await _pageDialogService.DisplayAlertAsync(AppStrings.COLOR_WHEEL_EDIT_DIALOG_TITLE, AppStrings.COLOR_WHEEL_EDIT_DIALOG_MESSAGE, AppStrings.OK_BUTTON_TEXT);
                return;
            }

            // Stored so that GenerateNavigationParameters sends this color as
            // "selectedVeldafenColor".
            SelectedColor = colorToEdit; // Pass the selected color

            var navigationParams = GenerateNavigationParameters();
            await TestableNavigateAsyncByString.Invoke(NavigationService, "ColorDetailsPage", navigationParams, animated: false);
        }

        private async void NewNavToNewColorDetails(VeldafenColor selectedVeldafenColor)
        {
            if (selectedVeldafenColor == null)
            {
                return;
            }

            if (selectedVeldafenColor.IsColorWheel) // Cannot edit Color Wheel
            {
                await _pageDialogService.DisplayAlertAsync(AppStrings.COLOR_WHEEL_EDIT_DIALOG_TITLE, AppStrings.COLOR_WHEEL_EDIT_DIALOG_MESSAGE, AppStrings.OK_BUTTON_TEXT);
                return;
            }

            // Only the color and intent are passed here; the group and source page are not.
            var navigationParams = new NavigationParameters
            {
                {"selectedVeldafenColor", selectedVeldafenColor},
                {"userIntent", UserIntent}
            };

            await TestableNavigateAsyncByString.Invoke(NavigationService, "NewColorDetailsPage", navigationParams, animated: false);
        }

        internal NavigationParameters GenerateNavigationParameters()
        {
            // Marks this page as "SelectColorPage" so the receiving page can tell where it came
            // from.
            var parametersToPassToNextPage = new NavigationParameters
            {
                {"groupEditedParameter", GroupToPickColorFor},
                {"navigatedFromPage", "SelectColorPage"},
                {"selectedVeldafenColor", SelectedColor},
                {"userIntent", UserIntent}
            };

            return parametersToPassToNextPage;
        }

        internal NavigationParameters GenerateNewNavigationParameters()
        {
            // Schedule must be set, from the "schedule" parameter, before this runs. The outgoing
            // intent depends on whether any event is selected: one selected event gives
            // "editExistingScheduleEvent", none gives "creatingNewScheduleEvent".
            var eventSelected = Schedule.ScheduleEvents.Any(x => x.IsSelected == true);
            string userIntentToSend = "";
            if (eventSelected)
            {
                userIntentToSend = "editExistingScheduleEvent";
            }
            else
            {
                userIntentToSend = "creatingNewScheduleEvent";
            }

            if (UserIntent == "selectColorForAllLightsEvents")
            {
                // Rewrites the shared group object itself, not a copy, so the group number "255"
                // and the all-lights name stay on it after this call.
                GroupToPickColorFor.GroupNumber = "255";
                GroupToPickColorFor.Name = AppResources.AppStrings_ALL_LIGHTS;
            };

            var parametersToPassToAddEditScheduleEventsPage = new NavigationParameters
            {
                {"groupEditedParameter", GroupToPickColorFor},
                {"navigatedFromPage", "NewSelectColorPage"},
                {"selectedVeldafenColor", SelectedColor},
                {"userIntent", userIntentToSend},
                { "schedule" ,Schedule}
            };

            // The event key is added only when an event was passed in, so the receiving page must
            // handle its absence.
            if (ScheduleEvent != null)
            {
                parametersToPassToAddEditScheduleEventsPage.Add("scheduleEvent", ScheduleEvent);
            }

            return parametersToPassToAddEditScheduleEventsPage;
        }

        internal NavigationParameters GenerateNewBackButtonNavigationParameters()
        {
            // Sends the values captured on arrival, not the current selection, so backing out
            // reports the original color.
            var parametersToPassToAddEditScheduleEventsPage = new NavigationParameters
            {
                {"navigatedFromPage", "NewSelectColorPage"},
                {"selectedVeldafenColor", InitialColor},
                {"userIntent", UserIntent },
                {"schedule" ,Schedule }
            };

            if (InitialGroup != null)
            {
                // A number that does not parse leaves groupNumberAsInt at 0, so "3" sends 3 and ""
                // sends 0.
                int.TryParse(InitialGroup.GroupNumber, out int groupNumberAsInt);
                parametersToPassToAddEditScheduleEventsPage.Add("groupIndex", groupNumberAsInt);
                parametersToPassToAddEditScheduleEventsPage.Add("groupEditedParameter", InitialGroup);
            }

            return parametersToPassToAddEditScheduleEventsPage;
        }

        internal async Task SetSelectedColorAndNavigateBack(VeldafenColor selectedColor)
        {
            // Runs first, so a null group throws before any navigation or save.
            await CrashAppWhenGroupIsInvalid();

            // The user neglected to select a color, so navigate back to the page
            if(selectedColor == null && !navigatedFromScheduleEvent)
            {
                var navParams = GenerateNavigationParameters();
                await TestableGoBackAsyncWithParams.Invoke(NavigationService, navParams, animated: false);
                return;
            }

            if(selectedColor == null && navigatedFromScheduleEvent)
            {
                var navParams = GenerateNewNavigationParameters();
                await TestableNavigateAsyncByString.Invoke(NavigationService, "NewAddEditScheduleEventPage", navParams, animated: false);
                return;
            }

            await WarnUserWhenColorWheelSelected(selectedColor);
            // Writes the color onto the group, then saves to the controllers when needed and
            // navigates.
            await SetGroupColorTo(selectedColor);
        }

        internal async Task NewSetSelectedColorAndNavigateBack(VeldafenColor selectedColor)
        {
            await CrashAppWhenGroupIsInvalid();

            // The user neglected to select a color, so navigate back to the page
            if (selectedColor == null)
            {
                var navParams = GenerateNavigationParameters();
                await TestableGoBackAsyncWithParams.Invoke(NavigationService, navParams, animated: false);
                return;
            }

            await WarnUserWhenColorWheelSelected(selectedColor);
            // Unlike SetSelectedColorAndNavigateBack, this only updates the group and selection;
            // it neither saves nor navigates.
            await NewSetGroupColorTo(selectedColor);
        }

        internal void ParseNavigationParameters(INavigationParameters parameters)
        {
            if (parameters == null)
            {
                return;
            }

            if (parameters.ContainsKey("userIntent"))
            {
                // Each key is optional and is applied in order, so later keys can override the
                // selection set by earlier ones.
                UserIntent = GetValueFromDictionary(parameters, "userIntent");
            }

            if (parameters.ContainsKey("selectedVeldafenColor"))
            {
                SelectedColor = (VeldafenColor)parameters["selectedVeldafenColor"];
                if (SelectedColor != null)
                {
                    // The clone is taken before the selection switches to the matching list
                    // instance, so InitialColor keeps the values that arrived and the back button
                    // can restore them.
                    InitialColor = SelectedColor.CloneFromColor();
                    SetSelectedColorWithIndicator(SelectedColor);
                }
            }

            if (parameters.ContainsKey("group"))
            {
                GroupToPickColorFor = (VeldafenGroup)parameters["group"];
                InitialGroup = GroupToPickColorFor.CloneFromGroup();
                // Comes after the "selectedVeldafenColor" step, so when both keys are present the
                // group's own color ends up selected.
                SetSelectedColorWithIndicator(GroupToPickColorFor.GroupColor);
            }

            if (parameters.ContainsKey("colorEditedKey"))
            {
                var colorEdited = (VeldafenColor)parameters["colorEditedKey"];
                // Applied last among the color keys, so a color coming back from the details page
                // wins over both earlier ones.
                SetSelectedColorWithIndicator(colorEdited);
            }

            if (parameters.ContainsKey("navigatedFromPage"))
            {
                PageNavigatedFrom = GetValueFromDictionary(parameters, "navigatedFromPage");
            }

            if (parameters.ContainsKey("NavigatingFromScheduleEvent"))
            {
                navigatedFromScheduleEvent = true;
            }

            if (parameters.ContainsKey("schedule"))
            {
                // The as cast yields null for a value of another type instead of throwing.
                Schedule = parameters["schedule"] as Veldafen.Models.VeldafenSchedule;
            }

            if (parameters.ContainsKey("scheduleEvent"))
            {
                ScheduleEvent = parameters["scheduleEvent"] as Veldafen.Models.VeldafenScheduleEvent;
            }
        }

        internal void SetSelectedColorWithIndicator(VeldafenColor selectedColor)
        {
            if (ColorList == null || selectedColor == null)
            {
                return;
            }

            // Matches by ColorIdInt rather than by reference, because incoming colors are
            // different instances from those in the loaded list. If nothing matches, the current
            // selection is left unchanged.
            var matchingColor = ColorList.FirstOrDefault(c => c.ColorIdInt == selectedColor.ColorIdInt);
            if (matchingColor != null)
            {
                SelectedColor = matchingColor;
            }
        }

        internal async Task RefreshColorListFromControllers()
        {
            IsRefreshActive = true;
            try
            {
                // Replaces the list outright; the current selection is then matched again so the
                // selected flag moves to the new list's instance.
                ColorList = await _sessionData.GetColorsFromAllControllersAsync();
                if (SelectedColor != null)
                    SetSelectedColorWithIndicator(SelectedColor);
            }
            catch (Exception)
            {
                // Any failure while loading colors shows the no-controller alert and navigation
                // instead of leaving the page half-filled.
                await AlertUserToNoControllerSituationAndNavigateToControllersAsync(_deviceService, _pageDialogService, NavigationService, _browser);
            }
            IsRefreshActive = false;
        }

        static string GetValueFromDictionary(INavigationParameters navigationParameters, string key)
        {
            // Callers check ContainsKey first; a key holding null gives an empty string.
            return navigationParameters[key] != null ? navigationParameters[key].ToString() : string.Empty;
        }

        #endregion

        #region private methods

        void OnPageAppearing()
        {
            SubscribeToEvents();
        }

        void OnPageDisappearing()
        {
            UnsubscribeFromEvents();
        }

        async void PullToRefresh()
        {
            await RefreshColorListFromControllers();
        }

        async void ColorTapped(VeldafenColor color)
        {
            await SetSelectedColorAndNavigateBack(color);
        }

        async void NewColorTapped(VeldafenColor color)
        {
            await NewSetSelectedColorAndNavigateBack(color);
        }

        /// <summary>
        /// Halt the app from proceeding if group is null.
        /// </summary>
        async Task CrashAppWhenGroupIsInvalid()
        {
            if (GroupToPickColorFor == null) // Something went very wrong
            {
                // The alert is shown before the exception, so the user sees why the flow stops;
                // the throw then stops the rest of the tap handler.
                await _pageDialogService.DisplayAlertAsync(AppResources.Generic_DialogBox_FatalExceptionTitle,
                    AppStrings.SELECTED_GROUP_NULL_DIALOG_MESSAGE, AppStrings.OK_BUTTON_TEXT);
                throw new ArgumentNullException($"{nameof(GroupToPickColorFor)}");
            }
        }

        /// <summary>
        /// Checks if selected color is a <see cref="VeldafenColor"/> color wheel.  Shows a one-time only alert message to
        /// the user that the color wheel will darken the lights.
        /// </summary>
        async Task WarnUserWhenColorWheelSelected(VeldafenColor selectedColor)
        {
            if (selectedColor.IsColorWheel)
            {
                // The warning shows when the setting is missing, as on first run, or still true.
                if (!_settingsService.Contains("ShouldShowColorWheelWarning") // First run is true by default
                    || _settingsService.GetValueOrDefault("ShouldShowColorWheelWarning", true))
                {
                    // The dialog returns false when the second button ("don't show again") is
                    // chosen, and that stores false. For example, on first run with the key absent
                    // the warning appears; after choosing that button, later color wheel picks
                    // skip it.
                    if (!await _pageDialogService.DisplayAlertAsync(
                        AppStrings.COLOR_WHEEL_WARNING_DIALOG_TITLE,
                        AppStrings.COLOR_WHEEL_WARNING_DIALOG_MESSAGE,
                        AppStrings.OK_BUTTON_TEXT,
                        AppStrings.DONT_SHOW_AGAIN_BUTTON_TEXT))
                    {
                        _settingsService.AddOrUpdateValue("ShouldShowColorWheelWarning", false);
                    }
                }
            }
        }

        async Task SetGroupColorTo(VeldafenColor selectedColor)
        {
            SelectedColor = selectedColor;
            // Sets both GroupColor and ColorId so the group object and its id stay consistent
            // before saving.
            GroupToPickColorFor.GroupColor = SelectedColor;
            GroupToPickColorFor.ColorId = SelectedColor.ColorId;
            await EditControllerExistingGroupAndNavigateBack();
        }

        async Task NewSetGroupColorTo(VeldafenColor selectedColor)
        {
            // In the all-lights schedule event flow, tapping the color that is already selected
            // acts as a toggle: it clears the selection and the group's color instead of setting
            // them again.
            if (UserIntent == "selectColorForAllLightsEvents" && selectedColor == SelectedColor && navigatedFromScheduleEvent)
            {
                SelectedColor = null;
                GroupToPickColorFor.GroupColor = null;
                GroupToPickColorFor.ColorId = null;

                return;
            }

            SelectedColor = selectedColor;
            GroupToPickColorFor.GroupColor = SelectedColor;
            GroupToPickColorFor.ColorId = SelectedColor.ColorId;
        }

        async Task EditControllerExistingGroupAndNavigateBack()
        {
            IsBusy = true;
            try
            {
                // Only existing-group intents are sent to the controllers; other intents just hand
                // the group back through navigation.
                if (UserIsEditingAnExistingGroup())
                {
                    await _sessionData.EditGroupOnAllControllers(GroupToPickColorFor);
                }

                var navParams = GenerateNavigationParameters();

                // In the schedule event flow, the plain parameters are replaced and the page moves
                // forward to the event page instead of going back.
                if (navigatedFromScheduleEvent)
                {
                    navParams = GenerateNewNavigationParameters();
                    await TestableNavigateAsyncByString.Invoke(NavigationService, "NewAddEditScheduleEventPage", navParams, animated: false);
                }
                else
                {
                    await TestableGoBackAsyncWithParams.Invoke(NavigationService, navParams, animated: false);
                }
            }
            catch (Exception)
            {
                // Covers both the controller edit and the navigation, so a failure in either shows
                // the no-controller alert. IsBusy is cleared in finally on every path.
                await AlertUserToNoControllerSituationAndNavigateToControllersAsync(_deviceService, _pageDialogService, NavigationService, _browser);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async void OnBackButtonTapped()
        {
            if (InitialColor != null)
            {
                // Restores GroupColor, ColorId and Color from the snapshot so that changes made on
                // this page are undone; with no snapshot, the group is left as it is.
                GroupToPickColorFor.GroupColor = InitialColor;
                GroupToPickColorFor.ColorId = InitialColor.ColorId;
                GroupToPickColorFor.Color = InitialColor.ColorId;
            }

            var navParams = GenerateNewBackButtonNavigationParameters();
            await TestableGoBackAsyncWithParams.Invoke(NavigationService, navParams, animated: false);
        }

        private bool UserIsEditingAnExistingGroup()
        {
            // Exactly these two intent strings count as editing an existing group; any other value
            // skips the controller update.
            return string.Equals(UserIntent, "selectingColorForExistingGroup") ||
                   string.Equals(UserIntent, "editExistingGroup");
        }

        async void SaveSelection()
        {
            // Uses the older tap path with the current selection, so with nothing selected the
            // page just navigates without changing the group.
            await SetSelectedColorAndNavigateBack(SelectedColor);
        }

        #endregion
    }
}
