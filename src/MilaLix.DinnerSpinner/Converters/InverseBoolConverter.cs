/*
 * Gives false only for a boxed true. False, null and any non-bool value give true. Converting back
 * throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.Converters
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is true);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
