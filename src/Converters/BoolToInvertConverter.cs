/*
 * Inverts a boolean binding value for Xamarin.Forms views, converting only from source to target.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvnoTor.Routes.Mobile.Converters
{
    public class BoolToInvertConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-boolean value makes this unboxing cast throw.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings that write back through this converter fail here.
            throw new NotSupportedException();
        }
    }
}
