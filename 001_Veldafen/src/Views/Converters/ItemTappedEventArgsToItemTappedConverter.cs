using System;
using System.Globalization;
using Xamarin.Forms;

namespace Veldafen.Views.Converters
{
    /// <summary>
    /// Hands a command the tapped item instead of the ItemTapped event arguments.
    /// </summary>
    public class ItemTappedEventArgsToItemTappedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as ItemTappedEventArgs)?.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
