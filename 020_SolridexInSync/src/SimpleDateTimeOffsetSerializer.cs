using System;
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
            return DateTimeOffset.TryParse(await xmlReader.ReadElementContentAsStringAsync(), out var value)
                ? (DateTimeOffset?)value
                : null;
        }

        /// <summary>
        /// The caller writes the start element; this only writes content and the end. Null leaves
        /// the element empty, which reads back as null. ToString and TryParse both use the current
        /// culture.
        /// </summary>
        public async Task SerializeAsync(DateTimeOffset? element, XmlWriter xmlWriter)
        {
            if (element != null)
            {
                xmlWriter.WriteString(element.Value.ToString());
            }

            await xmlWriter.WriteEndElementAsync();
        }
    }
}
