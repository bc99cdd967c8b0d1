/*
 * Wraps a MemoryStream's bytes in an ImageSource. The source's factory copies those bytes into a
 * fresh stream on every call, so each load reads from the start. Other values give null.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.Converters
{
    public class MemoryStreamToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is MemoryStream stream ? ImageSource.FromStream(() => new MemoryStream(stream.ToArray())) : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
