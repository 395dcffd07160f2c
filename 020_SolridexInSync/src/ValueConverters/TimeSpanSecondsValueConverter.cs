using System;
using System.Globalization;
using System.Windows.Data;

namespace Solridex.InSync.ValueConverters
{
    /// <summary>
    /// Shows a recording position or length as seconds, as a slider needs it, and turns the
    /// slider's seconds back into a TimeSpan. A missing value shows as 0.
    /// </summary>
    public class TimeSpanSecondsValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TimeSpan timeSpan)
            {
                return timeSpan.TotalSeconds;
            }

            return 0.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double seconds)
            {
                return TimeSpan.FromSeconds(seconds);
            }

            return Binding.DoNothing;
        }
    }
}
