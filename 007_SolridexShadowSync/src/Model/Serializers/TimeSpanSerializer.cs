/*
 * Converts nullable TimeSpan values to and from colon-separated element text; an extension method
 * also formats a span as minutes and seconds, or as total hours, minutes and seconds. The reader
 * tries three exact formats in turn. It then falls back to splitting on colons, so hour and minute
 * fields larger than a clock allows are still accepted. The writer picks the shortest of its forms
 * that fits the span's size.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;

namespace Solridex.ShadowSync.Model.Serializers
{
    internal static class TimeSpanExtensions
    {
        /// <summary>
        /// Hours come from TotalHours truncated, so 90 minutes gives "01:30:00" and 25 hours gives
        /// "25:00:00". Under an hour the hours field is left out, so 75 seconds gives "01:15".
        /// </summary>
        public static string ToAtomString(this TimeSpan timeSpan)
        {
            int hours = (int)timeSpan.TotalHours;
            int minutes = timeSpan.Minutes;
            int seconds = timeSpan.Seconds;

            if (hours == 0)
                return string.Format("{0:00}:{1:00}", minutes, seconds);

            return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        }
    }

    public class TimeSpanSerializer : IXmlSerializer<TimeSpan?>
    {
        private const string DAY_HOUR_MINUTE_SECOND_FORMAT = "dd:\\hh:\\mm\\:ss";
        private const string HOUR_MINUTE_SECOND_FORMAT = "hh\\:mm\\:ss";
        private const string MINUTE_SECOND_FORMAT = "mm\\:ss";
        private const string TOTALHOUR_MINUTE_SECOND_STRINGFORMAT = "{0:00}:{1:00}:{2:00}";

        Task<TimeSpan?> IXmlSerializer<TimeSpan?>.DeserializeAsync(XmlReader xmlReader)
        {
            var strValue = xmlReader.ReadElementContentAsString();
            if (!string.IsNullOrEmpty(strValue))
            {
                TimeSpan timeSpan;

                if (TimeSpan.TryParseExact(strValue, DAY_HOUR_MINUTE_SECOND_FORMAT, CultureInfo.InvariantCulture, TimeSpanStyles.None, out timeSpan))
                    return Task.FromResult((TimeSpan?)timeSpan);

                if (TimeSpan.TryParseExact(strValue, HOUR_MINUTE_SECOND_FORMAT, CultureInfo.InvariantCulture, TimeSpanStyles.None, out timeSpan))
                    return Task.FromResult((TimeSpan?)timeSpan);

                if (TimeSpan.TryParseExact(strValue, MINUTE_SECOND_FORMAT, CultureInfo.InvariantCulture, TimeSpanStyles.None, out timeSpan))
                    return Task.FromResult((TimeSpan?)timeSpan);

                // Fallback for text the exact formats reject. One piece is seconds, so "90" gives
                // 1 min 30 s. Two pieces are minutes and seconds, so "75:30" gives 1 h 15 min 30
                // s. Three are hours, minutes and seconds, so "30:00:00" gives 1 day 6 h. Any
                // other count, or a non-numeric piece, ends in the exception below.
                var pieces = strValue.Split(':');
                switch (pieces.Length)
                {
                    case 1:
                        Int32 seconds;
                        if (Int32.TryParse(strValue, out seconds))
                            return Task.FromResult((TimeSpan?)new TimeSpan(0, 0, seconds));
                        break;
                    case 2:
                        Int32 minutes, second;
                        if (Int32.TryParse(pieces[0], out minutes) && Int32.TryParse(pieces[1], out second))
                            return Task.FromResult((TimeSpan?)new TimeSpan(0, minutes, second));
                        break;
                    case 3:
                        Int32 hours, min, sec;
                        if (Int32.TryParse(pieces[0], out hours) && Int32.TryParse(pieces[1], out min) && Int32.TryParse(pieces[2], out sec))
                            return Task.FromResult((TimeSpan?)new TimeSpan(hours, min, sec));
                        break;
                }
                throw new InvalidOperationException("Unable to convert to TimeSpan: " + strValue);
            }
            // Empty element text reads as null.
            return Task.FromResult((TimeSpan?)null);
        }

        Task IXmlSerializer<TimeSpan?>.SerializeAsync(TimeSpan? element, XmlWriter xmlWriter)
        {
            // A null value leaves an empty element; the caller opens it and this method closes it
            // in every case.
            if (element == null)
            {
                xmlWriter.WriteEndElement();
                return Task.FromResult(0);
            }

            var elementValue = element.Value;

            // Spans under an hour are written as "mm:ss" and spans under a day as "hh:mm:ss".
            // Longer spans use total hours, so 26 h 5 min becomes "26:05:00".
            if (elementValue.TotalHours < 1)
                xmlWriter.WriteString(element.Value.ToString(MINUTE_SECOND_FORMAT));

            else if (elementValue.TotalDays < 1)
                xmlWriter.WriteString(element.Value.ToString(HOUR_MINUTE_SECOND_FORMAT));
            else
                xmlWriter.WriteString(String.Format(TOTALHOUR_MINUTE_SECOND_STRINGFORMAT, (int)elementValue.TotalHours, elementValue.Minutes, elementValue.Seconds));

            xmlWriter.WriteEndElement();

            return Task.FromResult(0);
        }
    }
}
