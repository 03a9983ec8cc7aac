using System;
using System.Globalization;
using Veldafen.Services.Constants;
using Xamarin.Forms;

namespace Veldafen.Views.Converters
{
    /// <summary>
    /// Shows a group's colour id as the colour letter and number, for example "C5". Id "0" or a
    /// blank id means no colour yet, shown as the select-colour prompt.
    /// </summary>
    public class ColorIdToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var colorId = value as string;
            if (string.IsNullOrWhiteSpace(colorId) || colorId == VeldafenGroupConstants.COLOR_ID_FOR_GROUP_WITH_NO_COLOR)
            {
                return AppStrings.SELECT_COLOR_TEXT;
            }

            return AppStrings.singleCharacterForColors + colorId;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
