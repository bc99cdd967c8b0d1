/*
 * Gives true only for a non-empty string. Null, an empty string and any non-string value give
 * false. Converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.Converters
{
    public class EmptyStringToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !string.IsNullOrEmpty(value as string);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
