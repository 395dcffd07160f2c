/*
 * Writes a timestamp in the Atom forms that
 * XmlReaderExtensions.ReadElementContentAsAtomDateTimeOffset reads back: a bare date, a UTC
 * date-time ending in Z, or a date-time with its offset.
 */
using System;

namespace Solridex.Core
{
    public static class DateTimeOffsetExtensions
    {
        public static string ToAtomDateString(this DateTimeOffset dateTime)
        {
            if (dateTime.Offset == TimeSpan.Zero)
            {
                // Only an exact midnight at zero offset writes the bare date, and all three forms
                // drop any fraction of a second.
                if (dateTime.TimeOfDay == TimeSpan.Zero)
                {
                    return dateTime.ToUniversalTime().ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    return dateTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            else
            {
                return dateTime.ToString("yyyy-MM-ddTHH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
