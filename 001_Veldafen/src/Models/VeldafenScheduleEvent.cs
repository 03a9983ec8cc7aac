/*
 * Models one timed action inside a schedule program. It records when the action fires (a clock
 * time, or an offset from sunrise or sunset kept as text such as "+01:30"), which group or theme
 * number it targets, and a color number and intensity. Setters of the serialized values raise
 * PropertyChanged for the labels derived from them, so bound views refresh without extra calls.
 * The label getters split TimeOrOffset through GetHourValue and GetMinuteValue, then render either
 * a 12-hour clock time or a signed or worded offset using localized AppResources text. Equality,
 * cloning and JSON output serve VeldafenSchedule when it compares and copies its event list.
 */
using System;
using System.Text;
using Veldafen.Services;
using Veldafen.Services.Constants;
using Veldafen.Views.Resources.Languages;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace Veldafen.Models
{
    /// <summary>
    /// Bindable event model built on Prism's BindableBase.
    /// </summary>
    public class VeldafenScheduleEvent : BindableBase
    {
        ScheduleEventType _type;
        string _timeOrOffset;
        ScheduleEventTargetType _eventTargetType;
        int _groupOrThemeNumber;
        string _groupOrThemeName;
        VeldafenColor _eventColor;
        int _colorNumber;
        int _intensity;
        bool _isSelected;


        /// <summary>
        /// Defaults to a Sunset event with zero offset and number -1. For a Group target, that
        /// number shows AppResources.AppStrings_SELECT in GroupOrThemeString.
        /// </summary>
        public VeldafenScheduleEvent()
        {
            EventType = ScheduleEventType.Sunset;
            TimeOrOffset = "+00:00";
            GroupOrThemeNumber = -1;
        }

        [JsonProperty("Type")]
        public ScheduleEventType EventType
        {
            get => _type;
            set
            {
                // The event type decides between clock and offset rendering, so the dependent
                // labels are re-raised.
                SetProperty(ref _type, value);
                RaisePropertyChanged(nameof(TimeOrOffsetString));
                RaisePropertyChanged(nameof(EventTypeString));
            }
        }
        [JsonIgnore]
        public string EventTypeString
        {
            get
            {
                // Returns fixed English words, not resource strings. Any value outside the three
                // cases gives an empty string.
                switch (EventType)
                {
                    case ScheduleEventType.Sunrise:
                        return "Sunrise";
                    case ScheduleEventType.Sunset:
                        return "Sunset";
                    case ScheduleEventType.Time:
                        return "Time";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets or sets the time or offset. This is a string containing the time/offset in the following format: 
        /// 00:00. (hh:mm).
        /// </summary>
        /// <value>The time or offset.</value>
        [JsonProperty("TimeOrOffset")]
        public string TimeOrOffset
        {
            get => _timeOrOffset;
            set
            {
                // Both time labels are computed from this text on every read, so they are
                // re-raised here.
                SetProperty(ref _timeOrOffset, value);
                RaisePropertyChanged(nameof(TimeOrOffsetString));
                RaisePropertyChanged(nameof(TimeOrOffsetDisplayString));
            }
        }
        [JsonIgnore]
        public string TimeOrOffsetString
        {
            get
            {
                var sb = new StringBuilder();
                // The hour is parsed from the text before the colon; text that does not parse
                // yields 12.
                var hourValue = GetHourValueAsInt();
                if (EventType == ScheduleEventType.Time)
                {
                    // Clock times convert from 24-hour form. 13:05 gives "1:05" with the PM text,
                    // 12:00 stays 12 with PM, and 00:30 becomes 12:30 with the AM text. Minutes
                    // are kept as written, leading zeros included.
                    if (hourValue >= 12)
                    {
                        if (hourValue > 12)
                        {
                            hourValue -= 12;
                        }

                        sb.Append($"{hourValue}:{GetMinuteValue()} {AppResources.PM_Text}");
                    }
                    else
                    {
                        if (hourValue == 0)
                        {
                            hourValue = 12;
                        }
                        sb.Append($"{hourValue}:{GetMinuteValue()} {AppResources.AM_Text}");
                    }
                }
                else
                {
                    // For offsets, a positive hour gets an explicit "+", while a negative hour
                    // already carries its "-" when formatted. So "+01:30" gives "+1:30" and
                    // "-02:15" gives "-2:15".
                    if (hourValue > 0)
                    {
                        sb.Append("+");
                    }
                    else if (hourValue == 0)
                    {
                        // A zero hour loses its sign when parsed as an int, so the sign is read
                        // back from the hour text: "-00:45" gives "-0:45".
                        var operand = GetHourValue().Contains("-") ? "-" : "+";
                        sb.Append(operand);
                    }

                    sb.Append($"{hourValue}:{GetMinuteValue()}");
                }

                return sb.ToString();
            }
        }

        // Ex: 1:15 AM
        //     -1 hr, 30 min before
        //     +1 hr, 30 min after
        //     +30 min after
        //     -30 min before
        //     At Sunrise
        [JsonIgnore]
        public string TimeOrOffsetDisplayString
        {
            get
            {
                var sb = new StringBuilder();
                // Uses the same hour parsing and clock-time rules as TimeOrOffsetString; only
                // offsets differ, being rendered as words.
                var hourValue = GetHourValueAsInt();
                var operand = "";
                if (EventType == ScheduleEventType.Time)
                {
                    if (hourValue >= 12)
                    {
                        if (hourValue > 12)
                        {
                            hourValue -= 12;
                        }

                        sb.Append($"{hourValue}:{GetMinuteValue()} {AppResources.PM_Text}");
                    }
                    else
                    {
                        if (hourValue == 0)
                        {
                            hourValue = 12;
                        }

                        sb.Append($"{hourValue}:{GetMinuteValue()} {AppResources.AM_Text}");
                    }
                }
                else
                {
                    // The sign picks the before or after word. For a zero hour it comes from the
                    // hour text, as in TimeOrOffsetString.
                    if (hourValue > 0)
                    {
                        operand = AppResources.AppStrings_After;
                    }
                    else if (hourValue == 0)
                    {
                        operand = GetHourValue().Contains("-") ? AppResources.AppStrings_Before : AppResources.AppStrings_After;
                    }
                    else
                    {
                        operand = AppResources.AppStrings_Before;
                    }
                    // From here on only the magnitude is used, since the word now carries the
                    // direction.
                    hourValue = Math.Abs(hourValue);

                    // Minutes are parsed to drop leading zeros, so "05" prints as 5; text that
                    // fails to parse prints as 0.
                    int.TryParse(GetMinuteValue(), out var minuteValue);

                    // A zero offset on a Sunrise or Sunset event reads as the at-sunrise or
                    // at-sunset text instead of a zero duration. This needs the minute text to be
                    // exactly "00".
                    if (EventType == ScheduleEventType.Sunrise && hourValue == 0 && GetMinuteValue() == "00")
                    {
                        sb.Append(AppResources.AppStrings_AtSunrise);
                    }
                    else if (EventType == ScheduleEventType.Sunset && hourValue == 0 && GetMinuteValue() == "00")
                    {
                        sb.Append(AppResources.AppStrings_AtSunset);
                    }
                    else if (hourValue == 0)
                    {
                        // Shows minutes only; for example "-00:45" gives 45, the minute
                        // abbreviation and the before word.
                        sb.Append(minuteValue.ToString() + " " + AppResources.AppStrings_MinuteAbbreviation + " " + operand);
                    }
                    else if (hourValue == 1)
                    {
                        // Uses the singular hour word for exactly one hour. "+01:30" reads as 1,
                        // the hour word, 30, the minute abbreviation, then the after word.
                        sb.Append(hourValue.ToString() + " " + AppResources.AppStrings_Hour + ", " + minuteValue.ToString() + " " + AppResources.AppStrings_MinuteAbbreviation + " " + operand);
                    }
                    else
                    {
                        // Any larger hour uses the plural word, and minutes are shown even when
                        // they are 0.
                        sb.Append(hourValue.ToString() + " " + AppResources.AppStrings_Hours + ", " + minuteValue.ToString() + " " + AppResources.AppStrings_MinuteAbbreviation + " " + operand);
                    }
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the type of the event target.
        /// </summary>
        /// <value>The type of the event target.</value>
        [JsonProperty("GroupOrTheme")]
        public ScheduleEventTargetType EventTargetType
        {
            get => _eventTargetType;
            set
            {
                // Both the target label and the intensity label depend on the target type.
                SetProperty(ref _eventTargetType, value);
                RaisePropertyChanged(nameof(GroupOrThemeString));
                RaisePropertyChanged(nameof(IntensityString));
            }
        }

        /// <summary>
        /// Gets or sets the group, theme, or program number for this event.
        /// </summary>
        /// <value>The group, theme, or program number.</value>
        [JsonProperty("Number")]
        public int GroupOrThemeNumber
        {
            get => _groupOrThemeNumber;
            set
            {
                SetProperty(ref _groupOrThemeNumber, value);
                RaisePropertyChanged(nameof(GroupOrThemeString));
            }
        }

        /// <summary>
        /// Gets the group or theme string.
        /// </summary>
        /// <value>The group or theme string.</value>
        [JsonIgnore]
        public string GroupOrThemeString
        {
            get
            {
                var eventTargetType = EventTargetType;
                switch(eventTargetType)
                {
                    case ScheduleEventTargetType.Group:
                        // For groups, -1 means none chosen yet and 255 is labelled with
                        // AppStrings_ALL_LIGHTS. Any other number shows as the group text followed
                        // by the number.
                        switch (GroupOrThemeNumber)
                        {
                            case -1:
                                return AppResources.AppStrings_SELECT;
                            case 255:
                                return AppResources.AppStrings_ALL_LIGHTS;
                            default:
                                return AppResources.Generic_Group_Text + " " + GroupOrThemeNumber;
                        }
                    case ScheduleEventTargetType.Theme:
                        // Themes show a letter from Utilities.ConvertIndexToLetter instead of the
                        // number.
                        var themeAsLetter = Utilities.ConvertIndexToLetter(GroupOrThemeNumber);
                        return AppResources.Generic_Theme_Text + " " + themeAsLetter;

                    default: 
                        return "";
                }
            }
        }

        [JsonIgnore]
        public string GroupOrThemeName
        {
            // Falls back to the computed GroupOrThemeString whenever no name has been set. The
            // name is not serialized.
            get => _groupOrThemeName ?? GroupOrThemeString;
            set
            {
                SetProperty(ref _groupOrThemeName, value);
            }
        }

        /// <summary>
        /// Gets the intensity string for programs that specify a group. Ex: 100 means a group is... to 100%.
        /// Only applies to SetPreset events.
        /// If it is a theme, return on or off
        /// </summary>
        /// <value>The intensity string.</value>
        [JsonIgnore]
        public string IntensityString
        {
            get
            {
                // For groups, any non-zero intensity shows as a percentage (75 gives "75%") and 0
                // shows the off text. For themes, only 1 means on and every other value is off.
                switch (EventTargetType)
                {
                    case ScheduleEventTargetType.Group:
                        if (Intensity != 0)
                        {
                            return $"{Intensity}%";
                        }

                        return AppResources.AddEditScheduleEventPage_Off_Text;
                    case ScheduleEventTargetType.Theme:
                        if (Intensity == 1)
                        {
                            return AppResources.AddEditScheduleEventPage_On_Text;
                        }

                        return AppResources.AddEditScheduleEventPage_Off_Text;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the schedule event.
        /// </summary>
        /// <value>The color of the event.</value>
        [JsonIgnore]
        public VeldafenColor EventColor
        {
            get => _eventColor;
            set => SetProperty(ref _eventColor, value);
        }

        /// <summary>
        /// Gets or sets the color number from SetGroupColor SDA Command
        /// </summary>
        /// <value>The color number.</value>
        [JsonProperty("Color")]
        public int ColorNumber
        {
            get => _colorNumber;
            set
            {
                SetProperty(ref _colorNumber, value);
                RaisePropertyChanged(nameof(ColorNumberString));
            }
        }

        /// <summary>
        /// Gets the string associated to the color number. If color number is 0, then the no-color label
        /// is returned.
        /// </summary>
        /// <value>The color number string.</value>
        [JsonIgnore]
        public string ColorNumberString
        {
            get
            {
                if (ColorNumber == 0)
                {
                    return AppResources.GroupCard_NonColor_Text;
                }

                // Any non-zero number gets AppStrings.singleCharacterForColors prepended, so 3
                // gives that character followed by 3.
                return AppStrings.singleCharacterForColors + $"{ColorNumber}";
            }
        }

        /// <summary>
        /// Gets or sets the intensity (brightness) of the group being set to a particular color.
        /// Only applies to SetPreset events.
        /// </summary>
        /// <value>The intensity.</value>
        [JsonProperty("Intensity")]
        public int Intensity
        {
            get => _intensity;
            set
            {
                SetProperty(ref _intensity, value);
                RaisePropertyChanged(nameof(IntensityString));
            }
        }

        [JsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// Gets the minute value. Ex: 17 is retrieved if the time or offset is: +18:17
        /// </summary>
        /// <returns>The minute value.</returns>
        public string GetMinuteValue()
        {
            // Blank text reads as "00" minutes. Otherwise the text must contain a colon, because
            // the part after the first colon is returned as written: "-00:05" gives "05".
            if (string.IsNullOrWhiteSpace(TimeOrOffset))
            {
                return "00";
            }
            // 00:00
            return TimeOrOffset.Split(':')[1];
        }

        /// <summary>
        /// Returns the text before the first colon with its sign, so "-01:30" gives "-01". Blank
        /// text gives "00" for clock times and "+00" for offsets, so zero-offset sign checks still
        /// find a sign.
        /// </summary>
        public string GetHourValue()
        {
            if (string.IsNullOrWhiteSpace(TimeOrOffset))
            {
                return EventType == ScheduleEventType.Time ? "00" : "+00";
            }

            return TimeOrOffset.Split(':')[0];
        }

        public int GetHourValueAsInt()
        {
            // int.TryParse accepts a leading sign, so "+05" gives 5 and "-00" gives 0. Text that
            // does not parse falls back to 12.
            return int.TryParse(GetHourValue(), out var hourValue) ? hourValue : 12;
        }

        public bool IsEqualTo(VeldafenScheduleEvent otherSchedule)
        {
            // Compares only the serialized values; EventColor, GroupOrThemeName and IsSelected are
            // not compared.
            return string.Equals(TimeOrOffset, otherSchedule.TimeOrOffset) &&
                   EventTargetType == otherSchedule.EventTargetType &&
                   EventType == otherSchedule.EventType &&
                   GroupOrThemeNumber == otherSchedule.GroupOrThemeNumber &&
                   ColorNumber == otherSchedule.ColorNumber &&
                   Intensity == otherSchedule.Intensity;
        }

        public VeldafenScheduleEvent CloneFromVeldafenScheduleEvent()
        {
            // Copies every property, selection state included. GroupOrThemeName is read through
            // its getter, so an unset name reaches the clone as the computed label and stays fixed
            // there rather than following later number changes.
            return new VeldafenScheduleEvent
            {
                ColorNumber = ColorNumber,
                EventColor = EventColor,
                Intensity = Intensity,
                EventTargetType = EventTargetType,
                GroupOrThemeNumber = GroupOrThemeNumber,
                GroupOrThemeName = GroupOrThemeName,
                TimeOrOffset = TimeOrOffset,
                EventType = EventType,
                IsSelected = IsSelected
            };
        }

        public string ToJson()
        {
            // Uses the default serializer settings, not the ones VeldafenSchedule.ToJson passes.
            return JsonConvert.SerializeObject(this);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            // Diagnostic text that leaves out GroupOrThemeName and EventColor.
            sb.Append($"EventType: {EventType}, EventTargetType: {EventTargetType}, TimeOrOffset: {TimeOrOffset}, GroupOrThemeNumber: {GroupOrThemeNumber}, ColorNumber: {ColorNumber}, IsSelected: {IsSelected}");
            sb.Append($", Intensity: {Intensity}");
            return sb.ToString();
        }
    }
}
