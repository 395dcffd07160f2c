using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Xml;

namespace Solridex.Core.XmlSerializers
{
    /// <summary>
    /// Reads and writes RFC 3339 date-times ("2020-01-02T10:30:00.25+02:00", "...Z"). Fractions
    /// of a second are kept to the tick. Empty text reads as null, and null writes an empty
    /// element.
    /// </summary>
    public class RFC3339Serializer : IXmlSerializer<DateTimeOffset?>
    {
        private const string UTC_FORMAT = "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF'Z'";
        private const string OFFSET_FORMAT = "yyyy-MM-dd'T'HH:mm:ss.FFFFFFFzzz";

        async Task<DateTimeOffset?> IXmlSerializer<DateTimeOffset?>.DeserializeAsync(XmlReader xmlReader)
        {
            return ParseDateTimeOffset(await xmlReader.ReadElementContentAsStringAsync());
        }

        /// <summary>
        /// The caller writes the start element; this writes the content and ends the element.
        /// </summary>
        Task IXmlSerializer<DateTimeOffset?>.SerializeAsync(DateTimeOffset? element, XmlWriter xmlWriter)
        {
            if (element.HasValue)
            {
                xmlWriter.WriteString(GetString(element.Value));
            }
            xmlWriter.WriteEndElement();
            return Task.FromResult(0);
        }

        /// <summary>
        /// A zero offset is written with a Z suffix, any other as +hh:mm or -hh:mm.
        /// </summary>
        public static string GetString(DateTimeOffset value)
        {
            if (value.Offset == TimeSpan.Zero)
            {
                return value.UtcDateTime.ToString(UTC_FORMAT, CultureInfo.InvariantCulture);
            }
            return value.ToString(OFFSET_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Null or empty text gives null; text that is not an RFC 3339 date-time with an offset
        /// throws FormatException.
        /// </summary>
        public static DateTimeOffset? ParseDateTimeOffset(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            DateTimeOffset result;
            if (DateTimeOffset.TryParseExact(value, UTC_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out result)
                || DateTimeOffset.TryParseExact(value, OFFSET_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return result;
            }
            throw new FormatException($"Invalid RFC 3339 date: {value}");
        }
    }
}
