/*
 * A null values array gives false, and an empty one gives true because All holds when there are no
 * values. Null, unset or non-boolean values count as false. ConvertBack throws, so it suits
 * one-way bindings only.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Veldafen.Views.Converters
{
    /// <summary>
    /// True only when every bound value is the boolean true.
    /// </summary>
    public class AllTrueMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values != null && values.All(value => value is bool isTrue && isTrue);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
