/*
 * Backs a page that creates or edits one event of a Veldafen schedule. It keeps the event being
 * worked on in ScheduleEvent, mirrors its clock time or sunrise/sunset offset into hour, minute
 * and AM/PM pickers, and turns those picker strings back into a TimeOrOffset string on save.
 * OnNavigatingTo is the hub: the first arrival carries userIntent and the schedule, and later
 * arrivals carry a group, theme, color or occurrence picked on other pages, which are written onto
 * ScheduleEvent before the pickers are resynced. The event being edited inside
 * Schedule.ScheduleEvents is marked by IsSelected, and save, cancel and delete all find it by that
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Veldafen.Models;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using Veldafen.Services.Errors;
using static Veldafen.Services.Utilities;
using Veldafen.Views;
using Veldafen.Views.Resources.Languages;
using Plugin.Settings;
using Xamarin.Forms;

namespace Veldafen.ViewModels
{
    /// <summary>
    /// A "schedule" parameter must arrive before any handler runs, because save, cancel, delete and
    /// the editing setup all dereference Schedule without a null check.
    /// </summary>
    public class AddEditScheduleEventPageViewModel : PageViewModelBase
    {
        /// <summary>
        /// Supplies the controller group list used to preselect a group on the color pages, and
        /// pushes the schedule to the controllers when an event is deleted.
        /// </summary>
        readonly ISessionData _sessionData;
        readonly IPageDialogService _pageDialogService;
        /// <summary>
        /// Used only by the two save handlers, which catch any exception from validation or saving
        /// and pass it here.
        /// </summary>
        readonly IErrorHandler _errorHandler;

        #region -- Commands Declaration --

        /// <summary>
        /// Two command sets exist: the plain save and cancel go back when done, while
        /// NewSaveCommand and NewCancelNewScheduleEventCommand navigate to NewScheduleDetailsPage
        /// with the schedule.
        /// </summary>
        public DelegateCommand SaveCommand { get; }
        public DelegateCommand NewSaveCommand { get; }
        public DelegateCommand GroupOrThemeButtonCommand { get; }
        public DelegateCommand EventOccursAtButtonCommand { get; }
        public DelegateCommand ColorButtonTappedCommand { get; }
        public DelegateCommand DeleteScheduleEventCommand { get; }
        public DelegateCommand NewDeleteScheduleEventCommand { get; }
        public DelegateCommand CancelNewScheduleEventCommand { get; }
        public DelegateCommand NewCancelNewScheduleEventCommand { get; }
        public DelegateCommand NavigateToNewLightingEffectCommand { get; }
        public DelegateCommand NavigateToSelectNewThemeCommand { get;  }
        public DelegateCommand NavigateToSelectNewGroupCommand { get; }
        public DelegateCommand NavigateToSelectNewColorCommand { get; }




        #endregion

        #region -- Public properties --

        ObservableCollection<string> _eventTypeList;
        /// <summary>
        /// Holds the ScheduleEventType names as strings; UpdateUiForEventType and
        /// UpdateScheduleEventBasedOnUI compare SelectedEventType against these same names.
        /// </summary>
        public ObservableCollection<string> EventTypeList
        {
            get => _eventTypeList;
            private set => SetProperty(ref _eventTypeList, value);
        }

        string _selectedThemeIntensity;
        /// <summary>
        /// Maps the theme on/off picker onto ScheduleEvent.Intensity: the localized On text gives 1
        /// and any other non-null text gives 0. A null value is stored but leaves Intensity alone.
        /// </summary>
        public string SelectedThemeIntensity
        {
            get => _selectedThemeIntensity;
            set
            {
                SetProperty(ref _selectedThemeIntensity, value);
                if (value == null) return;
                ScheduleEvent.Intensity = (SelectedThemeIntensity == (AppResources.AddEditScheduleEventPage_On_Text)) ? 1 : 0;
                
            }
        }


        ObservableCollection<string> _minuteList;
        /// <summary>
        /// Quarter-hour values only; SelectedMinute is appended verbatim to TimeOrOffset, so these
        /// strings must already be two digits.
        /// </summary>
        public ObservableCollection<string> MinuteList
        {
            get => _minuteList; 
            private set => SetProperty(ref _minuteList, value);
        }

        /// <summary>
        /// Get-only and refilled in place by UpdateUiForEventType, so the view keeps binding one
        /// collection while its contents switch between clock hours and signed offsets.
        /// </summary>
        public ObservableCollection<string> HourList { get; } = new ObservableCollection<string>();
        
        /// <summary>
        /// Filled in InitializeViewModel from the same localized strings that the
        /// SelectedThemeIntensity setter and ResetPageAppearance compare against.
        /// </summary>
        public ObservableCollection<string> ThemeOnOffList { get; set; } = new ObservableCollection<string>();

        ObservableCollection<string> _amPmList;
        public ObservableCollection<string> AmPmList
        {
            get => _amPmList;
            private set => SetProperty(ref _amPmList, value);
        }

        VeldafenSchedule _schedule;
        public VeldafenSchedule Schedule
        {
            get => _schedule;
            set { SetProperty(ref _schedule, value); }
        }

        VeldafenScheduleEvent _scheduleEvent;
        /// <summary>
        /// Handlers change this event's fields in place, which does not raise PropertyChanged for
        /// this property, so code that mutates it raises nameof(ScheduleEvent) itself.
        /// </summary>
        public VeldafenScheduleEvent ScheduleEvent
        {
            get => _scheduleEvent;
            set => SetProperty(ref _scheduleEvent, value);
        }
        /// <summary>
        /// Maps the offset picker's display text to the two-digit signed hour written into
        /// TimeOrOffset: "+3" becomes "+03", so with minute "15" the stored value is "+03:15". Both
        /// "-0" and "+0" exist so a zero-hour offset keeps its sign, as in "-00:30". Its keys are
        /// also the offset picker's items, and a SelectedHour outside them makes the lookup in
        /// GetTimeOrOffset throw KeyNotFoundException.
        /// </summary>
        readonly Dictionary<string, string> _offsetDisplayToJsonDict = new Dictionary<string, string>()
        {
            {"-8", "-08"}, {"-7", "-07"}, {"-6", "-06"}, {"-5", "-05"}, {"-4", "-04"}, {"-3", "-03"}, {"-2", "-02"}, {"-1", "-01"},
            {"-0", "-00"}, {"+0", "+00"}, {"+1", "+01"}, {"+2", "+02"}, {"+3", "+03"}, {"+4", "+04"}, {"+5", "+05"}, {"+6", "+06"}, {"+7", "+07"}, {"+8", "+08"}
        };


        /// <summary>
        /// Its keys fill the hour picker for clock-time events; GetTimeOrOffset turns the 12-hour
        /// value chosen there into 24-hour form.
        /// </summary>
        readonly Dictionary<string, int> _hourStringToIntDict = new Dictionary<string, int>()
        {
            {"1", 1}, {"2", 2}, {"3", 3}, {"4", 4}, {"5", 5}, {"6", 6}, {"7", 7}, {"8", 8}, {"9", 9}, {"10", 10}, {"11", 11}, {"12", 12
            }
        };

        /// <summary>
        /// Set from the "userIntent" parameter; the code acts on "creatingNewScheduleEvent" and
        /// "editExistingScheduleEvent". It stays empty until such a parameter arrives, and the
        /// color and occurs-at navigations check it to decide whether to send the event along.
        /// </summary>
        internal string UserIntent = string.Empty;

        VeldafenScheduleEvent _originalScheduleEvent;
        /// <summary>
        /// Snapshot taken with CloneFromVeldafenScheduleEvent once the intent has been handled;
        /// NewOnCancelNewScheduleEventTapped puts it back into the schedule in place of the
        /// selected event.
        /// </summary>
        public VeldafenScheduleEvent OriginalScheduleEvent
        {
            get => _originalScheduleEvent;
            set => SetProperty(ref _originalScheduleEvent, value);
        }


        string _selectedEventType;
        /// <summary>
        /// Every set, even to the same value, reruns UpdateUiForEventType, which refills HourList
        /// and, when the type differs from the event's, switches the event's type and resets the
        /// hour pickers.
        /// </summary>
        public string SelectedEventType
        {
            get => _selectedEventType;
            set
            {
                SetProperty(ref _selectedEventType, value);
                UpdateUiForEventType(SelectedEventType);
            }
        }

        string _selectedHour;
        public string SelectedHour
        {
            get => _selectedHour;
            set => SetProperty(ref _selectedHour, value);
        }


        string _selectedMinute;
        public string SelectedMinute
        {
            get => _selectedMinute;
            set => SetProperty(ref _selectedMinute, value);
        }


        string _selectedAmPmValue;
        public string SelectedAmPmValue
        {
            get => _selectedAmPmValue;
            set => SetProperty(ref _selectedAmPmValue, value);
        }


        string _timeOrOffsetLabelText;
        public string TimeOrOffsetLabelText
        {
            get => _timeOrOffsetLabelText;
            private set => SetProperty(ref _timeOrOffsetLabelText, value);
        }

        bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        string _modalBusyText;
        /// <summary>
        /// The save and delete paths set this text before raising IsBusy, so the overlay never
        /// appears with stale text.
        /// </summary>
        public string ModalBusyText
        {
            get => _modalBusyText;
            private set { SetProperty(ref _modalBusyText, value); }
        }


        string _headerText;
        public string HeaderText
        {
            get => _headerText;
            set => SetProperty(ref _headerText, value);
        }

        bool _isEditMode;
        /// <summary>
        /// True after InflateViewModelForEditingScheduleEvent and false after
        /// InflateViewModelForNewScheduleEvent; a new event passed in as "scheduleEvent" sets
        /// neither.
        /// </summary>
        public bool IsEditMode
        {
            get => _isEditMode;
            set => SetProperty(ref _isEditMode, value);
        }

        /// <summary>
        /// This flag, IsThemesSelected and IsGroupsSelected are kept mutually exclusive by
        /// ResetPageAppearance; exactly one is true after it runs, unless IsNewEventSelected makes
        /// it return early.
        /// </summary>
        bool _isAllLightsSelected;
        public bool IsAllLightsSelected
        {
            get => _isAllLightsSelected;
            set => SetProperty(ref _isAllLightsSelected, value);
        }

        bool _isThemesSelected;
        public bool IsThemesSelected
        {
            get => _isThemesSelected;
            set => SetProperty(ref _isThemesSelected, value);
        }


        bool _isGroupsSelected;
        public bool IsGroupsSelected
        {
            get => _isGroupsSelected;
            set => SetProperty(ref _isGroupsSelected, value);
        }

        /// <summary>
        /// True only for a fresh event from InflateViewModelForNewScheduleEvent; a returned group,
        /// edited group, color or theme clears it, after which ResetPageAppearance starts setting
        /// the target flags.
        /// </summary>
        bool _isNewEventSelected;
        public bool IsNewEventSelected
        {
            get => _isNewEventSelected;
            set => SetProperty(ref _isNewEventSelected, value);
        }
        #endregion

       

        #region -- Overrides --

        /// <summary>
        /// Commands are bound and the fixed picker lists filled here; Schedule and ScheduleEvent
        /// stay null until OnNavigatingTo receives them.
        /// </summary>
        public AddEditScheduleEventPageViewModel(
            IEventAggregator eventAggregator, 
            INavigationService navigationService, 
            ISessionData sessionData,
            IPageDialogService pageDialogService,
            IErrorHandler errorHandler
        )
            : base (eventAggregator, navigationService)
        {
            _sessionData = sessionData;
            _pageDialogService = pageDialogService;
            _errorHandler = errorHandler;

            SaveCommand = new DelegateCommand(OnSave);
            NewSaveCommand = new DelegateCommand(NewOnSave);
            GroupOrThemeButtonCommand = new DelegateCommand(OnGroupOrThemeButtonTapped);
            EventOccursAtButtonCommand = new DelegateCommand(OnEventOccursAtButtonTapped);
            ColorButtonTappedCommand = new DelegateCommand(OnColorButtonTapped);
            DeleteScheduleEventCommand = new DelegateCommand(OnDeleteScheduleEventTapped);
            NewDeleteScheduleEventCommand = new DelegateCommand(OnNewDeleteScheduleEventTapped);
            CancelNewScheduleEventCommand = new DelegateCommand(OnCancelNewScheduleEventTapped);
            NewCancelNewScheduleEventCommand = new DelegateCommand(NewOnCancelNewScheduleEventTapped);
            NavigateToNewLightingEffectCommand = new DelegateCommand(OnLightingEffectButtonTapped);

            NavigateToSelectNewThemeCommand = new DelegateCommand(NavigateToNewThemesSelection);
            NavigateToSelectNewGroupCommand = new DelegateCommand(NewNavigateToGroupSelection);
            NavigateToSelectNewColorCommand = new DelegateCommand(NavigateToSelectColor);


            InitializeViewModel();
        }

        /// <summary>
        /// Runs on every arrival, including returns from the group, theme, color and occurrence
        /// pages. Parameters are applied in a fixed order (intent, picked group, edited group,
        /// color or theme, occurrence) and then the pickers are resynced from ScheduleEvent, so
        /// ScheduleEvent must be non-null by the end.
        /// </summary>
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            if (parameters.ContainsKey("userIntent"))
            {
                UserIntent = parameters["userIntent"] as string;

                // Read before the intent branches because the editing setup takes the selected
                // event from this schedule.
                if (parameters.ContainsKey("schedule")) Schedule = parameters["schedule"] as VeldafenSchedule;

                if (string.Equals(UserIntent, "creatingNewScheduleEvent"))
                {
                    // A supplied "scheduleEvent" is used as is; only without it is a blank event
                    // created, so IsNewEventSelected, HeaderText and IsEditMode are left unchanged
                    // in the first case.
                    if (parameters.ContainsKey("scheduleEvent"))
                    {
                        ScheduleEvent = parameters["scheduleEvent"] as VeldafenScheduleEvent;
                    }
                    else
                    {
                        InflateViewModelForNewScheduleEvent();
                    }
                }
                else if (string.Equals(UserIntent, "editExistingScheduleEvent"))
                {
                    InflateViewModelForEditingScheduleEvent();
                }

                // Taken for any intent value, including an unrecognized one, so ScheduleEvent must
                // already be set at this point.
                OriginalScheduleEvent = ScheduleEvent.CloneFromVeldafenScheduleEvent();
            }


            // A picked group replaces the event's target: number, color, intensity and name all
            // come from the group, and the target type becomes Group. A null group returns at
            // once, skipping the picker resync below.
            if (parameters.ContainsKey("groupsSelected"))
            {
                var groupParam = parameters["groupsSelected"] as VeldafenGroup;
                if (groupParam == null) return;


                ScheduleEvent.GroupOrThemeNumber = groupParam.GroupNumberInt;
                ScheduleEvent.ColorNumber = groupParam.ColorIdInt;
                ScheduleEvent.EventColor = groupParam.GroupColor;
                ScheduleEvent.EventTargetType = ScheduleEventTargetType.Group;
                ScheduleEvent.Intensity = groupParam.Intensity;
                ScheduleEvent.GroupOrThemeName = groupParam.Name;
                IsNewEventSelected = false;


            }

            // Applied only when the group has a number, but IsNewEventSelected is cleared either
            // way.
            if (parameters.ContainsKey("groupEditedParameter"))
            {
                var groupEdited = parameters["groupEditedParameter"] as VeldafenGroup;

                if (groupEdited?.GroupNumber != null)
                {
                    ScheduleEvent.GroupOrThemeNumber = groupEdited.GroupNumberInt;
                    ScheduleEvent.ColorNumber = groupEdited.ColorIdInt;
                    ScheduleEvent.EventColor = groupEdited.GroupColor;
                    ScheduleEvent.EventTargetType = ScheduleEventTargetType.Group;
                    ScheduleEvent.Intensity = groupEdited.Intensity;
                    ScheduleEvent.GroupOrThemeName = groupEdited.Name;    
                }
                IsNewEventSelected = false;
            }
            // When "selectedVeldafenColor" is present, any "theme" parameter is ignored because of
            // the else branch. A null color is accepted and clears the event's color to number 0.
            if (parameters.ContainsKey("selectedVeldafenColor"))
            {
                var eventColorParam = parameters["selectedVeldafenColor"] as VeldafenColor;

                if (eventColorParam != null)
                {
                    ScheduleEvent.EventColor = eventColorParam;
                    ScheduleEvent.ColorNumber = eventColorParam.ColorIdInt;
                }
                else
                {
                    ScheduleEvent.EventColor = null;
                    ScheduleEvent.ColorNumber = 0;
                }
                IsNewEventSelected = false;
            }
            else if (parameters.ContainsKey("theme"))
            {
                // Choosing a theme clears any color and sets Intensity to 1, which
                // ResetPageAppearance then shows as On. A null theme returns before the resync.
                var themeParam = parameters["theme"] as VeldafenTheme;
                if (themeParam == null) return;

                ScheduleEvent.GroupOrThemeNumber = themeParam.ThemeIndex;
                ScheduleEvent.ColorNumber = 0;
                ScheduleEvent.EventColor = null;
                ScheduleEvent.EventTargetType = ScheduleEventTargetType.Theme;
                ScheduleEvent.Intensity = 1;
                ScheduleEvent.GroupOrThemeName = themeParam.Name;
                IsNewEventSelected = false;

            }

            // Copies the event type and time or offset from the occurs-at page; the pickers are
            // rebuilt from them below.
            if (parameters.ContainsKey("eventOccurence"))
            {
                var eventOccurence = parameters["eventOccurence"] as EventOccurenceType;
                if (eventOccurence != null)
                {
                    ScheduleEvent.EventType = eventOccurence.EventType;
                    ScheduleEvent.TimeOrOffset = eventOccurence.TimeOrOffset;
                }
            }

            // Setting the type to the event's own type makes UpdateUiForEventType only refill
            // HourList, and SetSelectedHourAndAmPmValue then fills hour and AM/PM from
            // TimeOrOffset.
            SelectedEventType = ScheduleEvent.EventType.ToString();
            SelectedMinute = ScheduleEvent.GetMinuteValue();
            SetSelectedHourAndAmPmValue();

            // Needed because the fields above were changed on the same object, which SetProperty
            // would not report.
            RaisePropertyChanged(nameof(ScheduleEvent));
            ResetPageAppearance();
        }

       

        #endregion

        #region -- Private Helpers --
        /// <summary>
        /// Edits the event already set, or else the first event in Schedule flagged IsSelected, so
        /// at least one must be flagged when nothing was passed in. The target flag is chosen by
        /// target type first, then by matching the localized all-lights name, with groups as the
        /// fallback.
        /// </summary>
        internal void InflateViewModelForEditingScheduleEvent()
        {
            if (ScheduleEvent == null)
            {
                ScheduleEvent = Schedule.ScheduleEvents.FirstOrDefault(s => s.IsSelected);
            }

            if (ScheduleEvent.EventTargetType == ScheduleEventTargetType.Theme)
            {
                IsThemesSelected = true;
                if (ScheduleEvent.Intensity == 1)
                {
                    SelectedThemeIntensity = AppResources.AddEditScheduleEventPage_On_Text;    
                } else

                {
                    SelectedThemeIntensity = AppResources.AddEditScheduleEventPage_Off_Text;
                }
                
            }
            else if (ScheduleEvent.GroupOrThemeName == AppResources.AppStrings_ALL_LIGHTS)
            {
                IsAllLightsSelected = true;
            }
            else
            {
                IsGroupsSelected = true;
            }
           
            HeaderText = AppStrings.EDIT_EVENT_HEADER_TITLE;
            IsEditMode = true;
        }

        /// <summary>
        /// All lights is recognised only by GroupOrThemeName equal to the localized all-lights
        /// text, not by group number. It does nothing for a new event until something has been
        /// picked.
        /// </summary>
        internal void ResetPageAppearance()
        {
            if (IsNewEventSelected) return;

            if (ScheduleEvent.EventTargetType == ScheduleEventTargetType.Theme)
            {
                IsThemesSelected = true;
                IsGroupsSelected = false;
                IsAllLightsSelected = false;
                // The picker shows the event's own on/off; a theme just picked arrives with
                // Intensity 1, so it shows "On".
                SelectedThemeIntensity = ScheduleEvent.Intensity == 1 ? AppResources.AddEditScheduleEventPage_On_Text : AppResources.AddEditScheduleEventPage_Off_Text;
            }
            else if (ScheduleEvent.GroupOrThemeName == AppResources.AppStrings_ALL_LIGHTS)
            {
                IsAllLightsSelected = true;
                IsGroupsSelected = false;
                IsThemesSelected = false;
            }
            else
            {
                IsGroupsSelected = true;
                IsThemesSelected = false;
                IsAllLightsSelected = false;
            }
        }

        /// <summary>
        /// The fresh event starts at Intensity 50 and is not added to Schedule here; the save path
        /// appends it when no event is flagged IsSelected.
        /// </summary>
        internal void InflateViewModelForNewScheduleEvent()
        {
            ScheduleEvent = new VeldafenScheduleEvent() {Intensity = 50};
            IsNewEventSelected = true;
            HeaderText = AppStrings.NEW_EVENT_HEADER_TITLE;
            IsEditMode = false;
        }

        /// <summary>
        /// A GroupOrThemeNumber of -1 stops the save with an alert. Clock-time events need no
        /// further check; sunrise and sunset offsets go through ValidateOffset, which may show its
        /// own alert.
        /// </summary>
        internal async Task<bool> CanSave()
        {
            if (ScheduleEvent.GroupOrThemeNumber == -1)
            {
                await _pageDialogService.DisplayAlertAsync(AppStrings.NO_GROUP_THEME_ALL_LIGHTS_SELECTED_TITLE, AppStrings.NO_GROUP_THEME_ALL_LIGHTS_SELECTED_MESSAGE, AppStrings.OK_BUTTON_TEXT);
                return false;
            }

            if (ScheduleEvent.EventType.ToString() == ScheduleEventType.Time.ToString())
            {
                return true;
            }
            else
            {
                return await ValidateOffset();
            }
        }

        /// <summary>
        /// Builds "HH:MM" for clock time and "±HH:MM" for offsets. For time, the 12-hour pickers
        /// become 24-hour: "12" AM gives 0, "3" PM gives 15, "12" PM stays 12, and a single-digit
        /// hour is zero-padded, so 9 AM with minute "30" yields "09:30".
        /// </summary>
        internal string GetTimeOrOffset()
        {
            var timeOrOffset = new StringBuilder();

            if (ScheduleEvent.EventType.ToString() == ScheduleEventType.Time.ToString())
            {
                // Convert.ToInt32 throws FormatException on non-numeric text, which the save
                // handlers catch.
                int hour = Convert.ToInt32(SelectedHour);

                // Any AM/PM value other than "PM" is handled as AM.
                if (SelectedAmPmValue == "PM")
                {
                    if (hour < 12)
                    {
                        hour += 12;
                    }
                }
                else if (hour == 12)
                {
                    hour = 0;
                }

                if (hour < 10)
                {
                    timeOrOffset.Append("0" + hour);
                }
                else
                {
                    timeOrOffset.Append(hour);
                }
            }
            else
            {
                // Offsets are looked up by their display text, so "-5" with minute "45" yields
                // "-05:45".
                timeOrOffset.Append(_offsetDisplayToJsonDict[SelectedHour]);
            }

            timeOrOffset.Append(":" + SelectedMinute);

            return timeOrOffset.ToString();
        }

        /// <summary>
        /// The color handlers test for exactly this pairing of number 255 with target type Group to
        /// send the all-lights intent, so both fields must be set together.
        /// </summary>
        internal void AllLightsSelection()
        { 

            ScheduleEvent.GroupOrThemeNumber = 255;
            ScheduleEvent.EventTargetType = ScheduleEventTargetType.Group;
            ScheduleEvent.ColorNumber = 0;
            ScheduleEvent.EventColor = null;
            ScheduleEvent.Intensity = 50;
            ScheduleEvent.GroupOrThemeName = null;

            RaisePropertyChanged(nameof(ScheduleEvent));
        }

        /// <summary>
        /// Sends the current theme index only when the event targets a theme, and null otherwise,
        /// so a group number is never sent as a theme index. The navigation task is not awaited.
        /// </summary>
        internal void NavigateToThemesSelection()
        {

            int? themeIndex = null;

            if (ScheduleEvent.EventTargetType == ScheduleEventTargetType.Theme) themeIndex = ScheduleEvent.GroupOrThemeNumber;

            var navParams = new NavigationParameters
            {
                {"themeIndex", themeIndex }
            };

            NavigationService.TestableNavigateAsyncByString("SelectThemeForScheduleEventPage", navParams);

        }

        /// <summary>
        /// Sends the current group number only when the event targets a group, and null otherwise;
        /// the navigation task is not awaited.
        /// </summary>
        internal void NavigateToGroupSelection()
        {

            int? groupNumber = null;

            if (ScheduleEvent.EventTargetType == ScheduleEventTargetType.Group) groupNumber = ScheduleEvent.GroupOrThemeNumber;

            var navParams = new NavigationParameters
            {
                {"groupIndex", groupNumber }
            };

            NavigationService.TestableNavigateAsyncByString("SelectGroupForScheduleEventPage", navParams);

        }

        /// <summary>
        /// Loads controller groups first when none are cached, then looks up the group whose number
        /// equals the event's target number. A match is sent as "group"; otherwise the 255/Group
        /// target sends the all-lights intent. A returned "selectedVeldafenColor" is applied in
        /// OnNavigatingTo.
        /// </summary>
        private async void NavigateToSelectColor()
        {
            

            if (_sessionData.ControllerGroups == null || _sessionData.ControllerGroups.Count == 0)
            { 
                await _sessionData.GetGroupsForUseInAppAsync();
            }

            INavigationParameters navParams = new NavigationParameters();
            // The lookup compares numbers only, not the event's target type.
            var selectedGroup = _sessionData?.ControllerGroups.FirstOrDefault(g => g.GroupNumberInt == ScheduleEvent?.GroupOrThemeNumber);
            if (selectedGroup != null)
            {
                navParams.Add("group", selectedGroup);
            }
            else if (ScheduleEvent.GroupOrThemeNumber == 255 && ScheduleEvent.EventTargetType == ScheduleEventTargetType.Group)
            {
                navParams.Add("userIntent", "selectColorForAllLightsEvents");
            }

            // A new event is not in Schedule until saved, so when creating it is sent explicitly.
            if (string.Equals(UserIntent, "creatingNewScheduleEvent")) navParams.Add("scheduleEvent", ScheduleEvent);

            navParams.Add("NavigatingFromScheduleEvent", "");
            navParams.Add("schedule", Schedule);
            navParams.Add("selectedVeldafenColor", ScheduleEvent.EventColor);

            await NavigationService.TestableNavigateAsyncByString("NewSelectColorPage", navParams);
        }

        /// <summary>
        /// Like NavigateToGroupSelection but also passes Schedule and opens the New selection page;
        /// the navigation task is not awaited.
        /// </summary>
        internal void NewNavigateToGroupSelection() 
        {
            int? groupIndex = null;

            if (ScheduleEvent.EventTargetType == ScheduleEventTargetType.Group)
                groupIndex = ScheduleEvent.GroupOrThemeNumber;

            var navParams = new NavigationParameters
            {
                { "groupIndex", groupIndex },
                { "schedule", Schedule}
                
            };


            
            
            
            
        NavigationService.TestableNavigateAsyncByString("NewSelectGroupForScheduleEventPage", navParams);

    }
        #endregion

        #region -- Event Handlers --

        /// <summary>
        /// Uses the same group lookup as NavigateToSelectColor, but sends the current color only in
        /// the all-lights case and passes no schedule or event.
        /// </summary>
        private async void OnColorButtonTapped()
        {

            if (_sessionData.ControllerGroups == null || _sessionData.ControllerGroups.Count == 0)
            {
                await _sessionData.GetGroupsForUseInAppAsync();
            }

            INavigationParameters navParams = new NavigationParameters();
            var selectedGroup = _sessionData?.ControllerGroups.FirstOrDefault(g => g.GroupNumberInt == ScheduleEvent?.GroupOrThemeNumber);
            if (selectedGroup != null)
            {
                navParams.Add("group", selectedGroup);
            }
            else if (ScheduleEvent.GroupOrThemeNumber == 255 && ScheduleEvent.EventTargetType == ScheduleEventTargetType.Group)
            {
                navParams.Add("userIntent", "selectColorForAllLightsEvents");
                navParams.Add("selectedVeldafenColor", ScheduleEvent.EventColor);
            }

            await NavigationService.TestableNavigateAsyncByString("SelectColorPage", navParams);
        }

        /// <summary>
        /// Goes back without restoring OriginalScheduleEvent or clearing IsSelected.
        /// </summary>
        private async void OnCancelNewScheduleEventTapped()
        {
            await NavigationService.TestableGoBackAsyncWithParams(null);
        }

        /// <summary>
        /// Swaps every event flagged IsSelected for OriginalScheduleEvent and clears the flag, then
        /// returns to the schedule details with the schedule. With a new event and nothing flagged,
        /// the loop changes nothing.
        /// </summary>
        private async void NewOnCancelNewScheduleEventTapped()
        {
            for (int i = 0; i < Schedule.ScheduleEvents.Count; i++)
            {
                if (Schedule.ScheduleEvents[i].IsSelected)
                {
                    Schedule.ScheduleEvents[i] = OriginalScheduleEvent;
                    Schedule.ScheduleEvents[i].IsSelected = false;
                }
            }

            var navParams = new NavigationParameters
            {
                {"schedule", Schedule },
                {"SaveScheduleEvent", "" }
            };




            await NavigationService.TestableNavigateAsyncByString(
                "NewScheduleDetailsPage",
                navParams);
        }

        /// <summary>
        /// Removes the first event flagged IsSelected and then sends the whole schedule through
        /// AddOrEditScheduleOnAllControllersAsync; with nothing flagged, nothing is removed or
        /// sent.
        /// </summary>
        private async Task DeleteCurrentScheduleEvent()
        {
            var eventInSchedule = Schedule.ScheduleEvents.FirstOrDefault(s => s.IsSelected);

            if (eventInSchedule != null)
            { 
                Schedule.ScheduleEvents.Remove(eventInSchedule);
                await _sessionData.AddOrEditScheduleOnAllControllersAsync(Schedule);
            }
            

        }

        /// <summary>
        /// Groups and themes navigate away, all lights rewrites the event at once, and cancel does
        /// nothing.
        /// </summary>
        private async void OnGroupOrThemeButtonTapped()
        {
            var selectGroupButton = ActionSheetButton.CreateButton(AppStrings.GROUPS, NavigateToGroupSelection);
            var selectThemeButton = ActionSheetButton.CreateButton(AppStrings.THEMES, NavigateToThemesSelection);
            var selectAllLightsButton =
                ActionSheetButton.CreateButton(AppStrings.ALL_LIGHTS, AllLightsSelection);
            var selectCancelButton = ActionSheetButton.CreateButton(AppResources.Generic_DialogBox_Cancel, () => { });

            await _pageDialogService.DisplayActionSheetAsync(AppStrings.SELECT, selectGroupButton, selectThemeButton, selectAllLightsButton, selectCancelButton);

        }

        /// <summary>
        /// Hands the event object itself to the occurs-at page, adding
        /// "UpdateScheduleEventDirectly" when creating; a returned "eventOccurence" is applied in
        /// OnNavigatingTo.
        /// </summary>
        private async void OnEventOccursAtButtonTapped()
        {
            var navParams = new NavigationParameters
            {
                {"schedule", Schedule },
                {"scheduleEvent", ScheduleEvent }
            };


            if (string.Equals(UserIntent, "creatingNewScheduleEvent")) navParams.Add("UpdateScheduleEventDirectly", true);


            await NavigationService.TestableNavigateAsyncByString("AddEditScheduleEventOccursAtPage", navParams);

        }

        /// <summary>
        /// Passes the schedule and the event object itself to the lighting effects page.
        /// </summary>
        private async void OnLightingEffectButtonTapped()
        {
            var navParams = new NavigationParameters
            {
                {"schedule", Schedule},
                {"scheduleEvent", ScheduleEvent}
            };

            await NavigationService.TestableNavigateAsyncByString(
                "NewLightingEffectsOptionsPage", navParams);
        }

        /// <summary>
        /// Same theme-index rule as NavigateToThemesSelection, but also passes Schedule; the
        /// navigation task is not awaited.
        /// </summary>
        internal void NavigateToNewThemesSelection()
        {
            int? themeIndex = null;

            if (ScheduleEvent.EventTargetType == ScheduleEventTargetType.Theme)
                themeIndex = ScheduleEvent.GroupOrThemeNumber;

            var navParams = new NavigationParameters
            {
                {"schedule", Schedule },
                {"themeIndex", themeIndex }
            };

            NavigationService.TestableNavigateAsyncByString("NewSelectThemeForScheduleEventPage", navParams);
        }

        /// <summary>
        /// Deletion is refused with an alert when the schedule holds one event or none, so the last
        /// event cannot be removed here. After confirmation, the busy overlay covers the controller
        /// update and then the page goes back.
        /// </summary>
        private async void OnDeleteScheduleEventTapped()
        {
            if (Schedule.ScheduleEvents.Count > 1)
            {
                var userConfirmed = await _pageDialogService.DisplayAlertAsync(AppStrings.DELETE_SCHEDULE_EVENT_CONFIRMATION_TITLE, AppStrings.DELETE_SCHEDULE_EVENT_CONFIRMATION_MESSAGE, AppStrings.OK_BUTTON_TEXT, AppResources.Generic_DialogBox_Cancel);

                if (!userConfirmed)
                {
                    return;
                }
                
                ModalBusyText = AppStrings.DELETING_TEXT;
                IsBusy = true;
                
                await DeleteCurrentScheduleEvent();

                IsBusy = false;
                await NavigationService.TestableGoBackAsyncWithParams(null);
            }
            else
            {
                await _pageDialogService.DisplayAlertAsync(
                    AppResources.AddEditScheduleEventPage_UnableToDelete_Text,
                    AppResources.AddEditScheuldeEventPage_UnableToDeleteMessage_Text,
                    AppResources.Generic_DialogBox_Cancel);
            }
        }

        
        /// <summary>
        /// Same flow as OnDeleteScheduleEventTapped, differing only in the dialog texts and the
        /// confirm button label.
        /// </summary>
        private async void OnNewDeleteScheduleEventTapped()
        {
            if (Schedule.ScheduleEvents.Count > 1)
            {
                var userConfirmed = await _pageDialogService.DisplayAlertAsync(AppResources.AppStrings_DELETE_SCHEDULE_EVENT_CONFIRMATION_TITLE_QUESTION, AppResources.AppStrings_NEW_DELETE_SCHEDULE_EVENT_CONFIRMATION_MESSAGE, AppStrings.DELETE_SCHEDULE_EVENT_CONFIRMATION_TITLE, AppResources.Generic_DialogBox_Cancel);

                if (!userConfirmed)
                {
                    return;
                }
                
                ModalBusyText = AppStrings.DELETING_TEXT;
                IsBusy = true;
                
                await DeleteCurrentScheduleEvent();

                IsBusy = false;
                await NavigationService.TestableGoBackAsyncWithParams(null);
            }
            else
            {
                await _pageDialogService.DisplayAlertAsync(
                    AppResources.AddEditScheduleEventPage_UnableToDelete_Text,
                    AppResources.AddEditScheuldeEventPage_UnableToDeleteMessage_Text,
                    AppResources.Generic_DialogBox_Cancel);
            }
        }


        #endregion

        #region -- Utility/Helpers --
        /// <summary>
        /// Fills the fixed picker sources; HourList stays empty until an event type is selected.
        /// </summary>
        private void InitializeViewModel()
        {
            EventTypeList = new ObservableCollection<string>{ScheduleEventType.Time.ToString(), ScheduleEventType.Sunrise.ToString(), ScheduleEventType.Sunset.ToString()};
            MinuteList = new ObservableCollection<string>{"00", "15", "30", "45"};
            AmPmList = new ObservableCollection<string>{"AM", "PM"};
            ThemeOnOffList = new ObservableCollection<string>
            {
                AppResources.AddEditScheduleEventPage_On_Text,
                AppResources.AddEditScheduleEventPage_Off_Text
            };
        }

        /// <summary>
        /// Clock time lists hours 1 to 12, while sunrise and sunset list signed offsets from -8 to
        /// +8. If the type equals the event's current type, the hour pickers are left for the
        /// caller; otherwise the event's type is switched and the hour reset to 12 AM or +0, with
        /// the minute untouched.
        /// </summary>
        private void UpdateUiForEventType(string selectedEventType)
        {
            if (string.IsNullOrWhiteSpace(selectedEventType)) { return; }

            HourList.Clear();

            ObservableCollection<string> hourList;

            if (string.Equals(selectedEventType, ScheduleEventType.Time.ToString()))
            {
                hourList = new ObservableCollection<string>(_hourStringToIntDict.Keys);
                TimeOrOffsetLabelText = AppStrings.TIME_OR_OFFSET_LABEL_TIME + " (HH:MM)";
            }
            else
            {
                hourList = new ObservableCollection<string>(_offsetDisplayToJsonDict.Keys);
                TimeOrOffsetLabelText = AppStrings.TIME_OR_OFFSET_LABEL_OFFSET + " (HH:MM)";
            }

            foreach (var hour in hourList)
            {
                HourList.Add(hour);
            }

            if (selectedEventType == ScheduleEvent.EventType.ToString()) return;

            if (selectedEventType == ScheduleEventType.Time.ToString())
            {
                ScheduleEvent.EventType = ScheduleEventType.Time;
                SelectedHour = "12";
                SelectedAmPmValue = "AM";
            }
            else
            {
                // Any type name other than Time or Sunset is treated as Sunrise.
                ScheduleEvent.EventType = (selectedEventType == ScheduleEventType.Sunset.ToString())
                    ? ScheduleEventType.Sunset
                    : ScheduleEventType.Sunrise;

                SelectedHour = "+0";
            }
        }

        /// <summary>
        /// Validation and saving both run inside the try, so a thrown exception, such as a failed
        /// hour parse, ends in the error handler's popup.
        /// </summary>
        private async void OnSave()
        {
            try
            {
                if (await CanSave())
                {
                    await SaveScheduleEventAndGoBack();
                }
            }
            catch (Exception ex)
            {
                await _errorHandler.TrackAndShowPopUpFor(ex);
            }
        }

        /// <summary>
        /// Same as OnSave but finishes on the schedule details page instead of going back.
        /// </summary>
        private async void NewOnSave()
        {
            try
            {
                if (await CanSave())
                {
                    await NewSaveScheduleEventAndNavigateToScheduleDetails();
                }
            }
            catch (Exception ex)
            {
                await _errorHandler.TrackAndShowPopUpFor(ex);
            }
        }

        /// <summary>
        /// Offsets from -7 to +7 hours pass with any minute, and ±8 passes only with minute "00",
        /// so "+8" with "15" shows the invalid-offset alert and returns false. An hour that does
        /// not parse returns false without an alert; "-0" and "+0" both parse to 0.
        /// </summary>
        private async Task<bool> ValidateOffset()
        {
            bool offsetIsValid = false;
            int offsetHours;
            if (!int.TryParse(SelectedHour, out offsetHours))
            {
                return false;
            }
            if (offsetHours < 8 && offsetHours > -8)
            {
                offsetIsValid = true;
            }
            else
            {
                int offsetMinutes;
                if (int.TryParse(SelectedMinute, out offsetMinutes) && offsetMinutes == 0 && Math.Abs(offsetHours) == 8)
                {
                    offsetIsValid = true;
                }
                else
                {
                    await _pageDialogService.DisplayAlertAsync(AppStrings.INVALID_SCHEDULE_EVENT_OFFSET_TITLE, AppStrings.INVALID_SCHEDULE_EVENT_OFFSET_MESSAGE, AppStrings.OK_BUTTON_TEXT);
                }
            }
            return offsetIsValid;
        }

        /// <summary>
        /// Writes the pickers into ScheduleEvent, then copies the edited values onto the event
        /// flagged IsSelected and clears its flag, or appends ScheduleEvent when none is flagged.
        /// Only the in-memory Schedule changes; nothing is sent to the controllers here.
        /// </summary>
        private async Task SaveScheduleEventAndGoBack()
        {
            ModalBusyText = AppStrings.SAVING_TEXT;
                IsBusy = true;

                ScheduleEvent = UpdateScheduleEventBasedOnUI();

                var sEvent = Schedule.ScheduleEvents.FirstOrDefault(s => s.IsSelected);

                if (sEvent != null)
                {
                    sEvent.EventType = ScheduleEvent.EventType;
                    sEvent.TimeOrOffset = ScheduleEvent.TimeOrOffset;
                    sEvent.Intensity = ScheduleEvent.Intensity;
                    sEvent.ColorNumber = ScheduleEvent.ColorNumber;
                    sEvent.EventColor = ScheduleEvent.EventColor;
                    sEvent.IsSelected = false;
                    sEvent.GroupOrThemeName = ScheduleEvent.GroupOrThemeName;
                }
                else
                {
                    Schedule.ScheduleEvents.Add(ScheduleEvent);
                }

                IsBusy = false;
                await NavigationService.TestableGoBackAsync();
        }

        /// <summary>
        /// Updates Schedule the same way as SaveScheduleEventAndGoBack, then opens the schedule
        /// details page with the schedule and a "SaveScheduleEvent" marker.
        /// </summary>
        private async Task NewSaveScheduleEventAndNavigateToScheduleDetails()
        {
            ModalBusyText = AppStrings.SAVING_TEXT;
            IsBusy = true;
            
            ScheduleEvent = UpdateScheduleEventBasedOnUI();

            var sEvent = Schedule.ScheduleEvents.FirstOrDefault(s => s.IsSelected);

            if (sEvent != null)
            {
                sEvent.EventType = ScheduleEvent.EventType;
                sEvent.TimeOrOffset = ScheduleEvent.TimeOrOffset;
                sEvent.Intensity = ScheduleEvent.Intensity;
                sEvent.ColorNumber = ScheduleEvent.ColorNumber;
                sEvent.EventColor = ScheduleEvent.EventColor;
                sEvent.IsSelected = false;
                sEvent.GroupOrThemeName = ScheduleEvent.GroupOrThemeName;
            }
            else
            {
                Schedule.ScheduleEvents.Add(ScheduleEvent);
            }

            IsBusy = false;

            var navParams = new NavigationParameters
            {
                {"schedule", Schedule },
                {"SaveScheduleEvent", "" }
            };


            await NavigationService.TestableNavigateAsyncByString(
                "NewScheduleDetailsPage",
                navParams);
        }
        /// <summary>
        /// GetTimeOrOffset runs first and reads the event's current type, which
        /// UpdateUiForEventType keeps in step with the picker. The type is then set by name, and
        /// any name other than Time or Sunrise, null included, becomes Sunset. Returns the same
        /// object it changed.
        /// </summary>
        private VeldafenScheduleEvent UpdateScheduleEventBasedOnUI()
        {
            ScheduleEvent.TimeOrOffset = GetTimeOrOffset();

            switch (SelectedEventType)
            {
                case nameof(ScheduleEventType.Time):
                    ScheduleEvent.EventType = ScheduleEventType.Time;
                    break;
                case nameof(ScheduleEventType.Sunrise):
                    ScheduleEvent.EventType = ScheduleEventType.Sunrise;
                    break;
                default:
                    ScheduleEvent.EventType = ScheduleEventType.Sunset;

                    break;
            }
            return ScheduleEvent;
        }

        /// <summary>
        /// Splits the event's stored hour back into picker values, choosing 12-hour clock or signed
        /// offset by event type.
        /// </summary>
        public void SetSelectedHourAndAmPmValue()
        {
            if (ScheduleEvent.EventType == ScheduleEventType.Time)
            {
                SetSelectedHourAndAmPmValueForTimeBasedEvent();
            }
            else
            {
                SetSelectedHourForOffsetBasedEvent();
            }
        }

        /// <summary>
        /// Converts 24-hour to 12-hour: 0 gives 12 AM, 9 gives 9 AM, 12 gives 12 PM, and 15 gives 3
        /// PM.
        /// </summary>
        private void SetSelectedHourAndAmPmValueForTimeBasedEvent()
        {
            int hour = ScheduleEvent.GetHourValueAsInt();

            if (hour >= 12)
            {
                if (hour > 12)
                {
                    hour -= 12;
                }

                SelectedAmPmValue = "PM";
            }
            else
            {
                if (ScheduleEvent.EventType == ScheduleEventType.Time && hour == 0)
                {
                    hour = 12;
                }

                SelectedAmPmValue = "AM";
            }

            SelectedHour = hour.ToString();
        }

        /// <summary>
        /// Rebuilds the display key used by _offsetDisplayToJsonDict: 3 gives "+3" and -5 gives
        /// "-5". Zero has no sign as an int, so the hour text from GetHourValue decides between
        /// "-0" and "+0".
        /// </summary>
        private void SetSelectedHourForOffsetBasedEvent()
        {
            int hour = ScheduleEvent.GetHourValueAsInt();

            if (hour > 0)
            {
                SelectedHour = $"+{hour}";
            }
            else if (hour == 0)
            {
                string hourVal = ScheduleEvent.GetHourValue();
                SelectedHour = hourVal.Contains("-")
                    ? $"-{hour}"
                    : $"+{hour}";
            }
            else
            {
                SelectedHour = hour.ToString();
            }
        }
        #endregion
    }
}
