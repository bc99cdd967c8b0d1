/*
 * Gives whether the value is null, flipped when the parameter converts to true. For example, null
 * with parameter "True" gives false, and a missing parameter means no flip.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.Converters
{
    public class IsNullToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => (value == null) != System.Convert.ToBoolean(parameter ?? false);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
