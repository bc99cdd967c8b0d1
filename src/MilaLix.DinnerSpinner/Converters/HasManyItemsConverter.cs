/*
 * Gives true when the value is a non-generic ICollection holding two or more items. One item, null
 * or any other type gives false.
 */
using System;
using System.Globalization;
using System.Collections;
using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.Converters
{
    public class HasManyItemsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is ICollection items && items.Count > 1;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
