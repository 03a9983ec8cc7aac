/*
 * Holds one schedule program as a bindable model that is read from and written to JSON through the
 * Newtonsoft settings in JsonConverterForVeldafenSchedule. The date range is stored twice, as
 * strings and as parsed nullable dates. Each string setter parses into its date field, and each
 * date setter writes the string back in MM/dd form, so the two stay in step without calling each
 * other's setter. The date, exclusivity and day setters call
 * RaiseCalculatedPropertyChangeNotifications so that bound views refresh the derived labels.
 * Static helpers compare, clone and copy schedules, and they reach into VeldafenScheduleEvent for
 * the event list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Veldafen.Services;
using Veldafen.Services.Constants;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace Veldafen.Models
{
    /// <summary>
    /// Bindable model for one program. It derives from Prism's BindableBase, whose SetProperty
    /// stores a value and raises PropertyChanged only when the value differs.
    /// </summary>
    public class VeldafenSchedule : BindableBase
    {
        private const string DAY_SEPARATOR = ", ";
        /// <summary>
        /// A valid DaysOnOrOff list holds exactly this many entries, and a sum equal to it means
        /// every day is on.
        /// </summary>
        private const int VALID_NUMBER_OF_DAYS_IN_WEEK = 7;
        /// <summary>
        /// Value of a DaysOnOrOff entry that marks its day as active; 0 marks it inactive.
        /// </summary>
        private const int DAY_IS_TOGGLED_ON = 1;

        private int _scheduleIndex;
        private string _startDateString;
        private string _endDateString;
        private bool _isExclusive;
        private List<int> _daysOnOrOff;

        private ObservableCollection<VeldafenScheduleEvent> _scheduleEvents;

        /// <summary>
        /// Parsed forms of the date strings. They are null when the string could not be parsed,
        /// such as the "none" the constructor sets.
        /// </summary>
        private DateTime? _startDateAsDateTime;
        private DateTime? _endDateAsDateTime;

        #region Json Settings

        /// <summary>
        /// Serialized under the JSON name "Program". It shares _scheduleIndex with ProgramIndex, so
        /// setting either one changes both.
        /// </summary>
        [JsonProperty("Program")]
        public int ScheduleIndex
        {
            get => _scheduleIndex;
            set => SetProperty(ref _scheduleIndex, value);
        }

        /// <summary>
        /// Alias over the same backing field as ScheduleIndex. ShouldSerializeProgramIndex returns
        /// false, so it is left out when writing JSON and the index is written only as "Program".
        /// </summary>
        public int ProgramIndex
        {
            get => _scheduleIndex;
            set => SetProperty(ref _scheduleIndex, value);
        }

        [JsonIgnore]
        public string ScheduleIndexLetter => Utilities.ConvertIndexToLetter(ScheduleIndex);

        [JsonProperty("StartDate")]
        public string StartDateString
        {
            get => _startDateString;
            set
            {
                // The raw text is stored first, and parsing then uses US English rules. A text
                // like "03/05" reads as month/day, with the current year filled in because none is
                // given.
                SetProperty(ref _startDateString, value);
                var startDateSuccess = DateTime.TryParse(StartDateString, Locale.UnitedStatesEnglishCulture, System.Globalization.DateTimeStyles.None, out var startDateAsValue);
                if (startDateSuccess)
                {
                    _startDateAsDateTime = startDateAsValue;
                }
                else
                {
                    // Unparseable text, including "none", clears the date instead of keeping the
                    // old one, so DateRangeString and the calendar labels fall back to Jan 1 and
                    // Dec 31.
                    _startDateAsDateTime = null;
                }
                // Runs unconditionally, so the derived labels are re-raised even when SetProperty
                // found the value unchanged.
                RaiseCalculatedPropertyChangeNotifications();
            }
        }

        [JsonProperty("EndDate")]
        public string EndDateString
        {
            get => _endDateString;
            set
            {
                // Same parse as StartDateString: US English culture, and a failed parse leaves
                // _endDateAsDateTime null.
                SetProperty(ref _endDateString, value);
                var endDateSuccess = DateTime.TryParse(EndDateString, Locale.UnitedStatesEnglishCulture, System.Globalization.DateTimeStyles.None, out var endDateAsValue);
                if (endDateSuccess)
                {
                    _endDateAsDateTime = endDateAsValue;
                }
                else
                {
                    _endDateAsDateTime = null;
                }
                RaiseCalculatedPropertyChangeNotifications();
            }
        }

        [JsonIgnore]
        public string DateRangeString
        {
            get
            {
                // Only exclusive schedules show a range; all others get an empty label.
                if (!IsExclusive)
                {
                    return string.Empty;
                }
                else
                {
                    // Missing dates fall back to the whole current year. For example, start
                    // "03/05" with no end gives "Mar 5 - Dec 31", then a newline and
                    // AppStrings.SPECIAL_EVENT.
                    var startDateAsValue = StartDateAsDateTime ?? new DateTime(DateTime.Now.Year, 1, 1);
                    var endDateAsValue = EndDateAsDateTime ?? new DateTime(DateTime.Now.Year, 12, 31);
                    return AbbreviatedMonthAndDay(startDateAsValue) + " - " + AbbreviatedMonthAndDay(endDateAsValue) + "\n" + AppStrings.SPECIAL_EVENT;
                }
            }
        }

        [JsonIgnore]
        public string StartDateCalendarMonthAndDay
        {
            get
            {
                // Starts as "Jan 1" (the first three letters of the US English month name plus day
                // 1) and is replaced only when a start date has parsed.
                var dateAsString = GenerateFirstDayOfTheYearString();
                if (StartDateAsDateTime != null)
                {
                    dateAsString = AbbreviatedMonthAndDay((DateTime)StartDateAsDateTime);
                }

                return dateAsString;
            }
        }

        private static string GenerateFirstDayOfTheYearString()
        {
            return $"{Locale.UnitedStatesEnglishDateTimeFormat.GetMonthName(1).Substring(0, 3)} 1";
        }

        [JsonIgnore]
        public string EndDateCalendarMonthAndDay
        {
            get
            {
                // Starts as "Dec 31" and is replaced only when an end date has parsed.
                var dateAsString = GenerateLastDayOfTheYearString();
                if (EndDateAsDateTime != null)
                {
                    dateAsString = AbbreviatedMonthAndDay((DateTime)EndDateAsDateTime);
                }

                return dateAsString;
            }
        }

        private static string GenerateLastDayOfTheYearString()
        {
            return $"{Locale.UnitedStatesEnglishDateTimeFormat.GetMonthName(12).Substring(0, 3)} 31";
        }

        [JsonProperty("Exclusive")]
        [JsonConverter(typeof(BoolConverter))]
        public bool IsExclusive
        {
            get => _isExclusive;
            set
            {
                // Exclusivity decides whether DateRangeString is empty, so the derived labels are
                // re-raised.
                SetProperty(ref _isExclusive, value);
                RaiseCalculatedPropertyChangeNotifications();
            }
        }

        [JsonProperty("Days")]
        public List<int> DaysOnOrOff
        {
            get => _daysOnOrOff;
            set
            {
                // The list is held by reference. Changing its entries in place raises no
                // notification; only assigning a new list does.
                SetProperty(ref _daysOnOrOff, value);
                RaiseCalculatedPropertyChangeNotifications();
            }
        }

        /// <summary>
        /// Both day labels come from GetDaysOnOrOffAsString; see that method for the empty,
        /// all-days and invalid cases.
        /// </summary>
        [JsonIgnore]
        public string DaysOnOrOffByFullName => GetDaysOnOrOffAsString(false);

        [JsonIgnore]
        public string DaysOnOrOffByAbbreviatedName => GetDaysOnOrOffAsString(true);

        [JsonIgnore]
        public string FirstEntryTimeOrOffset
        {
            get
            {
                // An absent or empty event list gives an empty label instead of throwing.
                if (ScheduleEvents != null && ScheduleEvents.Count >= 1)
                {
                    return ScheduleEvents[0].TimeOrOffsetString;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Written as "Entries" beside the event list. It has no setter, so it is output only and
        /// is not read back from JSON.
        /// </summary>
        [JsonProperty("Entries")]
        public int EventsCount
        {
            get => ScheduleEvents.Count;
        }

        [JsonProperty("Schedule")]
        public ObservableCollection<VeldafenScheduleEvent> ScheduleEvents
        {
            get => _scheduleEvents;
            set => SetProperty(ref _scheduleEvents, value);
        }

        #endregion Json Settings

        #region Non-Json Settings

        [JsonIgnore]
        public DateTime? StartDateAsDateTime
        {
            get => _startDateAsDateTime;
            set
            {
                SetProperty(ref _startDateAsDateTime, value);
                // Writes the backing string directly instead of going through StartDateString,
                // which would parse it again. MM/dd drops the year, so 5 March becomes "03/05". No
                // change notification is raised for StartDateString itself.
                _startDateString = _startDateAsDateTime.HasValue ? _startDateAsDateTime.Value.ToString("MM/dd", Locale.UnitedStatesEnglishCulture) : string.Empty;
                RaiseCalculatedPropertyChangeNotifications();
            }
        }

        [JsonIgnore]
        public DateTime? EndDateAsDateTime
        {
            get => _endDateAsDateTime;
            set
            {
                SetProperty(ref _endDateAsDateTime, value);
                // Mirror of StartDateAsDateTime for the end date, with the same MM/dd write-back.
                _endDateString = _endDateAsDateTime.HasValue ? _endDateAsDateTime.Value.ToString("MM/dd", Locale.UnitedStatesEnglishCulture) : string.Empty;
                RaiseCalculatedPropertyChangeNotifications();
            }
        }

        #endregion Non-Json Settings

        #region Constructor(s)

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public VeldafenSchedule()
        {
            // The event and day lists start empty rather than null so that counts and LINQ calls
            // work. An empty day list makes the day labels show AppStrings.CREATE_SCHEDULE, and
            // "none" fails to parse, so both dates start null.
            ScheduleEvents = new ObservableCollection<VeldafenScheduleEvent>();
            StartDateString = "none";
            EndDateString = "none";
            DaysOnOrOff = new List<int>();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Reading and writing share one configuration from
        /// JsonConverterForVeldafenSchedule.Settings.
        /// </summary>
        public static VeldafenSchedule FromJson(string json) => JsonConvert.DeserializeObject<VeldafenSchedule>(json, JsonConverterForVeldafenSchedule.Settings);

        public static string ToJson(VeldafenSchedule scheduleToConvert) => JsonConvert.SerializeObject(scheduleToConvert, JsonConverterForVeldafenSchedule.Settings);

        /// <summary>
        /// Order-sensitive comparison. It returns true only when both lists are non-null, have the
        /// same length, and each schedule matches the one at the same position by IsEqualTo. Two
        /// empty lists compare as identical.
        /// </summary>
        public static bool ScheduleListsAreIdentical(IEnumerable<VeldafenSchedule> scheduleListOne, IEnumerable<VeldafenSchedule> scheduleListTwo)
        {
            if (scheduleListOne == null || scheduleListTwo == null)
            {
                return false;
            }

            var scheduleListOneAsList = scheduleListOne.ToList();
            var scheduleListTwoAsList = scheduleListTwo.ToList();

            // The length check must come first because AreAllSchedulesTheSame walks the first
            // list's count and indexes the second list by it.
            if (scheduleListOneAsList.Count != scheduleListTwoAsList.Count)
            {
                return false;
            }

            return AreAllSchedulesTheSame(scheduleListOneAsList, scheduleListTwoAsList);
        }

        /// <summary>
        /// Assumes both lists have equal lengths, which ScheduleListsAreIdentical has already
        /// checked.
        /// </summary>
        private static bool AreAllSchedulesTheSame(IEnumerable<VeldafenSchedule> scheduleListOne, IEnumerable<VeldafenSchedule> scheduleListTwo)
        {
            var scheduleListOneAsList = scheduleListOne.ToList();
            var scheduleListTwoAsList = scheduleListTwo.ToList();

            for (var i = 0; i < scheduleListOneAsList.Count; i++)
            {
                if (!scheduleListOneAsList.ElementAt(i).IsEqualTo(scheduleListTwoAsList.ElementAt(i)))
                {
                    return false;
                }
            }
            return true;
        }

        public static VeldafenSchedule CloneFromSchedule(VeldafenSchedule scheduleToClone)
        {
            // Copies values property by property. DaysOnOrOff is assigned by reference, so the
            // clone and the source share one day list. StartDateString and EndDateString are
            // assigned after their DateTime forms, so each clone date ends up as the parse of the
            // copied string.
            var newVeldafenSchedule = new VeldafenSchedule
            {
                DaysOnOrOff = scheduleToClone.DaysOnOrOff,
                EndDateAsDateTime = scheduleToClone.EndDateAsDateTime,
                EndDateString = scheduleToClone.EndDateString,
                IsExclusive = scheduleToClone.IsExclusive,
                ScheduleIndex = scheduleToClone.ScheduleIndex,
                StartDateAsDateTime = scheduleToClone.StartDateAsDateTime,
                StartDateString = scheduleToClone.StartDateString
            };

            // Each event is copied through CloneFromVeldafenScheduleEvent, so edits to the clone's
            // events leave the source's events untouched.
            foreach (var veldafenEvent in scheduleToClone.ScheduleEvents)
            {
                newVeldafenSchedule.ScheduleEvents.Add(veldafenEvent.CloneFromVeldafenScheduleEvent());
            }

            return newVeldafenSchedule;
        }

        /// <summary>
        /// Copies every schedule through CloneFromSchedule, keeping the list order.
        /// </summary>
        public static ObservableCollection<VeldafenSchedule> CloneScheduleList(ObservableCollection<VeldafenSchedule> scheduleListToClone)
        {
            var schedules = new ObservableCollection<VeldafenSchedule>();
            foreach (var schedule in scheduleListToClone)
            {
                schedules.Add(CloneFromSchedule(schedule));
            }

            return schedules;
        }

        /// <summary>
        /// Converts a DateTime into an abbreviated month and the day of the week
        /// ex: 
        ///    input:  Jan 1, 2020 
        ///    output: Jan 1
        /// </summary>
        /// <param name="dateTimeToConvert">The date time to convert.</param>
        /// <returns>string representing abbreviated month and then the day. ex: Jan 1</returns>
        private static string AbbreviatedMonthAndDay(DateTime dateTimeToConvert)
        {
            return dateTimeToConvert.ToString("MMM", Locale.UnitedStatesEnglishCulture) + " " +  dateTimeToConvert.Day.ToString(Locale.UnitedStatesEnglishCulture);
        }

        private string GetDaysOnOrOffAsString(bool returnAbbreviatedNames)
        {
            // Invalid lists (not 7 entries, or any value other than 0 or 1) and lists with no day
            // on both give AppStrings.CREATE_SCHEDULE.
            if (!CheckDaysOfWeekAreValid() || DaysOnOrOff.Take(DaysOnOrOff.Count).Sum() == 0)
            {
                return AppStrings.CREATE_SCHEDULE;
            }

            // A valid list whose entries sum to 7 has every day on, so it gets one label instead
            // of seven names.
            if (DaysOnOrOff.Take(DaysOnOrOff.Count).Sum() == VALID_NUMBER_OF_DAYS_IN_WEEK)
            {
                return AppStrings.EVERY_DAY_OF_THE_WEEK;
            }

            // Otherwise, for example, [0,1,0,1,0,0,0] gives the DaysOfWeek names at indices 1 and
            // 3, joined with ", ". The abbreviated form cuts each name to its first three
            // characters.
            var daysAsStrings = TransformDaysToggledOnToWeekdayNames();
            if (!returnAbbreviatedNames)
            {
                return string.Join(DAY_SEPARATOR, daysAsStrings);
            }
            else
            {
                return string.Join(DAY_SEPARATOR, GetAbbreviatedDays(daysAsStrings));
            }
        }

        /// <summary>
        /// Maps each active index to the DaysOfWeek member with that numeric value, so list
        /// positions must follow the enum's order.
        /// </summary>
        private IEnumerable<string> TransformDaysToggledOnToWeekdayNames()
        {
            List<string> days = new List<string>();
            for (var dayIndex = 0; dayIndex < DaysOnOrOff.Count; dayIndex++)
            {
                if (DaysOnOrOff[dayIndex] == DAY_IS_TOGGLED_ON)
                {
                    days.Add(((DaysOfWeek)dayIndex).ToString());
                }
            }

            return days;
        }

        private static IEnumerable<string> GetAbbreviatedDays(IEnumerable<string> daysOfTheWeek)
        {
            return daysOfTheWeek.Select(day =>
            {
                // Assumes every name has at least three characters.
                day = day.Substring(0, 3);
                return day;
            }).ToList();
        }

        private bool CheckDaysOfWeekAreValid()
        {
            if (DaysOnOrOff.Count == VALID_NUMBER_OF_DAYS_IN_WEEK)
            {
                // Only 0 and 1 are accepted, so a sum over a valid list counts its active days.
                return DaysOnOrOff.All(day => (day == 0 || day == 1));
            }
            return false;
        }

        /// <summary>
        /// Copies the calendar fields first, then the index, days and event collection. The day
        /// list and event collection are taken by reference rather than cloned, so both schedules
        /// then share them.
        /// </summary>
        public void UpdateFromSchedule(VeldafenSchedule updatedSchedule)
        {
            UpdateCalendarFromSchedule(updatedSchedule);
            ScheduleIndex = updatedSchedule.ScheduleIndex;
            DaysOnOrOff = updatedSchedule.DaysOnOrOff;
            ScheduleEvents = updatedSchedule.ScheduleEvents;
        }

        /// <summary>
        /// Assigns through the string setters, so the parsed dates are rebuilt and the derived
        /// labels re-raised.
        /// </summary>
        public void UpdateCalendarFromSchedule(VeldafenSchedule updatedSchedule)
        {
            StartDateString = updatedSchedule.StartDateString;
            EndDateString = updatedSchedule.EndDateString;
            IsExclusive = updatedSchedule.IsExclusive;
        }

        /// <summary>
        /// Day lists of different lengths are not equal; otherwise the days are compared entry by
        /// entry. Events are compared in order.
        /// </summary>
        public bool IsEqualTo(VeldafenSchedule otherSchedule)
        {
            if (DaysOnOrOff.Count != otherSchedule.DaysOnOrOff.Count)
            {
                return false;
            }

            for (var i = 0; i < DaysOnOrOff.Count; i++)
            {
                if (DaysOnOrOff[i] != otherSchedule.DaysOnOrOff[i])
                {
                    return false;
                }
            }

            // Past the days, this also requires equal event counts, equal index, equal dates in
            // both forms and equal exclusivity. Only then are the events compared pairwise with
            // VeldafenScheduleEvent.IsEqualTo.
            if (ScheduleEvents.Count == otherSchedule.ScheduleEvents.Count
                && ScheduleIndex == otherSchedule.ScheduleIndex
                && StartDateAsDateTime == otherSchedule.StartDateAsDateTime
                && StartDateString == otherSchedule.StartDateString
                && EndDateAsDateTime == otherSchedule.EndDateAsDateTime
                && EndDateString == otherSchedule.EndDateString
                && IsExclusive == otherSchedule.IsExclusive)
            {
                for (var i = 0; i < ScheduleEvents.Count; i++)
                {
                    if (!ScheduleEvents[i].IsEqualTo(otherSchedule.ScheduleEvents[i]))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            // Concatenates the day flags with no separator, so [1,0,1,0,0,0,0] becomes "1010000".
            var daysAsString = DaysOnOrOff.Aggregate(string.Empty, (current, day) => current + day);
            sb.AppendLine($"[Program: Index:{ScheduleIndex}, StartDateString:{StartDateString}, EndDateString:{EndDateString}, IsExclusive:{IsExclusive}, Days:{daysAsString}, ScheduleEvents:{ScheduleEvents.Count}]");
            return sb.ToString();
        }

        /// <summary>
        /// Raises the calculated property change notifications. Basically, if any setter is changed, it also calls 
        /// the property change action for any property that is derived from the setter's property. This will update the UI.
        /// 
        /// For example, if StartDateString changed, it calls this function to update the following properties:
        ///     StartDateCalendarMonthAndDay
        ///     EndDateCalendarMonthAndDay
        ///     DateRangeString
        ///     DaysOnOrOffByFullName
        ///     DaysOnOrOffByAbbreviatedName
        /// </summary>
        internal void RaiseCalculatedPropertyChangeNotifications()
        {
            RaisePropertyChanged(nameof(StartDateCalendarMonthAndDay));
            RaisePropertyChanged(nameof(EndDateCalendarMonthAndDay));
            RaisePropertyChanged(nameof(DateRangeString));
            RaisePropertyChanged(nameof(DaysOnOrOffByFullName));
            RaisePropertyChanged(nameof(DaysOnOrOffByAbbreviatedName));
        }

        #endregion Methods

        /// <summary>
        /// Determines if the schedule index should be serialized. 
        /// We do NOT want to output the schedule index, so return false.
        /// </summary>
        /// <returns><c>true</c> if the schedule index should be serialized; otherwise, <c>false</c>.</returns>
        public bool ShouldSerializeProgramIndex()
        {
            return false;
        }
    }
}
