/*
 * Formats a second count for display as whole minutes, or as hours and minutes from one hour
 * upward.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvnoTor.Routes.Mobile.Converters
{
    /// <summary>
    /// A duration in seconds as text: 540 gives "9 min", 4500 gives "1 h 15 min".
    /// </summary>
    public class DurationToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Math.Round rounds halves to even, so 30 s gives "0 min" and 90 s gives "2 min".
            var minutes = (int)Math.Round(System.Convert.ToDouble(value) / 60);
            // The minute total is split with integer division: 4500 s is 75 min, shown as "1 h 15
            // min".
            return minutes < 60 ? $"{minutes} min" : $"{minutes / 60} h {minutes % 60} min";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
