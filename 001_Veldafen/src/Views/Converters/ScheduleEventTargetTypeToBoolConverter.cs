using System;
using System.Globalization;
using Veldafen.Models;
using Xamarin.Forms;

namespace Veldafen.Views.Converters
{
    /// <summary>
    /// True for an event that targets a group, which has a colour and an intensity; false for a
    /// theme event.
    /// </summary>
    public class ScheduleEventTargetTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ScheduleEventTargetType eventTargetType && eventTargetType == ScheduleEventTargetType.Group;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isGroup && isGroup ? ScheduleEventTargetType.Group : ScheduleEventTargetType.Theme;
        }
    }
}
