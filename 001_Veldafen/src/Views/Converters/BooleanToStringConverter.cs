/*
 * Convert returns the localized Yes text for true and the No text for anything else. ConvertBack
 * compares ordinally with the Yes text, so only an exact match gives true, and null or any other
 * string gives false.
 */
using System;
using System.Globalization;
using Veldafen.Views.Resources.Languages;
using Xamarin.Forms;

namespace Veldafen.Views.Converters
{
    /// <summary>
    /// Shows a switch state as the localized "Yes" or "No".
    /// </summary>
    public class BooleanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isTrue && isTrue
                ? AppResources.HandleSiteSharePage_YesOption_Text
                : AppResources.HandleSiteSharePage_NoOption_Text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The comparison uses the current localized text, so a Yes string from another
            // language returns false.
            return string.Equals(value as string, AppResources.HandleSiteSharePage_YesOption_Text);
        }
    }
}
