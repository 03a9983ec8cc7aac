/*
 * Backs a page that shows and edits one schedule: which of the seven weekdays it runs on, and its
 * list of events. On navigation the schedule arrives as a parameter. It is either used as passed
 * or fetched again from ISessionData by its index. The view model then derives the per-day
 * background and text colours and the three-letter day labels the view binds to. Day buttons flip
 * entries of Schedule.DaysOnOrOff, a list of 0 and 1 with slot 0 for Sunday through slot 6 for
 * Saturday, and recompute the matching colours. Save and clear commands write through ISessionData
 * before navigating away, while cancel resets the schedule object and navigates away. Most
 * commands come in a plain and a New form; the New ones target New-prefixed pages or return to the
 * navigation root.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using Veldafen.Services.Errors;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Veldafen.ViewModels
{
    /// <summary>
    /// Implements ICanBeBusyWithText through the IsBusy and IsBusyText pair, which drives a loading
    /// overlay around loading, saving and clearing.
    /// </summary>
    public class ScheduleDetailsPageViewModel : PageViewModelBase, ICanBeBusyWithText
    {
        /// <summary>
        /// Every read and write of schedules, groups and themes in this class goes through this
        /// service.
        /// </summary>
        private readonly ISessionData _sessionData;
        private readonly IPageDialogService _pageDialogService;
        private readonly IErrorHandler _errorHandler;

        // PUBLIC READ/WRITE PROPERTIES
        // ----------------------------
        private VeldafenSchedule _schedule;

        /// <summary>
        /// True when the loaded schedule had no events and was seeded by InitializeNewSchedule; set
        /// to false when a schedule with events is loaded.
        /// </summary>
        private bool _isNewSchedule;

        /// <summary>
        /// Three-letter labels, one per day in Sunday-to-Saturday order, built from the localized
        /// full day names when a schedule loads.
        /// </summary>
        private List<string> _abbreviatedDays;

        /// <summary>
        /// Parallel to AbbreviatedDays: index i holds black when day i is on and gray when it is
        /// off. Entries are replaced in place, so changes are announced with explicit
        /// RaisePropertyChanged calls.
        /// </summary>
        private List<Color> _abbreviatedDaysTextColor;

        private List<String> _daysOfTheWeek;

        /// <summary>
        /// Each day has a background and a text colour. Both are set first by
        /// InitializeDaysOfWeekBackgroundColors and later by the day button handlers, which change
        /// only the tapped day.
        /// </summary>
        private Color _sundayBackgroundColor;
        private Color _sundayTextColor;

        private Color _mondayTextColor;

        private Color _tuesdayTextColor;

        private Color _wednesdayTextColor;

        private Color _thursdayTextColor;

        private Color _fridayTextColor;

        private Color _saturdayTextColor;

        private Color _mondayBackgroundColor;

        private Color _tuesdayBackgroundColor;

        private Color _wednesdayBackgroundColor;

        private Color _thursdayBackgroundColor;

        private Color _fridayBackgroundColor;

        private Color _saturdayBackgroundColor;

        // LOADING LOGIC PROPERTIES
        private bool _isBusy;
        /// <summary>
        /// Message shown with the busy overlay; every call that hides the overlay also resets it to
        /// an empty string.
        /// </summary>
        private string _isBusyText;

        /// <summary>
        /// Value of a DaysOnOrOff slot when that day is active. ToggleDayOfTheWeekOnOrOff writes 0
        /// for off and treats any non-zero value as on, while the colour helpers compare against
        /// this constant exactly.
        /// </summary>
        const int DAY_IS_TOGGLED_ON = 1;

        /// <summary>
        /// Each command has a plain and a New variant. The New ones reach the New-prefixed pages,
        /// or go back to the root instead of one page back.
        /// </summary>
        public DelegateCommand SaveCommand { get; }
        public DelegateCommand NewSaveCommand { get; }

        /// <summary>
        /// The New day commands also recompute the tapped day's text colour; the plain ones change
        /// only its background and label colour.
        /// </summary>
        public DelegateCommand NewSundayButtonTappedCommand { get; }
        public DelegateCommand NewMondayButtonTappedCommand { get; }
        public DelegateCommand NewTuesdayButtonTappedCommand { get; }
        public DelegateCommand NewWednesdayButtonTappedCommand { get; }
        public DelegateCommand NewThursdayButtonTappedCommand { get; }
        public DelegateCommand NewFridayButtonTappedCommand { get; }
        public DelegateCommand NewSaturdayButtonTappedCommand { get; }
        public DelegateCommand SundayButtonTappedCommand { get; }
        public DelegateCommand MondayButtonTappedCommand { get; }
        public DelegateCommand TuesdayButtonTappedCommand { get; }
        public DelegateCommand WednesdayButtonTappedCommand { get; }
        public DelegateCommand ThursdayButtonTappedCommand { get; }
        public DelegateCommand FridayButtonTappedCommand { get; }
        public DelegateCommand SaturdayButtonTappedCommand { get; }

        /// <summary>
        /// The handler dereferences the parameter at once, so this command must be executed with a
        /// non-null event.
        /// </summary>
        public DelegateCommand<VeldafenScheduleEvent> EditScheduleEventCommand { get; }
        public DelegateCommand<VeldafenScheduleEvent> NewEditScheduleEventCommand { get; }
        public DelegateCommand AddNewScheduleEventCommand { get; }
        public DelegateCommand NewAddNewScheduleEventCommand { get; }
        public DelegateCommand CancelScheduleEventCommand { get; }
        public DelegateCommand NewCancelScheduleEventCommand { get; }
        public DelegateCommand ClearScheduleCommand { get; }
        public DelegateCommand NewClearScheduleCommand { get; }
        public DelegateCommand CalendarButtonTappedCommand { get; }
        public DelegateCommand NewCalendarButtonTappedCommand { get; }

        /// <summary>
        /// Bound to the page's appearing and disappearing, so subscriptions are taken when the page
        /// appears and released when it disappears.
        /// </summary>
        public DelegateCommand OnPageAppearingCommand { get; }
        public DelegateCommand OnPageDisappearingCommand { get; }

        public VeldafenSchedule Schedule
        {
            get => _schedule;
            set => SetProperty(ref _schedule, value);
        }

        public string ScheduleTitle
        {
            // Formats the localized program title with the schedule's index letter, or returns
            // empty when no schedule is set. It has no backing field, so it is refreshed by an
            // explicit RaisePropertyChanged after loading rather than by Schedule's setter.
            get => Schedule != null ? String.Format(Views.Resources.Languages.AppResources.Generic_Program_Text, Schedule.ScheduleIndexLetter) : String.Empty;
        }

        public bool IsNewSchedule
        {
            get => _isNewSchedule;
            set => SetProperty(ref _isNewSchedule, value);
        }

        public List<string> AbbreviatedDays
        {
            get => _abbreviatedDays;
            set => SetProperty(ref _abbreviatedDays, value);
        }

        public List<Color> AbbreviatedDaysTextColor
        {
            get => _abbreviatedDaysTextColor;
            set => SetProperty(ref _abbreviatedDaysTextColor, value);
        }

        public List<String> DaysOfTheWeek
        {
            get => _daysOfTheWeek;
            set => SetProperty(ref _daysOfTheWeek, value);
        }

        public Color SundayBackgroundColor
        {
            get => _sundayBackgroundColor;
            // The colour setters are private: only the day initialiser and the button handlers in
            // this class change them.
            private set => SetProperty(ref _sundayBackgroundColor, value);
        }

        public Color SundayTextColor
        {
            get => _sundayTextColor;
            private set => SetProperty(ref _sundayTextColor, value);
        }

        public Color MondayTextColor
        {
            get => _mondayTextColor;
            private set => SetProperty(ref _mondayTextColor, value);
        }

        public Color TuesdayTextColor
        {
            get => _tuesdayTextColor;
            private set => SetProperty(ref _tuesdayTextColor, value);
        }

        public Color WednesdayTextColor
        {
            get => _wednesdayTextColor;
            private set => SetProperty(ref _wednesdayTextColor, value);
        }

        public Color ThursdayTextColor
        {
            get => _thursdayTextColor;
            private set => SetProperty(ref _thursdayTextColor, value);
        }

        public Color FridayTextColor
        {
            get => _fridayTextColor;
            private set => SetProperty(ref _fridayTextColor, value);
        }

        public Color SaturdayTextColor
        {
            get => _saturdayTextColor;
            private set => SetProperty(ref _saturdayTextColor, value);
        }

        public Color MondayBackgroundColor
        {
            get => _mondayBackgroundColor;
            private set => SetProperty(ref _mondayBackgroundColor, value);
        }

        public Color TuesdayBackgroundColor
        {
            get => _tuesdayBackgroundColor;
            private set => SetProperty(ref _tuesdayBackgroundColor, value);
        }

        public Color WednesdayBackgroundColor
        {
            get => _wednesdayBackgroundColor;
            private set => SetProperty(ref _wednesdayBackgroundColor, value);
        }

        public Color ThursdayBackgroundColor
        {
            get => _thursdayBackgroundColor;
            private set => SetProperty(ref _thursdayBackgroundColor, value);
        }

        public Color FridayBackgroundColor
        {
            get => _fridayBackgroundColor;
            private set => SetProperty(ref _fridayBackgroundColor, value);
        }

        public Color SaturdayBackgroundColor
        {
            get => _saturdayBackgroundColor;
            private set => SetProperty(ref _saturdayBackgroundColor, value);
        }

        /// <summary>
        /// Within this class it is changed only through ToggleBusyModalTo, together with
        /// IsBusyText.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string IsBusyText
        {
            get => _isBusyText;
            set => SetProperty(ref _isBusyText, value);
        }

        /// <summary>
        /// Stores the injected services and shows the loading overlay at once, so the page starts
        /// busy before OnNavigatedTo supplies a schedule. It then wires each command to its
        /// handler; none has a CanExecute condition.
        /// </summary>
        public ScheduleDetailsPageViewModel(IEventAggregator eventAggregator, INavigationService navigationService,
            ISessionData sessionData, IPageDialogService pageDialogService, IErrorHandler errorHandler)
            : base(eventAggregator, navigationService)
        {
            // Dependency Injected Fields
            // --------------------------
            _sessionData = sessionData;
            _pageDialogService = pageDialogService;
            _errorHandler = errorHandler;

            // LOADING LOGIC
            // -------------
            ToggleBusyModalTo(true, Views.Resources.Languages.AppResources.ScheduleDetailsPage_LoadingProgramSpinner_Text);

            // SAVE COMMAND
            SaveCommand = new DelegateCommand(SaveSchedule);
            NewSaveCommand = new DelegateCommand(NewSaveSchedule);

            // DAY BUTTON COMMANDS
            // -------------------
            SundayButtonTappedCommand = new DelegateCommand(OnSundayButtonTapped);
            MondayButtonTappedCommand = new DelegateCommand(OnMondayButtonTapped);
            TuesdayButtonTappedCommand = new DelegateCommand(OnTuesdayButtonTapped);
            WednesdayButtonTappedCommand = new DelegateCommand(OnWednesdayButtonTapped);
            ThursdayButtonTappedCommand = new DelegateCommand(OnThursdayButtonTapped);
            FridayButtonTappedCommand = new DelegateCommand(OnFridayButtonTapped);
            SaturdayButtonTappedCommand = new DelegateCommand(OnSaturdayButtonTapped);

            // EDIT EVENT STUFF
            EditScheduleEventCommand = new DelegateCommand<VeldafenScheduleEvent>(OnEditScheduleEvent);
            NewEditScheduleEventCommand = new DelegateCommand<VeldafenScheduleEvent>(NewOnEditScheduleEvent);

            // ADD NEW + CANCEL COMMANDS
            // -------------------------
            AddNewScheduleEventCommand = new DelegateCommand(OnAddNewScheduleEventTapped);
            NewAddNewScheduleEventCommand = new DelegateCommand(NewOnAddNewScheduleEventTapped);
            CancelScheduleEventCommand = new DelegateCommand(OnCancelScheduleEventTapped);
            NewCancelScheduleEventCommand = new DelegateCommand(NewOnCancelScheduleEventTappedNavigateToSchedulesTab);
            
            // CLEAR SCHEDULE EVENT STUFF
            // --------------------------
            ClearScheduleCommand = new DelegateCommand(OnClearScheduleTapped);
            NewClearScheduleCommand = new DelegateCommand(NewOnClearScheduleTapped);
            CalendarButtonTappedCommand = new DelegateCommand(OnCalendarButtonTapped);
            NewCalendarButtonTappedCommand = new DelegateCommand(OnNewCalendarButtonTapped);

            // PAGE CYCLES
            // -----------
            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);


            // The New day commands are independent of the ones above, so their place in the
            // constructor has no effect.
            NewSundayButtonTappedCommand = new DelegateCommand(NewOnSundayButtonTapped);
            NewMondayButtonTappedCommand = new DelegateCommand(NewOnMondayButtonTapped);
            NewTuesdayButtonTappedCommand = new DelegateCommand(NewOnTuesdayButtonTapped);
            NewWednesdayButtonTappedCommand = new DelegateCommand(NewOnWednesdayButtonTapped);
            NewThursdayButtonTappedCommand = new DelegateCommand(NewOnThursdayButtonTapped);
            NewFridayButtonTappedCommand = new DelegateCommand(NewOnFridayButtonTapped);
            NewSaturdayButtonTappedCommand = new DelegateCommand(NewOnSaturdayButtonTapped);
        }

        /// <summary>
        /// Shows the overlay again, lets the base class handle the parameters, loads the schedule
        /// and hides the overlay. Because the method is async void, an exception from the load is
        /// not returned to the caller, and the hiding call that follows it is skipped.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            ToggleBusyModalTo(true, Views.Resources.Languages.AppResources.ScheduleDetailsPage_LoadingProgramSpinner_Text);

            base.OnNavigatedTo(parameters);

            await TestableScheduleSettingForOnNavigatedTo(parameters);

            ToggleBusyModalTo(false, string.Empty);
        }

        /// <summary>
        /// Does nothing unless a "schedule" parameter is present. With "SaveScheduleEvent" also
        /// present, the passed instance becomes Schedule as it is; otherwise the schedule is
        /// fetched from session data by its ScheduleIndex. An event-less schedule is then seeded as
        /// new. Colours, labels and title are derived afterwards, because seeding replaces
        /// DaysOnOrOff with seven ones and the colours must read that list.
        /// </summary>
        public async Task TestableScheduleSettingForOnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("schedule"))
            {
                // The explicit cast throws InvalidCastException if the parameter value is not a
                // VeldafenSchedule.
                VeldafenSchedule passedSchedule = (VeldafenSchedule) parameters["schedule"];
                if (parameters.ContainsKey("SaveScheduleEvent"))
                {
                    Schedule = passedSchedule;
                }
                else
                {
                    Schedule = await _sessionData.GetScheduleFromAllControllersAsync(passedSchedule.ScheduleIndex);
                }

                // Example: a schedule with 0 events gets one blank event and all seven days on,
                // while one with 3 events keeps its days and has its target names resolved.
                if (Schedule.EventsCount == 0)
                {
                    InitializeNewSchedule();
                }
                else
                {
                    IsNewSchedule = false;
                    // Names are resolved only for schedules that already had events; the blank
                    // event of a seeded schedule is skipped.
                    await GetGroupAndThemeNamesForAllScheduleEvents();
                }

                // Reads DaysOnOrOff slots 0 through 6, so the list must hold at least seven
                // entries by this point.
                InitializeDaysOfWeekBackgroundColors();

                // Sunday comes first, matching slot 0 of DaysOnOrOff, so label i and colour i
                // describe the same day.
                List<string> daysOfWeek = new List<string>
                {
                    Views.Resources.Languages.AppResources.ScheduleDetailsPage_SundayFull_Text,
                    Views.Resources.Languages.AppResources.ScheduleDetailsPage_MondayFull_Text,
                    Views.Resources.Languages.AppResources.ScheduleDetailsPage_TuesdayFull_Text,
                    Views.Resources.Languages.AppResources.ScheduleDetailsPage_WednesdayFull_Text,
                    Views.Resources.Languages.AppResources.ScheduleDetailsPage_ThursdayFull_Text,
                    Views.Resources.Languages.AppResources.ScheduleDetailsPage_FridayFull_Text,
                    Views.Resources.Languages.AppResources.ScheduleDetailsPage_SaturdayFull_Text
                };
                // Each full name is cut to its first three characters; for example, Wednesday
                // becomes Wed.
                AbbreviatedDays = GetAbbreviatedDays(daysOfWeek);
                // The colour list length follows DaysOnOrOff.Count, while the label list always
                // has seven entries.
                AbbreviatedDaysTextColor = GetAbbreviatedDaysTextColors();

                // ScheduleTitle is computed from Schedule but not raised by its setter, so the
                // view is told explicitly once loading is done.
                RaisePropertyChanged("ScheduleTitle");
            }
        }

        /// <summary>
        /// Slot order is 0 for Sunday through 6 for Saturday. Each day's background is the on
        /// colour when its slot equals 1 and the off colour otherwise, and its text uses the other
        /// colour of the same pair. Example: DaysOnOrOff {1,0,1,1,1,1,0} gives Monday and Saturday
        /// the off background with on-coloured text.
        /// </summary>
        internal void InitializeDaysOfWeekBackgroundColors()
        {
            MondayBackgroundColor = Schedule.DaysOnOrOff[1] == DAY_IS_TOGGLED_ON ? VeldafenConstants.ScheduleDayOnBackgroundColor : VeldafenConstants.ScheduleDayOffBackgroundColor ;
            TuesdayBackgroundColor = Schedule.DaysOnOrOff[2] == DAY_IS_TOGGLED_ON ? VeldafenConstants.ScheduleDayOnBackgroundColor : VeldafenConstants.ScheduleDayOffBackgroundColor;
            WednesdayBackgroundColor = Schedule.DaysOnOrOff[3] == DAY_IS_TOGGLED_ON ? VeldafenConstants.ScheduleDayOnBackgroundColor : VeldafenConstants.ScheduleDayOffBackgroundColor;
            ThursdayBackgroundColor = Schedule.DaysOnOrOff[4] == DAY_IS_TOGGLED_ON ? VeldafenConstants.ScheduleDayOnBackgroundColor : VeldafenConstants.ScheduleDayOffBackgroundColor;
            FridayBackgroundColor = Schedule.DaysOnOrOff[5] == DAY_IS_TOGGLED_ON ? VeldafenConstants.ScheduleDayOnBackgroundColor : VeldafenConstants.ScheduleDayOffBackgroundColor;
            SaturdayBackgroundColor = Schedule.DaysOnOrOff[6] == DAY_IS_TOGGLED_ON ? VeldafenConstants.ScheduleDayOnBackgroundColor : VeldafenConstants.ScheduleDayOffBackgroundColor;
            SundayBackgroundColor = Schedule.DaysOnOrOff[0] == DAY_IS_TOGGLED_ON ? VeldafenConstants.ScheduleDayOnBackgroundColor : VeldafenConstants.ScheduleDayOffBackgroundColor;

            SundayTextColor = Schedule.DaysOnOrOff[0] == DAY_IS_TOGGLED_ON ? VeldafenConstants.ScheduleDayOffBackgroundColor : VeldafenConstants.ScheduleDayOnBackgroundColor;
            MondayTextColor = Schedule.DaysOnOrOff[1] == DAY_IS_TOGGLED_ON ? VeldafenConstants.ScheduleDayOffBackgroundColor : VeldafenConstants.ScheduleDayOnBackgroundColor;
            TuesdayTextColor = Schedule.DaysOnOrOff[2] == DAY_IS_TOGGLED_ON ? VeldafenConstants.ScheduleDayOffBackgroundColor : VeldafenConstants.ScheduleDayOnBackgroundColor;
            WednesdayTextColor = Schedule.DaysOnOrOff[3] == DAY_IS_TOGGLED_ON ? VeldafenConstants.ScheduleDayOffBackgroundColor : VeldafenConstants.ScheduleDayOnBackgroundColor;
            ThursdayTextColor = Schedule.DaysOnOrOff[4] == DAY_IS_TOGGLED_ON ? VeldafenConstants.ScheduleDayOffBackgroundColor : VeldafenConstants.ScheduleDayOnBackgroundColor;
            FridayTextColor = Schedule.DaysOnOrOff[5] == DAY_IS_TOGGLED_ON ? VeldafenConstants.ScheduleDayOffBackgroundColor : VeldafenConstants.ScheduleDayOnBackgroundColor;
            SaturdayTextColor = Schedule.DaysOnOrOff[6] == DAY_IS_TOGGLED_ON ? VeldafenConstants.ScheduleDayOffBackgroundColor : VeldafenConstants.ScheduleDayOnBackgroundColor;
        }

        private List<string> TransformDaysToggledOnToWeekdayNames()
        {
            var commaDaysToggled = new List<string>();
            for (var dayNumber = 0; dayNumber < Schedule.DaysOnOrOff.Count; dayNumber++)
            {
                commaDaysToggled.Add(((DaysOfWeek) dayNumber).ToString());
            }
            return commaDaysToggled;
        }

        /// <summary>
        /// Builds one colour per DaysOnOrOff slot in order: black where the slot equals 1 and gray
        /// for any other value, so {1,0,...} starts black, gray.
        /// </summary>
        private List<Color> GetAbbreviatedDaysTextColors()
        {
            var abbreviatedDaysTextColor = new List<Color>();
            for (var dayNumber = 0; dayNumber < Schedule.DaysOnOrOff.Count; dayNumber++)
            {
                if (Schedule.DaysOnOrOff[dayNumber] == DAY_IS_TOGGLED_ON)
                {
                    abbreviatedDaysTextColor.Add(Color.Black);
                }
                else
                {
                    abbreviatedDaysTextColor.Add(Color.Gray);
                }
            }
            return abbreviatedDaysTextColor;
        }

        /// <summary>
        /// Maps each name through GetAbbreviatedDay into a new list; the input sequence is not
        /// modified.
        /// </summary>
        private static List<string> GetAbbreviatedDays(IEnumerable<string> daysOfTheWeek)
        {
            return daysOfTheWeek.Select(day => GetAbbreviatedDay(day)).ToList();
        }

        /// <summary>
        /// An empty string is returned unchanged. Any other input must have at least three
        /// characters, because Substring(0, 3) throws ArgumentOutOfRangeException for one or two.
        /// Example: Sunday gives Sun.
        /// </summary>
        private static string GetAbbreviatedDay(string day)
        {
            if (day.Length > 0)
            {
                day = day.Substring(0, 3);
            }
            return day;
        }

        /// <summary>
        /// Subscribes through the inherited SubscribeToEvents and also to
        /// ScheduleCalendarChangeEvent, so calendar changes published while the page is shown reach
        /// OnScheduleCalendarChange.
        /// </summary>
        private void OnPageAppearing()
        {
            SubscribeToEvents();
            EventAggregator.GetEvent<ScheduleCalendarChangeEvent>().Subscribe(OnScheduleCalendarChange);
        }

        /// <summary>
        /// Releases subscriptions through the inherited UnsubscribeFromEvents when the page
        /// disappears.
        /// </summary>
        private void OnPageDisappearing()
        {
            UnsubscribeFromEvents();
        }

        /// <summary>
        /// Leaves the page untouched when CanSave has shown an alert. Otherwise it writes the
        /// schedule to all controllers and goes back one page. The overlay is hidden only after
        /// navigation, so it covers both the write and the transition.
        /// </summary>
        private async void SaveSchedule()
        {
            if ( !(await CanSave()) )
            {
                return;
            }
            
            ToggleBusyModalTo(true, AppStrings.SAVING_PROGRAM_MESSAGE);
            await _sessionData.AddOrEditScheduleOnAllControllersAsync(Schedule);
            await Utilities.TestableGoBackAsync(NavigationService);
            ToggleBusyModalTo(false, string.Empty);
        }

        /// <summary>
        /// Same validation and write as SaveSchedule, but it returns to the navigation root instead
        /// of the previous page.
        /// </summary>
        private async void NewSaveSchedule()
        {
            if (!(await CanSave()))
            {
                return;
            }

            ToggleBusyModalTo(true, AppStrings.SAVING_PROGRAM_MESSAGE);
            await _sessionData.AddOrEditScheduleOnAllControllersAsync(Schedule);
            await Utilities.TestableGoBackToRootAsync(NavigationService, null);
            ToggleBusyModalTo(false, string.Empty);
        }

        /// <summary>
        /// Runs two checks in order. An empty event list gives the no-events alert, and any event
        /// with a negative GroupOrThemeNumber gives the general save alert. Example: events
        /// numbered 2 and -1 fail the second check, while 0 and 5 pass. Each alert is awaited
        /// before false is returned.
        /// </summary>
        private async Task<bool> CanSave()
        {
            if (Schedule.ScheduleEvents.Count <= 0)
            {
                await _pageDialogService.DisplayAlertAsync(AppStrings.SAVE_PROGRAM_ERROR_TITLE, AppStrings.SAVE_PROGRAM_NO_EVENTS_ERROR_MESSAGE, AppStrings.OK_BUTTON_TEXT);
                return false;
            }

            if (Schedule.ScheduleEvents.All(s => s.GroupOrThemeNumber >= 0))
            {
                return true;
            }

            await _pageDialogService.DisplayAlertAsync(AppStrings.SAVE_PROGRAM_ERROR_TITLE, AppStrings.SAVE_PROGRAM_ERROR_MESSAGE, AppStrings.OK_BUTTON_TEXT);

            return false;
        }

        /// <summary>
        /// Allows at most 50 events: at 50 or more an alert is shown and no navigation happens.
        /// Otherwise the current Schedule instance is passed to AddEditScheduleEventPage with the
        /// creating intent.
        /// </summary>
        private async void OnAddNewScheduleEventTapped()
        {
            if (Schedule.ScheduleEvents.Count >= 50)
            {
                await _pageDialogService.DisplayAlertAsync(AppStrings.TOO_MANY_SCHEDULE_EVENTS_TITLE, AppStrings.TOO_MANY_SCHEDULE_EVENTS_MESSAGE, AppStrings.OK_BUTTON_TEXT);
                return;
            }
            
            var navigationParameters = new NavigationParameters
            {
                {"userIntent", "creatingNewScheduleEvent"},
                {"schedule", Schedule}
            };
            await Utilities.TestableNavigateAsyncByString(NavigationService, "AddEditScheduleEventPage", navigationParameters, false, true);
        }

        /// <summary>
        /// Same 50-event limit and parameters as OnAddNewScheduleEventTapped, but it navigates to
        /// NewAddEditScheduleEventPage.
        /// </summary>
        private async void NewOnAddNewScheduleEventTapped()
        {
            if (Schedule.ScheduleEvents.Count >= 50)
            {
                await _pageDialogService.DisplayAlertAsync(AppStrings.TOO_MANY_SCHEDULE_EVENTS_TITLE, AppStrings.TOO_MANY_SCHEDULE_EVENTS_MESSAGE, AppStrings.OK_BUTTON_TEXT);
                return;
            }

            var navigationParameters = new NavigationParameters
            {
                {"userIntent", "creatingNewScheduleEvent"},
                {"schedule", Schedule}
            };
            await Utilities.TestableNavigateAsyncByString(NavigationService, "NewAddEditScheduleEventPage", navigationParameters, false, true);
        }

        // This only resets the view and doesn't clear the databse
        private async void OnCancelScheduleEventTapped()
        {
            // Clearing in place empties the same collections seen by anything else that holds this
            // Schedule instance, before going back one page. DaysOnOrOff is left with zero
            // entries.
            Schedule.ScheduleEvents.Clear();
            Schedule.DaysOnOrOff.Clear();
            await Utilities.TestableGoBackAsyncWithParams(NavigationService, null, false, true);
        }

        /// <summary>
        /// Replaces the event collection and the day list with new objects, leaving all seven days
        /// off, and returns to the navigation root. The old collections are dropped rather than
        /// emptied, so other references to them keep their contents.
        /// </summary>
        private async void NewOnCancelScheduleEventTappedNavigateToSchedulesTab()
        {
            Schedule.ScheduleEvents = new ObservableCollection<VeldafenScheduleEvent>();
            Schedule.DaysOnOrOff = new List<int> {0,0,0,0,0,0,0};
            await Utilities.TestableGoBackToRootAsync(NavigationService, null);
        }

        /// <summary>
        /// Applies a calendar change only when it concerns this schedule's ScheduleIndex. If both
        /// sides are null the indices compare equal, but the null-conditional call then does
        /// nothing. A null change against a loaded schedule compares unequal and is ignored.
        /// </summary>
        private void OnScheduleCalendarChange(VeldafenSchedule changedSchedule)
        {
            if (changedSchedule?.ScheduleIndex == Schedule?.ScheduleIndex)
            {
                Schedule?.UpdateCalendarFromSchedule(changedSchedule);
            }
        }

        /// <summary>
        /// Opens the calendar page without passing the schedule.
        /// </summary>
        private async void OnCalendarButtonTapped()
        {
            await Utilities.TestableNavigateAsyncByString(NavigationService, "ScheduleCalendarPage", null, false, true);
        }

        /// <summary>
        /// Unlike OnCalendarButtonTapped, this passes the current Schedule to the calendar page as
        /// a parameter.
        /// </summary>
        private async void OnNewCalendarButtonTapped()
        {
            var parameters = new NavigationParameters
            {
                { "schedule", Schedule }
            };
            await Utilities.TestableNavigateAsyncByString(NavigationService, "NewScheduleCalendarPage", parameters, true, true);
        }

        /// <summary>
        /// Asks for confirmation; DisplayAlertAsync with accept and cancel labels returns true only
        /// for accept. On accept it clears the schedule on all controllers under the overlay, hides
        /// the overlay, then goes back one page.
        /// </summary>
        private async void OnClearScheduleTapped()
        {
            var clearDialogResponse = await _pageDialogService.DisplayAlertAsync(AppStrings.CLEAR_PROGRAM_DIALOG_TITLE, AppStrings.CLEAR_PROGRAM_DIALOG_MESSAGE, AppStrings.OK_BUTTON_TEXT, Views.Resources.Languages.AppResources.Generic_DialogBox_Cancel);

            if (!clearDialogResponse)
            {
                return;
            }
            ToggleBusyModalTo(true, AppStrings.CLEARING_PROGRAM_MESSAGE);
            await _sessionData.ClearScheduleOnAllControllers(Schedule);
            ToggleBusyModalTo(false, string.Empty);
            await Utilities.TestableGoBackAsyncWithParams(NavigationService, null, false, true);
        }

        /// <summary>
        /// Same flow as OnClearScheduleTapped with different dialog wording; the accept button uses
        /// the dialog-title string. It also goes back one page rather than to the root.
        /// </summary>
        private async void NewOnClearScheduleTapped()
        {
            var clearDialogResponse = await _pageDialogService.DisplayAlertAsync(AppStrings.CLEAR_PROGRAM_DIALOG_TITLE_QUESTION, 
                                                                                 Views.Resources.Languages.AppResources.ScheduleDetailsPage_ClearProgramDialog_MessageBody,
                                                                                 AppStrings.CLEAR_PROGRAM_DIALOG_TITLE, 
                                                                                 Views.Resources.Languages.AppResources.Generic_DialogBox_Cancel);

            if (!clearDialogResponse)
            {
                return;
            }
            ToggleBusyModalTo(true, AppStrings.CLEARING_PROGRAM_MESSAGE);
            await _sessionData.ClearScheduleOnAllControllers(Schedule);
            ToggleBusyModalTo(false, string.Empty);
            await Utilities.TestableGoBackAsyncWithParams(NavigationService, null, false, true);
        }

        /// <summary>
        /// Marks the tapped event as selected before navigating, because the parameters carry the
        /// schedule and intent but not the event itself. The overlay shows no text and is hidden
        /// once navigation completes.
        /// </summary>
        private async void OnEditScheduleEvent(VeldafenScheduleEvent scheduleEvent)
        {
            ToggleBusyModalTo(true, string.Empty);
            scheduleEvent.IsSelected = true;
            await NavigateToEditSelectedSchedule();
            ToggleBusyModalTo(false, string.Empty);
        }

        /// <summary>
        /// Same as OnEditScheduleEvent, but it navigates to NewAddEditScheduleEventPage.
        /// </summary>
        private async void NewOnEditScheduleEvent(VeldafenScheduleEvent scheduleEvent)
        {
            ToggleBusyModalTo(true, string.Empty);
            scheduleEvent.IsSelected = true;
            await NavigateToNewEditSelectedSchedule();
            ToggleBusyModalTo(false, string.Empty);
        }

        /// <summary>
        /// Navigates with BasicNavigateTo, while the New variant uses TestableNavigateAsyncByString
        /// with extra flags.
        /// </summary>
        private async Task NavigateToEditSelectedSchedule()
        {
            NavigationParameters navParams = GetNavParamsWithSelectedEvent();
            await Utilities.BasicNavigateTo("AddEditScheduleEventPage", NavigationService, navParams);
        }

        private async Task NavigateToNewEditSelectedSchedule()
        {
            NavigationParameters navParams = GetNavParamsWithSelectedEvent();
            await Utilities.TestableNavigateAsyncByString(NavigationService, "NewAddEditScheduleEventPage", navParams, false, true);
        }

        /// <summary>
        /// The event being edited is not added here; inside Schedule it is marked only by the
        /// IsSelected flag set beforehand.
        /// </summary>
        private NavigationParameters GetNavParamsWithSelectedEvent()
        {
            var navParams = new NavigationParameters
            {
                {"schedule", Schedule},
                {"userIntent", "editExistingScheduleEvent"}
            };
            return navParams;
        }

        /// <summary>
        /// Toggles Sunday's slot and background, then updates the label colours. Schedule is raised
        /// because DaysOnOrOff is changed in place and would not notify on its own. The other plain
        /// day handlers follow the same three steps.
        /// </summary>
        private void OnSundayButtonTapped()
        {
            SundayBackgroundColor = ToggleDayOfTheWeekOnOrOff(DaysOfWeek.Sunday);
            ToggleAbbreviatedDaysLabels(DaysOfWeek.Sunday);
            RaisePropertyChanged("Schedule");
            RaisePropertyChanged("AbbreviatedDays");
        }

        /// <summary>
        /// Order matters: the background toggle flips DaysOnOrOff first, and the text colour is
        /// then read from the new value. Example: Sunday at 0 becomes 1, with the on background and
        /// white text; a second tap gives 0, the off background and on-coloured text.
        /// </summary>
        private void NewOnSundayButtonTapped()
        {
            SundayBackgroundColor = ToggleDayOfTheWeekOnOrOff(DaysOfWeek.Sunday);
            SundayTextColor = ToggleDayOfTheWeekTextColor(DaysOfWeek.Sunday);
            ToggleAbbreviatedDaysLabels(DaysOfWeek.Sunday);
            RaisePropertyChanged("Schedule");
            RaisePropertyChanged("AbbreviatedDays");
        }

        /// <summary>
        /// Monday version of OnSundayButtonTapped; the plain handlers differ only in the day and
        /// the colour property they set.
        /// </summary>
        private void OnMondayButtonTapped()
        {
            MondayBackgroundColor = ToggleDayOfTheWeekOnOrOff(DaysOfWeek.Monday);
            ToggleAbbreviatedDaysLabels(DaysOfWeek.Monday);
            RaisePropertyChanged("Schedule");
            RaisePropertyChanged("AbbreviatedDays");
        }

        /// <summary>
        /// Monday version of NewOnSundayButtonTapped, with the same toggle-then-text order.
        /// </summary>
        private void NewOnMondayButtonTapped()
        {
            MondayBackgroundColor = ToggleDayOfTheWeekOnOrOff(DaysOfWeek.Monday);
            MondayTextColor = ToggleDayOfTheWeekTextColor(DaysOfWeek.Monday);
            ToggleAbbreviatedDaysLabels(DaysOfWeek.Monday);
            RaisePropertyChanged("Schedule");
            RaisePropertyChanged("AbbreviatedDays");
        }

        private void OnTuesdayButtonTapped()
        {
            TuesdayBackgroundColor = ToggleDayOfTheWeekOnOrOff(DaysOfWeek.Tuesday);
            ToggleAbbreviatedDaysLabels(DaysOfWeek.Tuesday);
            RaisePropertyChanged("Schedule");
            RaisePropertyChanged("AbbreviatedDays");
        }

        /// <summary>
        /// Tuesday version of NewOnSundayButtonTapped; the text colour must still follow the
        /// background toggle.
        /// </summary>
        private void NewOnTuesdayButtonTapped()
        {
            TuesdayBackgroundColor = ToggleDayOfTheWeekOnOrOff(DaysOfWeek.Tuesday);
            TuesdayTextColor = ToggleDayOfTheWeekTextColor(DaysOfWeek.Tuesday);
            ToggleAbbreviatedDaysLabels(DaysOfWeek.Tuesday);
            RaisePropertyChanged("Schedule");
            RaisePropertyChanged("AbbreviatedDays");
        }

        private void OnWednesdayButtonTapped()
        {
            WednesdayBackgroundColor = ToggleDayOfTheWeekOnOrOff(DaysOfWeek.Wednesday);
            ToggleAbbreviatedDaysLabels(DaysOfWeek.Wednesday);
            RaisePropertyChanged("Schedule");
            RaisePropertyChanged("AbbreviatedDays");
        }

        private void NewOnWednesdayButtonTapped()
        {
            WednesdayBackgroundColor = ToggleDayOfTheWeekOnOrOff(DaysOfWeek.Wednesday);
            WednesdayTextColor = ToggleDayOfTheWeekTextColor(DaysOfWeek.Wednesday);
            ToggleAbbreviatedDaysLabels(DaysOfWeek.Wednesday);
            RaisePropertyChanged("Schedule");
            RaisePropertyChanged("AbbreviatedDays");
        }

        private void OnThursdayButtonTapped()
        {
            ThursdayBackgroundColor = ToggleDayOfTheWeekOnOrOff(DaysOfWeek.Thursday);
            ToggleAbbreviatedDaysLabels(DaysOfWeek.Thursday);
            RaisePropertyChanged("Schedule");
            RaisePropertyChanged("AbbreviatedDays");
        }

        private void NewOnThursdayButtonTapped()
        {
            ThursdayBackgroundColor = ToggleDayOfTheWeekOnOrOff(DaysOfWeek.Thursday);
            ThursdayTextColor = ToggleDayOfTheWeekTextColor(DaysOfWeek.Thursday);
            ToggleAbbreviatedDaysLabels(DaysOfWeek.Thursday);
            RaisePropertyChanged("Schedule");
            RaisePropertyChanged("AbbreviatedDays");
        }

        private void OnFridayButtonTapped()
        {
            FridayBackgroundColor = ToggleDayOfTheWeekOnOrOff(DaysOfWeek.Friday);
            ToggleAbbreviatedDaysLabels(DaysOfWeek.Friday);
            RaisePropertyChanged("Schedule");
            RaisePropertyChanged("AbbreviatedDays");
        }

        private void NewOnFridayButtonTapped()
        {
            FridayBackgroundColor = ToggleDayOfTheWeekOnOrOff(DaysOfWeek.Friday);
            FridayTextColor = ToggleDayOfTheWeekTextColor(DaysOfWeek.Friday);
            ToggleAbbreviatedDaysLabels(DaysOfWeek.Friday);
            RaisePropertyChanged("Schedule");
            RaisePropertyChanged("AbbreviatedDays");
        }

        private void OnSaturdayButtonTapped()
        {
            SaturdayBackgroundColor = ToggleDayOfTheWeekOnOrOff(DaysOfWeek.Saturday);
            ToggleAbbreviatedDaysLabels(DaysOfWeek.Saturday);
            RaisePropertyChanged("Schedule");
            RaisePropertyChanged("AbbreviatedDays");
        }

        /// <summary>
        /// Saturday version of NewOnSundayButtonTapped, using slot (int)DaysOfWeek.Saturday.
        /// </summary>
        private void NewOnSaturdayButtonTapped()
        {
            SaturdayBackgroundColor = ToggleDayOfTheWeekOnOrOff(DaysOfWeek.Saturday);
            SaturdayTextColor = ToggleDayOfTheWeekTextColor(DaysOfWeek.Saturday);
            ToggleAbbreviatedDaysLabels(DaysOfWeek.Saturday);
            RaisePropertyChanged("Schedule");
            RaisePropertyChanged("AbbreviatedDays");
        }

        /// <summary>
        /// Indexes by (int)dayOfTheWeek, so the DaysOfWeek values must match the DaysOnOrOff slot
        /// order used elsewhere. Expects the toggle to have run first and reads the new value. A
        /// value of 0 only greys the label; any other value blackens it and rewrites the label from
        /// the first three letters of the enum name.
        /// </summary>
        private void ToggleAbbreviatedDaysLabels(DaysOfWeek dayOfTheWeek)
        {
            if (Schedule.DaysOnOrOff[(int)dayOfTheWeek] == 0)
            {
                AbbreviatedDaysTextColor[(int)dayOfTheWeek] = Color.Gray;
            }
            else
            {
                AbbreviatedDaysTextColor[(int)dayOfTheWeek] = Color.Black;
                AbbreviatedDays[(int)dayOfTheWeek] = GetAbbreviatedDay(dayOfTheWeek.ToString());
            }
            GetAbbreviatedDays(AbbreviatedDays);
            // Both lists were changed by index, which raises no notification, so both properties
            // are raised here.
            RaisePropertyChanged("AbbreviatedDays");
            RaisePropertyChanged("AbbreviatedDaysTextColor");
        }

        /// <summary>
        /// Flips one slot: exactly 0 becomes 1 and returns the on background; any other value
        /// becomes 0 and returns the off background. It writes into Schedule.DaysOnOrOff directly,
        /// so the change is part of the object later saved.
        /// </summary>
        private Color ToggleDayOfTheWeekOnOrOff(DaysOfWeek dayOfTheWeek)
        {
            if (Schedule.DaysOnOrOff[(int)dayOfTheWeek] == 0)
            {
                Schedule.DaysOnOrOff[(int) dayOfTheWeek] = DAY_IS_TOGGLED_ON;
                return VeldafenConstants.ScheduleDayOnBackgroundColor;
            }

            Schedule.DaysOnOrOff[(int) dayOfTheWeek] = 0;
            return VeldafenConstants.ScheduleDayOffBackgroundColor;
        }

        /// <summary>
        /// Reads the slot after it was toggled: 1 gives white text, and any other value gives the
        /// on background colour as the text colour. Must be called after ToggleDayOfTheWeekOnOrOff.
        /// </summary>
        private Color ToggleDayOfTheWeekTextColor(DaysOfWeek dayOfTheWeek)
        {
            if (Schedule.DaysOnOrOff[(int)dayOfTheWeek] == DAY_IS_TOGGLED_ON)
            {
                return Color.White;
            }

            return VeldafenConstants.ScheduleDayOnBackgroundColor;
        }

        /// <summary>
        /// Seeds an empty schedule with one default event and all seven days on. The event list
        /// then has one entry, so the empty-list check in CanSave no longer applies to it.
        /// </summary>
        private void InitializeNewSchedule()
        {
            Schedule.ScheduleEvents.Add(new VeldafenScheduleEvent());
            Schedule.DaysOnOrOff = new List<int> { 1, 1, 1, 1, 1, 1, 1 };
            IsNewSchedule = true;
        }

        /// <summary>
        /// The one place that sets both overlay properties, so the flag and the message always
        /// change together.
        /// </summary>
        private void ToggleBusyModalTo(bool isBusy, string isBusyText)
        {
            IsBusy = isBusy;
            IsBusyText = isBusyText;
        }

        /// <summary>
        /// Loads themes and groups from the controllers only when the cached lists are null or
        /// empty, then sets each event's GroupOrThemeName according to its target type. Any
        /// exception, such as First finding no theme with a matching ThemeIndex, ends the loop and
        /// is replaced by a localized error popup. Events after the failing one keep their previous
        /// names.
        /// </summary>
        private async Task GetGroupAndThemeNamesForAllScheduleEvents()
        {
            try
            {
                if (_sessionData.ControllerThemes == null || _sessionData.ControllerThemes.Count == 0)
                {
                    await _sessionData.GetSyncedThemeListFromControllersAsync();
                }

                if (_sessionData.ControllerGroups == null || _sessionData.ControllerGroups.Count == 0)
                {
                    await _sessionData.GetGroupsForUseInAppAsync();
                }

                foreach (var scheduleEvent in Schedule.ScheduleEvents)
                {
                    switch (scheduleEvent.EventTargetType)
                    {
                        case ScheduleEventTargetType.Group:
                            // Group numbers 255 and -1 are given a null name without any lookup.
                            if (scheduleEvent.GroupOrThemeNumber == 255 || scheduleEvent.GroupOrThemeNumber == -1)
                            {
                                scheduleEvent.GroupOrThemeName = null;
                            }
                            else
                            {
                                // FirstOrDefault yields null when no group has this number;
                                // reading Name then throws, and the catch below turns that into
                                // the error popup.
                                var currentGroup = _sessionData.ControllerGroups.FirstOrDefault(g => g.GroupNumberInt == scheduleEvent.GroupOrThemeNumber);
                                scheduleEvent.GroupOrThemeName = currentGroup.Name;
                            }
                            break;
                        case ScheduleEventTargetType.Theme:
                            // First throws InvalidOperationException when no theme has this index;
                            // the catch below handles it.
                            VeldafenTheme currentTheme = _sessionData.ControllerThemes.First(t => t.ThemeIndex == scheduleEvent.GroupOrThemeNumber);
                            scheduleEvent.GroupOrThemeName = currentTheme.Name;
                            break;
                        // Any other target type gets a null name.
                        default:
                            scheduleEvent.GroupOrThemeName = null;
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // The caught exception is discarded; a new one carrying the localized message is
                // tracked and shown instead.
                await _errorHandler.TrackAndShowPopUpFor(new Exception(Views.Resources.Languages.AppResources.ScheduleDetailsPage_GetGroupOrThemeNameError_Text));
            }
        }
    }
}
