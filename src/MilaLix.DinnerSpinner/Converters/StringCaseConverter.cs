/*
 * Upper- or lower-cases a string, using the current culture, when the parameter is "upper" or
 * "lower" in any letter case. Any other parameter returns the value unchanged, while a non-string
 * value under either case gives null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.Converters
{
    public class StringCaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => string.Equals(parameter as string, "upper", StringComparison.OrdinalIgnoreCase) ? (value as string)?.ToUpper()
                : string.Equals(parameter as string, "lower", StringComparison.OrdinalIgnoreCase) ? (value as string)?.ToLower() : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
