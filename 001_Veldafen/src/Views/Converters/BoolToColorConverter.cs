/*
 * Anything other than the boolean true yields FalseColor, including null or an unset binding. Both
 * colours are plain properties, usually set in XAML. ConvertBack throws, so bindings using this
 * converter must be one-way.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Veldafen.Views.Converters
{
    /// <summary>
    /// Picks TrueColor or FalseColor from a boolean.
    /// </summary>
    public class BoolToColorConverter : IValueConverter
    {
        public Color TrueColor { get; set; }

        public Color FalseColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isTrue && isTrue ? TrueColor : FalseColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
