/*
 * OnNavigatingTo stores the event and seeds every picker with a default, then overwrites one group
 * of pickers with the event's own time or offset and selects its type. ToggleTypeOfEventSelected
 * changes _selectedEventType, and the three Is*Selected flags decide which picker group the page
 * shows. Save reads only the group for the selected type and turns its picker text back into
 * "HH:mm" or a signed "+HH:mm"/"-HH:mm" offset. Before it navigates back, Save rejects an offset
 * that has no direction or goes beyond 8:00. _scheduleEvent and _selectedEventType carry state
 * from navigation to Save.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.Constants;
using Veldafen.Views.Resources.Languages;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace Veldafen.ViewModels
{
    /// <summary>
    /// Picks when a schedule event occurs: at a specific time, or at sunrise or sunset shifted by
    /// up to 8 hours before or after. It gets the event as "scheduleEvent" and hands the choice
    /// back as an EventOccurenceType under "eventOccurence"; with "UpdateScheduleEventDirectly"
    /// (a new event) the event itself is changed as well.
    /// </summary>
    public class AddEditScheduleEventOccursAtPageViewModel : PageViewModelBase
    {
        /// <summary>
        /// HourOffsetList holds 0 to 8, nine items in all, so an item's index is its number of
        /// hours.
        /// </summary>
        private const int MaxOffsetHours = 8;
        /// <summary>
        /// MinuteOffsetList holds 0, 15, 30 and 45, so index times 15 gives the minutes; for
        /// example, index 2 is 30.
        /// </summary>
        private const int OffsetMinuteStep = 15;

        private readonly IPageDialogService _pageDialogService;

        /// <summary>
        /// Save writes to this event only when _shouldUpdateScheduleEventDirectly is set.
        /// </summary>
        private VeldafenScheduleEvent _scheduleEvent;
        private bool _shouldUpdateScheduleEventDirectly;
        /// <summary>
        /// Decides which picker group is visible and which group Save reads. It keeps the enum's
        /// default value until OnNavigatingTo or a toggle sets it.
        /// </summary>
        private ScheduleEventType _selectedEventType;

        /// <summary>
        /// Each of these fields holds the text of the picker item, such as "12" or "2 Hours", and
        /// not a number. Save parses that text or looks it up by its index.
        /// </summary>
        private string _specificTimeHoursSelectedItem;
        private string _specificTimeMinutesSelectedItem;
        private string _selectedAmPmValue;
        private string _sunriseHourSelectedItem;
        private string _sunriseMinuteSelectedItem;
        private string _beforeAfterSunriseSelectedItem;
        private string _sunsetHourSelectedItem;
        private string _sunsetMinuteSelectedItem;
        private string _beforeAfterSunsetSelectedItem;

        public AddEditScheduleEventOccursAtPageViewModel(IEventAggregator eventAggregator,
                                                         INavigationService navigationService,
                                                         IPageDialogService pageDialogService)
            : base(eventAggregator, navigationService)
        {
            _pageDialogService = pageDialogService;

            ToggleTypeOfEventSelectedCommand = new DelegateCommand<string>(ToggleTypeOfEventSelected);
            SaveCommand = new DelegateCommand(Save);
            NewCancelNewScheduleEventCommand = new DelegateCommand(Cancel);

            // The offset pickers show "2 Hours" and "15 Minutes"; an item's place in its list is
            // its number of hours, or of 15-minute steps.
            for (var hours = 0; hours <= MaxOffsetHours; hours++)
            {
                // Only 1 uses the singular word, so 0 shows as "0 Hours".
                HourOffsetList.Add($"{hours} {(hours == 1 ? AppResources.AppStrings_Hour : AppResources.AppStrings_Hours)}");
            }
            // Adds four items, 0, 15, 30 and 45, because the loop stops before 60.
            for (var minutes = 0; minutes < 60; minutes += OffsetMinuteStep)
            {
                MinuteOffsetList.Add($"{minutes} {AppResources.AppStrings_Minutes}");
            }
        }

        public DelegateCommand<string> ToggleTypeOfEventSelectedCommand { get; }
        public DelegateCommand SaveCommand { get; }
        public DelegateCommand NewCancelNewScheduleEventCommand { get; }

        /// <summary>
        /// The items are text, so the "12" that OnNavigatingTo sets matches the last item by its
        /// value.
        /// </summary>
        public ObservableCollection<string> HourList { get; } =
            new ObservableCollection<string> { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12" };

        /// <summary>
        /// An event minute text that is not one of these four values matches no item.
        /// </summary>
        public ObservableCollection<string> MinuteList { get; } = new ObservableCollection<string> { "00", "15", "30", "45" };

        /// <summary>
        /// Save and SetSpecificTimeFromEvent treat AmPmList[1] as PM, so these two items must stay
        /// in this order.
        /// </summary>
        public ObservableCollection<string> AmPmList { get; } = new ObservableCollection<string> { "AM", "PM" };

        public ObservableCollection<string> HourOffsetList { get; } = new ObservableCollection<string>();

        public ObservableCollection<string> MinuteOffsetList { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Save gives "-" only for the Before item, so any other value, null included, gives "+".
        /// </summary>
        public ObservableCollection<string> BeforeAfterSunriseListForPicker { get; } =
            new ObservableCollection<string> { AppResources.AppStrings_Before, AppResources.AppStrings_After };

        public ObservableCollection<string> BeforeAfterSunsetListForPicker { get; } =
            new ObservableCollection<string> { AppResources.AppStrings_Before, AppResources.AppStrings_After };

        /// <summary>
        /// SelectEventType raises all three flags together, and at most one of them is true.
        /// </summary>
        public bool IsSpecificTimeSelected => _selectedEventType == ScheduleEventType.Time;

        public bool IsSunriseSelected => _selectedEventType == ScheduleEventType.Sunrise;

        public bool IsSunsetSelected => _selectedEventType == ScheduleEventType.Sunset;

        public string SpecificTimeHoursSelectedItem
        {
            get => _specificTimeHoursSelectedItem;
            set => SetProperty(ref _specificTimeHoursSelectedItem, value);
        }

        public string SpecificTimeMinutesSelectedItem
        {
            get => _specificTimeMinutesSelectedItem;
            set => SetProperty(ref _specificTimeMinutesSelectedItem, value);
        }

        public string SelectedAmPmValue
        {
            get => _selectedAmPmValue;
            set => SetProperty(ref _selectedAmPmValue, value);
        }

        public string SunriseHourSelectedItem
        {
            get => _sunriseHourSelectedItem;
            set => SetProperty(ref _sunriseHourSelectedItem, value);
        }

        public string SunriseMinuteSelectedItem
        {
            get => _sunriseMinuteSelectedItem;
            set => SetProperty(ref _sunriseMinuteSelectedItem, value);
        }

        public string BeforeAfterSunriseSelectedItem
        {
            get => _beforeAfterSunriseSelectedItem;
            set => SetProperty(ref _beforeAfterSunriseSelectedItem, value);
        }

        public string SunsetHourSelectedItem
        {
            get => _sunsetHourSelectedItem;
            set => SetProperty(ref _sunsetHourSelectedItem, value);
        }

        public string SunsetMinuteSelectedItem
        {
            get => _sunsetMinuteSelectedItem;
            set => SetProperty(ref _sunsetMinuteSelectedItem, value);
        }

        public string BeforeAfterSunsetSelectedItem
        {
            get => _beforeAfterSunsetSelectedItem;
            set => SetProperty(ref _beforeAfterSunsetSelectedItem, value);
        }

        /// <summary>
        /// The pickers start at the event's current time or offset. Every picker gets a value,
        /// so switching type shows 12:00 AM, or no offset, rather than empty pickers.
        /// </summary>
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // Without the event key, the method returns before any picker is seeded, and
            // _scheduleEvent stays unset.
            if (!parameters.ContainsKey(NavigationParameterKeys.SCHEDULE_EVENT_PARAMETER_KEY))
            {
                return;
            }

            // The as cast gives null when the value is null or of another type, and ?? then puts a
            // new event in its place, so the reads below never dereference null.
            _scheduleEvent = parameters[NavigationParameterKeys.SCHEDULE_EVENT_PARAMETER_KEY] as VeldafenScheduleEvent
                             ?? new VeldafenScheduleEvent();
            // Only the presence of the key counts; its value is never read.
            _shouldUpdateScheduleEventDirectly = parameters.ContainsKey(NavigationParameterKeys.UPDATE_SCHEDULE_EVENT_DIRECTLY);

            // The default time is 12:00 AM, which Save writes as "00:00".
            SpecificTimeHoursSelectedItem = "12";
            SpecificTimeMinutesSelectedItem = MinuteList[0];
            SelectedAmPmValue = AmPmList[0];
            // The before/after pickers are not seeded here, so for a type that is not taken from
            // the event they stay null until the user picks one, and Save's direction check
            // catches that.
            SunriseHourSelectedItem = SunsetHourSelectedItem = HourOffsetList[0];
            SunriseMinuteSelectedItem = SunsetMinuteSelectedItem = MinuteOffsetList[0];

            // Every type other than Time, which includes sunrise and sunset, goes through the
            // offset path.
            if (_scheduleEvent.EventType == ScheduleEventType.Time)
            {
                SetSpecificTimeFromEvent();
            }
            else
            {
                SetOffsetFromEvent();
            }

            // Runs after the pickers are filled, so the group that becomes visible already shows
            // its values.
            SelectEventType(_scheduleEvent.EventType);
        }

        /// <summary>
        /// 24-hour "13:30" shows as 1, 30, PM; "00:15" as 12, 15, AM.
        /// </summary>
        private void SetSpecificTimeFromEvent()
        {
            var hour = _scheduleEvent.GetHourValueAsInt();
            // For hour 12 this gives PM, and 12 % 12 = 0 is shown as 12, so noon appears as 12 PM.
            SelectedAmPmValue = hour >= 12 ? AmPmList[1] : AmPmList[0];
            hour %= 12;
            SpecificTimeHoursSelectedItem = (hour == 0 ? 12 : hour).ToString();
            SpecificTimeMinutesSelectedItem = _scheduleEvent.GetMinuteValue();
        }

        /// <summary>
        /// "-01:30" shows as 1 hour, 30 minutes, before. The sign is read from the text, as
        /// "-00" parses to 0.
        /// </summary>
        private void SetOffsetFromEvent()
        {
            var hours = Math.Abs(_scheduleEvent.GetHourValueAsInt());
            // When parsing fails, minutes is left at 0, so the "0 Minutes" item is chosen.
            int.TryParse(_scheduleEvent.GetMinuteValue(), out var minutes);
            // An hour count above 8 gives null, which leaves the hour picker with no item
            // selected.
            var hourItem = hours <= MaxOffsetHours ? HourOffsetList[hours] : null;
            // Integer division picks the item: 30 gives index 2 ("30 Minutes"), 20 gives index 1
            // ("15 Minutes"), and 60 or more gives null.
            var minuteItem = MinuteOffsetList.ElementAtOrDefault(minutes / OffsetMinuteStep);
            // A "-" anywhere in the hour text gives Before; a "+" or no sign at all gives After.
            var beforeOrAfter = _scheduleEvent.GetHourValue().Contains("-")
                ? AppResources.AppStrings_Before
                : AppResources.AppStrings_After;

            // Only the group for the event's own type is filled, so the other group keeps the
            // defaults set in OnNavigatingTo.
            if (_scheduleEvent.EventType == ScheduleEventType.Sunrise)
            {
                SunriseHourSelectedItem = hourItem;
                SunriseMinuteSelectedItem = minuteItem;
                BeforeAfterSunriseSelectedItem = beforeOrAfter;
            }
            else
            {
                SunsetHourSelectedItem = hourItem;
                SunsetMinuteSelectedItem = minuteItem;
                BeforeAfterSunsetSelectedItem = beforeOrAfter;
            }
        }

        /// <summary>
        /// The parameter is the ScheduleEventType's number: "1" time, "2" sunrise, "3" sunset.
        /// </summary>
        private void ToggleTypeOfEventSelected(string eventTypeNumber)
        {
            // Text that is not a number, or a number with no ScheduleEventType member, leaves the
            // selection unchanged.
            if (int.TryParse(eventTypeNumber, out var number) && Enum.IsDefined(typeof(ScheduleEventType), number))
            {
                SelectEventType((ScheduleEventType)number);
            }
        }

        private void SelectEventType(ScheduleEventType eventType)
        {
            _selectedEventType = eventType;
            RaisePropertyChanged(nameof(IsSpecificTimeSelected));
            RaisePropertyChanged(nameof(IsSunriseSelected));
            RaisePropertyChanged(nameof(IsSunsetSelected));
        }

        private async void Save()
        {
            string timeOrOffset;

            if (_selectedEventType == ScheduleEventType.Time)
            {
                timeOrOffset = GetSpecificTime();
            }
            else
            {
                var isSunrise = _selectedEventType == ScheduleEventType.Sunrise;
                // IndexOf returns -1 for null or for text not in the list, and Math.Max makes that
                // 0; "2 Hours" gives 2.
                var hours = Math.Max(HourOffsetList.IndexOf(isSunrise ? SunriseHourSelectedItem : SunsetHourSelectedItem), 0);
                // "45 Minutes" is at index 3, and 3 × 15 = 45; no selection gives 0.
                var minutes = Math.Max(MinuteOffsetList.IndexOf(isSunrise ? SunriseMinuteSelectedItem : SunsetMinuteSelectedItem), 0) * OffsetMinuteStep;
                var beforeOrAfter = isSunrise ? BeforeAfterSunriseSelectedItem : BeforeAfterSunsetSelectedItem;

                // An offset other than zero needs a direction.
                if ((hours > 0 || minutes > 0) && beforeOrAfter == null)
                {
                    // The alert shows and the page stays open without saving. A zero offset that
                    // has no direction passes this check and is saved with "+".
                    await _pageDialogService.DisplayAlertAsync(AppStrings.INVALID_SCHEDULE_EVENT_OFFSET_TITLE, AppStrings.INVALID_SCHEDULE_EVENT_BEFORE_AFTER_MESSAGE, AppStrings.OK_BUTTON_TEXT);
                    return;
                }

                // As on the event page, an offset may be up to 8 hours exactly: 8:00 passes,
                // 8:15 does not.
                if (hours == MaxOffsetHours && minutes > 0)
                {
                    // For example, "8 Hours" with "15 Minutes" stops here, but "8 Hours" with "0
                    // Minutes" continues.
                    await _pageDialogService.DisplayAlertAsync(AppStrings.INVALID_SCHEDULE_EVENT_OFFSET_TITLE, AppStrings.INVALID_SCHEDULE_EVENT_OFFSET_MESSAGE, AppStrings.OK_BUTTON_TEXT);
                    return;
                }

                var sign = beforeOrAfter == AppResources.AppStrings_Before ? "-" : "+";
                // The "00" format pads each part, so 1 hour 30 minutes before gives "-01:30" and 2
                // hours after gives "+02:00".
                timeOrOffset = $"{sign}{hours:00}:{minutes:00}";
            }

            var eventOccurence = new EventOccurenceType
            {
                EventType = _selectedEventType,
                TimeOrOffset = timeOrOffset
            };

            // Without the flag, the event is left exactly as it arrived, and only the returned
            // parameter carries the choice.
            if (_shouldUpdateScheduleEventDirectly)
            {
                _scheduleEvent.EventType = eventOccurence.EventType;
                _scheduleEvent.TimeOrOffset = eventOccurence.TimeOrOffset;
            }

            var navParams = new NavigationParameters
            {
                { NavigationParameterKeys.EVENT_OCCURRENCE_PARAMETER_KEY, eventOccurence }
            };
            // Prism hands these parameters to the page being returned to; false sets
            // useModalNavigation, and animated keeps its default of true.
            await Utilities.TestableGoBackAsyncWithParams(NavigationService, navParams, false);
        }

        /// <summary>
        /// 12-hour picker to 24-hour text: 1:30 PM gives "13:30", 12:15 AM gives "00:15".
        /// </summary>
        private string GetSpecificTime()
        {
            // When parsing fails, hour is left at 0, which stays 0 after % 12, the same as "12".
            int.TryParse(SpecificTimeHoursSelectedItem, out var hour);
            hour %= 12;
            // PM adds 12: "1" PM gives 13, and "12" PM gives 0 + 12 = 12.
            if (SelectedAmPmValue == AmPmList[1])
            {
                hour += 12;
            }

            // The hour is padded, so 9 AM gives "09:00"; a null minute falls back to "00".
            return $"{hour:00}:{SpecificTimeMinutesSelectedItem ?? MinuteList[0]}";
        }

        private async void Cancel()
        {
            // Goes back without any parameters, so no choice is returned and the event stays
            // unchanged.
            await Utilities.TestableGoBackAsync(NavigationService);
        }
    }
}
