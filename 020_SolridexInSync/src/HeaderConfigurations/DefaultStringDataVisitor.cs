/*
 * Turns each kind of header data value into display text through the visitor pattern: dates and
 * moments use the culture-sensitive "d" and "g" formats, integers and URIs use ToString, text
 * passes through, and name data or an absent value yields null.
 */
using Solridex.Model.HeaderConfiguration;
using System;

namespace Solridex.InSync.HeaderConfigurations
{
    public class DefaultStringDataVisitor : IDataVisitor<string>
    {
        public DefaultStringDataVisitor()
        {
        }

        public string Visit(MomentData momentData)
        {
            return momentData.Data?.ToString("g");
        }

        public string Visit(UriData uriData)
        {
            return uriData.Data?.ToString();
        }

        public string Visit(NameData nameData)
        {
            return null;
        }

        public string Visit(TimeData timeData)
        {
            // Only Hours, Minutes and Seconds are carried over, so days and fractions drop out:
            // 1.02:30:15 shows as the short time for 02:30:15.
            if (timeData.Data is TimeSpan time)
            {
                // For now, we can get away with setting the time portion of a new DateTime to a TimeSpan
                var timeOfDay = new DateTime(1, 1, 1, time.Hours, time.Minutes, time.Seconds);
                return timeOfDay.ToShortTimeString();
            }
            return null;
        }

        public string Visit(DateData dateData)
        {
            return dateData.Data?.ToString("d");
        }

        public string Visit(IntegerData integerData)
        {
            return integerData.Data?.ToString();
        }

        public string Visit(TextData textData)
        {
            return textData.Data;
        }
    }
}
