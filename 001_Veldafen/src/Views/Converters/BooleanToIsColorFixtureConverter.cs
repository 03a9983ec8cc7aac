using System;
using System.Globalization;
using Veldafen.Views.Resources.Languages;
using Xamarin.Forms;

namespace Veldafen.Views.Converters
{
    /// <summary>
    /// Names the fixture type of a group from its colour-fixture switch: colour or non-colour.
    /// </summary>
    public class BooleanToIsColorFixtureConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isTrue && isTrue
                ? AppResources.GroupCard_Color_Text
                : AppResources.GroupCard_NonColor_Text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Equals(value as string, AppResources.GroupCard_Color_Text);
        }
    }
}
