/*
 * Identity converter: Convert and ConvertBack both return the given object, null included, and
 * ignore target type, parameter and culture.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Veldafen.Views.Converters
{
    /// <summary>
    /// Passes the value through unchanged both ways.
    /// </summary>
    public class TestConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
