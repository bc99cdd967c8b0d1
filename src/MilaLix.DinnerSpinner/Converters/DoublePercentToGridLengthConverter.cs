/*
 * Turns a bound number into a star-sized GridLength. For example, 0.3 takes three tenths of the
 * space when the star values sum to 1. Converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.Converters
{
    public class DoublePercentToGridLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => new GridLength(System.Convert.ToDouble(value), GridUnitType.Star);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
