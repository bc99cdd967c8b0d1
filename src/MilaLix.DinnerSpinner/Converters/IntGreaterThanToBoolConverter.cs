/*
 * Compares value and parameter as integers: value 3 with parameter "2" gives true. A null value or
 * parameter counts as 0.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.Converters
{
    public class IntGreaterThanToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => System.Convert.ToInt32(value) > System.Convert.ToInt32(parameter);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
