using System;
using System.Globalization;
using Xamarin.Forms;

namespace Veldafen.Views.Converters
{
    /// <summary>
    /// Turns true into false and back; anything that is not a boolean counts as false.
    /// </summary>
    public class InvertBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool isTrue && isTrue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool isTrue && isTrue);
        }
    }
}
