using System;
using System.Globalization;
using System.Xml;
using System.Threading.Tasks;
using Solridex.Core;

namespace Solridex.InSync
{
    /// <summary>
    /// An <see cref="IXmlSerializer{T}"/> that serializes between nullable <see cref="DateTimeOffset"/> values and their XML string format.
    /// </summary>
    public class SimpleDateTimeOffsetSerializer : IXmlSerializer<DateTimeOffset?>
    {
        public async Task<DateTimeOffset?> DeserializeAsync(XmlReader xmlReader)
        {
            // Empty or unparseable text gives null instead of an exception.
            return TryParse(await xmlReader.ReadElementContentAsStringAsync(), out var value)
                ? (DateTimeOffset?)value
                : null;
        }

        /// <summary>
        /// Reads the round-trip format written here; older content in the current culture's
        /// format is still accepted.
        /// </summary>
        internal static bool TryParse(string text, out DateTimeOffset value)
        {
            return DateTimeOffset.TryParseExact(text, "o", CultureInfo.InvariantCulture, DateTimeStyles.None, out value)
                || DateTimeOffset.TryParse(text, out value);
        }

        /// <summary>
        /// The caller writes the start element; this only writes content and the end. Null leaves
        /// the element empty, which reads back as null. Values are written in the culture-invariant
        /// round-trip format.
        /// </summary>
        public async Task SerializeAsync(DateTimeOffset? element, XmlWriter xmlWriter)
        {
            if (element != null)
            {
                xmlWriter.WriteString(element.Value.ToString("o", CultureInfo.InvariantCulture));
            }

            await xmlWriter.WriteEndElementAsync();
        }
    }
}
