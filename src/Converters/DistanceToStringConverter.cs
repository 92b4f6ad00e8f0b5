/*
 * Formats a metre count for display, switching from whole metres to kilometres with one decimal
 * once it reaches 1000.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvnoTor.Routes.Mobile.Converters
{
    /// <summary>
    /// A distance in metres as text: 850 gives "850 m", 12345 gives "12.3 km".
    /// </summary>
    public class DistanceToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value converts to 0, so it shows as "0 m".
            var metres = System.Convert.ToDouble(value);
            // Only the kilometre branch forces the invariant culture, so 12345 gives 12.345, shown
            // as "12.3 km" with a dot in any locale.
            return metres < 1000 ? $"{metres:0} m" : string.Format(CultureInfo.InvariantCulture, "{0:0.0} km", metres / 1000);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
