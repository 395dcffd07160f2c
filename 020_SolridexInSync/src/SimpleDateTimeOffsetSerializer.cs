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
            // Older content in the current culture's format is still accepted.
            var text = await xmlReader.ReadElementContentAsStringAsync();
            return DateTimeOffset.TryParseExact(text, "o", CultureInfo.InvariantCulture, DateTimeStyles.None, out var value)
                || DateTimeOffset.TryParse(text, out value)
                ? (DateTimeOffset?)value
                : null;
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
