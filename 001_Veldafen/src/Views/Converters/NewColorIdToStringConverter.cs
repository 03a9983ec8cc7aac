using System;
using System.Globalization;
using Veldafen.Services.Constants;
using Xamarin.Forms;

namespace Veldafen.Views.Converters
{
    /// <summary>
    /// Like ColorIdToStringConverter, but no colour gives an empty text: the new group page shows
    /// its own select-colour label above the colour frame.
    /// </summary>
    public class NewColorIdToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var colorId = value as string;
            if (string.IsNullOrWhiteSpace(colorId) || colorId == VeldafenGroupConstants.COLOR_ID_FOR_GROUP_WITH_NO_COLOR)
            {
                return string.Empty;
            }

            return AppStrings.singleCharacterForColors + colorId;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
