/*
 * Backs a calendar page where the user edits the start and end dates and the exclusive flag of a
 * schedule ("program") through month and day pickers. OnNavigatingTo either takes one schedule
 * passed as a navigation parameter or loads the list from the session cache, fetching it when the
 * cache is empty. Tapping a schedule fills the pickers from its month-and-day strings and opens
 * the popup. A month setter rebuilds its day list and clamps the chosen day. The done handlers
 * validate the pickers and write "MM/dd" strings back into SelectedSchedule. They warn when an
 * exclusive schedule overlaps another exclusive one, then save and publish
 * ScheduleCalendarChangeEvent. SelectedSchedule is the shared state every handler reads or
 * mutates, so it must be set before any handler runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using static Veldafen.Services.Utilities;
using Veldafen.Views;
using Veldafen.Views.Resources.Languages;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace Veldafen.ViewModels
{
    /// <summary>
    /// IsBusy (from ICanBeBusy) is raised for the length of the done handlers and lowered before
    /// any alert they show.
    /// </summary>
    public class ScheduleCalendarPageViewModel : PageViewModelBase, ICanBeBusy
    {
        #region Fields
        /// <summary>
        /// Supplies the cached schedule list, the fallback fetch and the save call used by the done
        /// handlers.
        /// </summary>
        private readonly ISessionData _sessionData;
        private readonly IPageDialogService _pageDialogService;
        private ObservableCollection<string> _startMonthCollection;
        private ObservableCollection<string> _endMonthCollection;
        private string _startMonthSelected;
        /// <summary>
        /// Stays 0 until a day is picked or loaded; StartAndEndDatesArePopulated treats 0 as "not
        /// chosen".
        /// </summary>
        private int _startDaySelected;
        private string _endMonthSelected;
        private int _endDaySelected;
        private bool _isBusy;
        private bool _isExclusiveChecked;
        private ObservableCollection<VeldafenSchedule> _schedules;
        private bool _shouldShowEditDateRangePopup;
        private bool _shouldShowSpecialEventHelpBox;
        private string _popupTitleLabel;
        /// <summary>
        /// Holds an image file name, "checked.png" or "unchecked.png". OnDoneEditingDateRange reads
        /// exclusivity from this name, not from IsExclusiveChecked.
        /// </summary>
        private string _isExclusiveSelectedImage;
        #endregion

        #region Constructor
        public ScheduleCalendarPageViewModel(IEventAggregator eventAggregator, INavigationService navigationService, ISessionData sessionData, IPageDialogService pageDialogService)
                     : base(eventAggregator, navigationService)
        {
            _sessionData = sessionData;
            _pageDialogService = pageDialogService;

            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);
            BackButtonTappedCommand = new DelegateCommand(OnBackButtonTapped);
            CancelCalendarCommand = new DelegateCommand(OnCancelCalendarButtonTapped);
            // Tapping a list row passes the tapped schedule, which becomes SelectedSchedule.
            ListViewItemTappedCommand = new DelegateCommand<VeldafenSchedule>(OnListViewItemTapped);
            // Reopens the popup for whatever SelectedSchedule already holds, such as the schedule
            // passed in on navigation.
            NewListViewItemTappedCommand = new DelegateCommand(OnListViewItemTapped);
            // Pairs with the image-based exclusive toggle (IsExclusiveForSelectedScheduleCommand).
            DoneEditingDateRangeCommand = new DelegateCommand(OnDoneEditingDateRange);
            // Pairs with SelectSpecialEventCommand, which flips the model's IsExclusive directly,
            // and navigates back after saving.
            NewDoneEditingDateRangeCommand = new DelegateCommand(NewOnDoneEditingDateRange);
            IsExclusiveForSelectedScheduleCommand = new DelegateCommand(OnIsExclusiveTapped);
            ShowSpecialEventHelpBoxTappedCommand = new DelegateCommand(OnInfoButtonTapped);
            SelectSpecialEventCommand = new DelegateCommand(ToggleSpecialEvent);

            ShouldShowEditDateRangePopup = false;
            ShouldShowSpecialEventHelpBox = false;
            // Both month lists come from the dictionary's keys, so every month a picker offers is
            // one the setters' lookups can find. Each picker gets its own collection instance.
            StartMonthCollection = new ObservableCollection<string>(_monthAndItsDaysDict.Keys);
            EndMonthCollection = new ObservableCollection<string>(_monthAndItsDaysDict.Keys);
        }
        #endregion

        #region Properties

        public DelegateCommand BackButtonTappedCommand { get; }
        public DelegateCommand CancelCalendarCommand { get; }
        public DelegateCommand<VeldafenSchedule> ListViewItemTappedCommand { get; }
        public DelegateCommand NewListViewItemTappedCommand { get; }
        public DelegateCommand DoneEditingDateRangeCommand { get;}
        public DelegateCommand NewDoneEditingDateRangeCommand { get; }
        public DelegateCommand IsExclusiveForSelectedScheduleCommand { get; }
        public DelegateCommand OnPageAppearingCommand { get; }
        public DelegateCommand OnPageDisappearingCommand { get; }
        public DelegateCommand SelectSpecialEventCommand { get; }
        public DelegateCommand ShowSpecialEventHelpBoxTappedCommand { get; }

        public ObservableCollection<string> StartMonthCollection
        {
            get => _startMonthCollection;
            private set => SetProperty(ref _startMonthCollection, value);
        }

        public ObservableCollection<string> EndMonthCollection
        {
            get => _endMonthCollection;
            private set => SetProperty(ref _endMonthCollection, value);
        }

        public string StartMonthSelected
        {
            get => _startMonthSelected;
            set
            {
                // A null or blank month returns before the lookup. Any other name that is not a
                // dictionary key throws from the indexer.
                SetProperty(ref _startMonthSelected, value);
                if (string.IsNullOrWhiteSpace(StartMonthSelected)) return;
                int daysOfMonth = _monthAndItsDaysDict[StartMonthSelected];

                // The day is captured before the list is rebuilt and then clamped. For example,
                // day 31 with "Apr" chosen becomes 30, and with "Feb" becomes 28. A previous 0
                // stays 0.
                int previousDaySelected = StartDaySelected;

                StartDayCollection.Clear();
                for (int i = 1; i <= daysOfMonth; i++)
                {
                    StartDayCollection.Add(i);
                }

                StartDaySelected = Math.Min(daysOfMonth, previousDaySelected);

                // Raised even when the clamped value did not change, so a bound picker reselects
                // the day after its item list was cleared and refilled.
                RaisePropertyChanged(nameof(StartDaySelected));
            }
        }

        public int StartDaySelected
        {
            get => _startDaySelected;
            set => SetProperty(ref _startDaySelected, value);
        }

        public string EndMonthSelected
        {
            get => _endMonthSelected;
            set
            {
                SetProperty(ref _endMonthSelected, value);
                if (string.IsNullOrWhiteSpace(EndMonthSelected)) return;
                int daysOfMonth = _monthAndItsDaysDict[EndMonthSelected];

                // Same capture-and-clamp as the start month. For example, day 31 followed by "Sep"
                // gives 30.
                int previousDaySelected = EndDaySelected;

                EndDayCollection.Clear();
                for (int i = 1; i <= daysOfMonth; i++)
                {
                    EndDayCollection.Add(i);
                }

                EndDaySelected = Math.Min(daysOfMonth, previousDaySelected);

                // Forces the end-day picker to re-read its value after EndDayCollection was
                // rebuilt.
                RaisePropertyChanged(nameof(EndDaySelected));
            }
        }

        public int EndDaySelected
        {
            get => _endDaySelected;
            set => SetProperty(ref _endDaySelected, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public bool IsExclusiveChecked
        {
            get => _isExclusiveChecked;
            set => SetProperty(ref _isExclusiveChecked, value);
        }

        /// <summary>
        /// The list the overlap check compares against. It can be null when the page was opened
        /// with a single schedule, until NewOnDoneEditingDateRange loads it.
        /// </summary>
        public ObservableCollection<VeldafenSchedule> Schedules
        {
            get => _schedules;
            set => SetProperty(ref _schedules, value);
        }

        public bool ShouldShowEditDateRangePopup
        {
            get => _shouldShowEditDateRangePopup;
            set => SetProperty(ref _shouldShowEditDateRangePopup, value);
        }
        public bool ShouldShowSpecialEventHelpBox
        {
            get => _shouldShowSpecialEventHelpBox;
            set => SetProperty(ref _shouldShowSpecialEventHelpBox, value);
        }

        public string PopupTitleLabel
        {
            get => _popupTitleLabel;
            private set => SetProperty(ref _popupTitleLabel, value);
        }

        public string IsExclusiveSelectedImage
        {
            get => _isExclusiveSelectedImage;
            set => SetProperty(ref _isExclusiveSelectedImage, value);
        }

        #endregion

        #region Private Properties
        /// <summary>
        /// Three-letter English month names. The pickers, the "Mon d" strings split in
        /// InitializeMonthAndDayPickers and the en-US DateTime.Parse in UpdateScheduleDates all
        /// rely on them. February is fixed at 28 days, so day 29 cannot be picked.
        /// </summary>
        private readonly Dictionary<string, int> _monthAndItsDaysDict = new Dictionary<string, int>{
            {"Jan", 31 },
            {"Feb", 28 },
            {"Mar", 31 },
            {"Apr", 30 },
            {"May", 31 },
            {"Jun", 30 },
            {"Jul", 31 },
            {"Aug", 31 },
            {"Sep", 30 },
            {"Oct", 31 },
            {"Nov", 30 },
            {"Dec", 31 },
        };

        /// <summary>
        /// Filled only by the month setters. GetStartDay and GetEndDay search these lists, so a
        /// month must be set before its day.
        /// </summary>
        public ObservableCollection<int> StartDayCollection { get; } = new ObservableCollection<int>();
        public ObservableCollection<int> EndDayCollection { get; } = new ObservableCollection<int>();
        /// <summary>
        /// A public field rather than a property, so assigning it raises no change notification.
        /// </summary>
        public VeldafenSchedule SelectedSchedule;
        #endregion

        #region Overrides

        /// <summary>
        /// With a "schedule" parameter the page edits that one schedule, and Schedules is not
        /// loaded here. Without it, the list is loaded and its first entry becomes the selection.
        /// </summary>
        public override async void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            if (parameters.ContainsKey("schedule"))
            {
                SelectedSchedule = parameters.GetValue<VeldafenSchedule>("schedule");
                // Seeds the flag that ToggleSpecialEvent keeps in step with the model.
                IsExclusiveChecked = SelectedSchedule.IsExclusive;
                InitializeMonthAndDayPickers();
            }
            else
            {
                await RefreshSchedulesFromCacheOrControllers();
            }
        }
        #endregion

        #region HandlingUserInput
        
        /// <summary>
        /// The order matters. Dates and exclusivity are written into SelectedSchedule before the
        /// overlap check, which only runs for exclusive schedules. The overlap alert is only a
        /// warning: after it is dismissed, the save and the popup close still happen.
        /// </summary>
        internal async void OnDoneEditingDateRange()
        {
            IsBusy = true;
            if (!StartAndEndDatesArePopulated())
            {
                // Busy is cleared before the alert so the page is not left busy when validation
                // fails.
                IsBusy = false;
                await AlertUserWithPopUpWith(AppResources.ScheduleCalendarPageDialogBox_Title_Text, AppResources.ScheduleCalendarPageDialogBox_Message_Text);
                return;
            }
            UpdateScheduleDates();
            UpdateScheduleExclusivity();
            await AlertUserIfSchedulesOverlap();
            await UpdateScheduleWithChanges();
            CloseEditCalendarDialog();
            IsBusy = false;
        }

        /// <summary>
        /// Unlike OnDoneEditingDateRange, this does not read the checkbox image. Exclusivity is
        /// whatever ToggleSpecialEvent left on SelectedSchedule.
        /// </summary>
        internal async void NewOnDoneEditingDateRange()
        {
            IsBusy = true;
            if (!StartAndEndDatesArePopulated())
            {
                IsBusy = false;
                await AlertUserWithPopUpWith(AppResources.ScheduleCalendarPageDialogBox_Title_Text, AppResources.ScheduleCalendarPageDialogBox_Message_Text);
                return;
            }
            UpdateScheduleDates();
            // Loads the list first from the cache and then through the fetch, so the overlap check
            // has schedules to compare against when the page was opened with a single schedule.
            if (Schedules == null || !Schedules.Any())
            {
                Schedules = _sessionData.ControllerSchedules;
                if (Schedules == null || !Schedules.Any())
                {
                    Schedules = await _sessionData.GetScheduleListOrchestratorAsync();
                }
            }
            await AlertUserIfSchedulesOverlap();
            await UpdateScheduleWithChanges();
            CloseEditCalendarDialog();
            // Leaves the page after saving.
            await TestableGoBackAsyncWithParams.Invoke(NavigationService, null, true);
            IsBusy = false;
        }

        internal bool StartAndEndDatesArePopulated()
        {
            // All four must be set. A day of 0 also comes from GetStartDay or GetEndDay when a
            // loaded day is not in its day list.
            return !string.IsNullOrWhiteSpace(StartMonthSelected) &&
                       !string.IsNullOrWhiteSpace(EndMonthSelected) &&
                       StartDaySelected > 0 && EndDaySelected > 0;
        }

        /// <summary>
        /// Changes the dates of the stored schedule objects in place, not copies, so every
        /// exclusive schedule in Schedules keeps the year-projected dates afterwards. When
        /// SelectedSchedule is one of those objects, its own dates are projected in the same pass.
        /// With current year Y, a Nov 15 to Feb 10 range becomes Nov 15 Y to Feb 10 Y+1.
        /// </summary>
        internal List<VeldafenSchedule> GetOverlappingSchedules(VeldafenSchedule scheduleToCompare)
        {
            List<VeldafenSchedule> overlappingSchedules = new List<VeldafenSchedule>();
            if (Schedules == null || Schedules.Count == 0)
            {
                return overlappingSchedules;
            }

            // Only check for overlapping on programs that are set to Exclusive
            List<VeldafenSchedule> schedulesToCheck = Schedules.Where(s => s.IsExclusive).ToList();

            // Set each endDate/startDate to the current year.
            int currentYear = DateTime.Now.Year;
            foreach (VeldafenSchedule schedule in schedulesToCheck.Where(schedule => schedule.EndDateAsDateTime != null && schedule.StartDateAsDateTime != null))
            {
                schedule.EndDateAsDateTime = new DateTime(currentYear,
                                        schedule.EndDateAsDateTime.Value.Month,
                                        schedule.EndDateAsDateTime.Value.Day);
                schedule.StartDateAsDateTime = new DateTime(currentYear,
                                        schedule.StartDateAsDateTime.Value.Month,
                                        schedule.StartDateAsDateTime.Value.Day);

                // Case where date range should wrap around to next calendar year
                if (schedule.StartDateAsDateTime > schedule.EndDateAsDateTime)
                {
                    schedule.EndDateAsDateTime = schedule.EndDateAsDateTime.Value.AddYears(1);
                }
            }
            // A schedule is skipped when its ScheduleIndex matches the one being compared. Three
            // checks catch wrapped ranges. Example: A is Jan 5 to Jan 20 of Y and B is Dec 20 Y to
            // Jan 10 Y+1. These fail as-is, since Dec 20 Y is not before Jan 20 Y. Shifting A by a
            // year to Jan 5 to Jan 20 of Y+1 makes both conditions true, so B is reported.
            overlappingSchedules.AddRange(
            schedulesToCheck
                            .Where(schedule => schedule.ScheduleIndex != scheduleToCompare.ScheduleIndex &&
                            schedule.EndDateAsDateTime != null &&
                            schedule.StartDateAsDateTime != null)
                            .Where(schedule => RangesOverlap(scheduleToCompare.StartDateAsDateTime, scheduleToCompare.EndDateAsDateTime,
                                                             schedule.StartDateAsDateTime, schedule.EndDateAsDateTime) ||
                            RangesOverlap(scheduleToCompare.StartDateAsDateTime?.AddYears(1), scheduleToCompare.EndDateAsDateTime?.AddYears(1),
                                          schedule.StartDateAsDateTime, schedule.EndDateAsDateTime) ||
                            RangesOverlap(scheduleToCompare.StartDateAsDateTime, scheduleToCompare.EndDateAsDateTime,
                                          schedule.StartDateAsDateTime?.AddYears(1), schedule.EndDateAsDateTime?.AddYears(1))));

            return overlappingSchedules;
        }

        private static bool RangesOverlap(DateTime? startA, DateTime? endA, DateTime? startB, DateTime? endB)
        {
            // Strict comparisons, so a range ending on the day another starts is not an overlap. A
            // lifted comparison with any null operand yields false, so a schedule with missing
            // dates never overlaps.
            return startA < endB && startB < endA;
        }

        internal async void OnListViewItemTapped()
        {
            try
            {
                // Throws when SelectedSchedule is null, and the catch then shows the generic error
                // alert instead.
                PopupTitleLabel = "Program " + SelectedSchedule.ScheduleIndexLetter;
                InitializeIsExclusiveCheckbox();
                // Also throws on malformed date strings. Those are caught the same way.
                InitializeMonthAndDayPickers();
                ShouldShowEditDateRangePopup = true;
            }
            catch
            {
                await AlertUserWithPopUpWith(AppResources.Generic_Error_Text, AppResources.Generic_EnglishLanguageSupport_Text);
            }
        }

        internal async void OnListViewItemTapped(VeldafenSchedule scheduleTapped)
        {
            try
            {
                // Set first, so the popup title, checkbox and pickers all describe the tapped
                // schedule.
                SelectedSchedule = scheduleTapped;
                PopupTitleLabel = "Program " + SelectedSchedule.ScheduleIndexLetter;
                InitializeIsExclusiveCheckbox();
                InitializeMonthAndDayPickers();
                ShouldShowEditDateRangePopup = true;
            }
            catch
            {
                await AlertUserWithPopUpWith(AppResources.Generic_Error_Text, AppResources.Generic_EnglishLanguageSupport_Text);
            }
        }

        private void OnInfoButtonTapped()
        {
            // Each tap flips the help box between shown and hidden.
            ShouldShowSpecialEventHelpBox = !ShouldShowSpecialEventHelpBox;
        }
        #endregion

        #region PrivateMethods
        /// <summary>
        /// Subscriptions are tied to the page appearing and released when it disappears, so they
        /// are not kept while the page is hidden.
        /// </summary>
        private void OnPageAppearing()
        {
            SubscribeToEvents();
        }
        private void OnPageDisappearing()
        {
            UnsubscribeFromEvents();
        }

        private void UpdateScheduleDates()
        {
            // Builds text such as "Apr 30" and parses it with en-US rules. With no year given,
            // Parse uses the current year. The clamped day and the 28-day February keep the day
            // valid for the month.
            DateTime startAsDateTime = DateTime.Parse($"{StartMonthSelected} {StartDaySelected}",Locale.UnitedStatesEnglishCulture);
            DateTime endAsDateTime = DateTime.Parse($"{EndMonthSelected} {EndDaySelected}", Locale.UnitedStatesEnglishCulture);
            // Stored as month/day only, for example "04/30". The year from Parse is dropped.
            SelectedSchedule.StartDateString = startAsDateTime.ToString("MM/dd", Locale.UnitedStatesEnglishCulture);
            SelectedSchedule.EndDateString = endAsDateTime.ToString("MM/dd", Locale.UnitedStatesEnglishCulture);
        }

        private void UpdateScheduleExclusivity()
        {
            // Any image name other than "checked.png" means not exclusive.
            SelectedSchedule.IsExclusive = IsExclusiveSelectedImage == "checked.png";
        }

        private async Task AlertUserIfSchedulesOverlap()
        {
            // Non-exclusive schedules are never checked or warned about.
            if (SelectedSchedule.IsExclusive)
            {
                List<VeldafenSchedule> overlappingSchedules = GetOverlappingSchedules(SelectedSchedule);
                if (overlappingSchedules != null && overlappingSchedules.Count > 0)
                {
                    // The message is the base text followed by one line per overlapping program,
                    // each formatted with its letter.
                    var stringBuilderForOverlappingSchedules = new System.Text.StringBuilder(AppStrings.OVERLAPPING_EXCLUSIVE_PROGRAMS_MESSAGE_BASE);
                    stringBuilderForOverlappingSchedules.AppendLine();
                    foreach (VeldafenSchedule schedule in overlappingSchedules)
                    {
                        stringBuilderForOverlappingSchedules.AppendLine(string.Format(AppResources.Generic_Program_Text, schedule.ScheduleIndexLetter));
                    }
                    // Cleared here as well because this alert appears in the middle of a done
                    // handler that later sets IsBusy again.
                    IsBusy = false;
                    await AlertUserWithPopUpWith(AppStrings.OVERLAPPING_EXCLUSIVE_PROGRAMS_TITLE, stringBuilderForOverlappingSchedules.ToString());
                }
            }
        }

        private void CloseEditCalendarDialog()
        {
            ShouldShowEditDateRangePopup = false;
        }

        private async Task UpdateScheduleWithChanges()
        {
            // The edited object is both saved and published as the payload, so subscribers receive
            // the same instance.
            await _sessionData.AddOrEditScheduleOnAllControllersAsync(SelectedSchedule);
            EventAggregator.GetEvent<ScheduleCalendarChangeEvent>().Publish(SelectedSchedule);
        }

        private async Task AlertUserWithPopUpWith(string popUpTitle, string popUpMessage)
        {
            await _pageDialogService.DisplayAlertAsync(popUpTitle, popUpMessage, AppResources.Generic_OK_Button);
        }

        private void InitializeIsExclusiveCheckbox()
        {
            // Reset to unchecked first, so a schedule that is not exclusive never keeps the
            // previous schedule's checked image.
            IsExclusiveSelectedImage = "unchecked.png";
            if (SelectedSchedule.IsExclusive)
            {
                IsExclusiveSelectedImage = "checked.png";
            }
        }

        private void InitializeMonthAndDayPickers()
        {
            // Expects "Mon d" text, for example "Apr 30". The month token must be a dictionary
            // key, and text without a space throws when index 1 is read.
            string[] startAsMonthAndDay = SelectedSchedule.StartDateCalendarMonthAndDay.Split(' ');
            string[] endAsMonthAndDay = SelectedSchedule.EndDateCalendarMonthAndDay.Split(' ');
            // Months are set before days because their setters rebuild the day lists that
            // GetStartDay and GetEndDay search.
            StartMonthSelected = startAsMonthAndDay[0];
            EndMonthSelected = endAsMonthAndDay[0];

            StartDaySelected = GetStartDay(startAsMonthAndDay[1]);
            EndDaySelected = GetEndDay(endAsMonthAndDay[1]);
            EnsureDayPickerValuesRefreshedInUi();
        }

        private int GetStartDay(string startDate)
        {
            int startDateAsInt = int.Parse(startDate);
            // Returns 0 when the day is not in the rebuilt list, which later fails
            // StartAndEndDatesArePopulated. Non-numeric text throws from int.Parse.
            return StartDayCollection.FirstOrDefault(d => d == startDateAsInt);
        }

        private int GetEndDay(string endDate)
        {
            int endDateAsInt = int.Parse(endDate);
            return EndDayCollection.FirstOrDefault(d => d == endDateAsInt);
        }

        private void EnsureDayPickerValuesRefreshedInUi()
        {
            // Re-raised because a day picker's selection can be lost when its item source was
            // refilled before the value was set.
            RaisePropertyChanged(nameof(StartDaySelected));
            RaisePropertyChanged(nameof(EndDaySelected));
        }
        #endregion

        #region CommandResponders

        // Back button on the UI
        private async void OnBackButtonTapped()
        {
            // Differs from cancel only in the boolean passed to the navigation helper.
            await TestableGoBackAsyncWithParams.Invoke(NavigationService, null, false);
        }

        private async void OnCancelCalendarButtonTapped()
        {
            await TestableGoBackAsyncWithParams.Invoke(NavigationService, null, true);
        }

        private void OnIsExclusiveTapped()
        {
            // Any value other than "unchecked.png", including null on first use, becomes
            // "checked.png".
            IsExclusiveSelectedImage = IsExclusiveSelectedImage == "unchecked.png" ? "checked.png" : "unchecked.png";
        }

        private void ToggleSpecialEvent()
        {
            // Changes the model at once, before any save, and mirrors it into IsExclusiveChecked.
            // The checkbox image is left untouched.
            SelectedSchedule.IsExclusive = !SelectedSchedule.IsExclusive;
            IsExclusiveChecked = SelectedSchedule.IsExclusive;
        }
        #endregion

        #region DataMethods
        /// <summary>
        /// Refresh the program start/end dates that are shown in the UI.
        /// If our cached controller data is empty, reload it.
        /// </summary>
        private async Task RefreshSchedulesFromCacheOrControllers()
        {
            // The cached list is used first. The fetch runs only when the cache is null or empty.
            ObservableCollection<VeldafenSchedule> cachedSchedules = _sessionData.ControllerSchedules;
            if (cachedSchedules == null || !cachedSchedules.Any())
            {
                cachedSchedules = await _sessionData.GetScheduleListOrchestratorAsync();
            }

            // Only schedules that have events are shown. The new collection holds the same
            // schedule objects, so edits reach the cached items.
            var schedulesToDisplay = cachedSchedules.Where(s => s.ScheduleEvents != null && s.ScheduleEvents.Count > 0);
            Schedules = new ObservableCollection<VeldafenSchedule>(schedulesToDisplay);
            // With nothing to show, SelectedSchedule and the pickers are left as they were.
            if (Schedules.Count == 0) return;
            // Preselects the first shown schedule and fills the pickers from it.
            SelectedSchedule = Schedules[0];
            InitializeMonthAndDayPickers();
        }
        #endregion
    }
}
