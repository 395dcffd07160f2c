/*
 * Read an element's text as a nullable int or a Keys value, returning null instead of throwing
 * when the text doesn't parse. In either case, reading the content moves the reader past the
 * element.
 */
using System.Windows.Forms;
using System.Xml;

namespace Solridex.InSync
{
    public static class XmlReaderExtensions
    {
        public static int? ReadElementContentAsNullableInt32(this XmlReader xmlReader)
        {
            return int.TryParse(xmlReader.ReadElementContentAsString(), out int value)
                ? (int?)value
                : null;
        }

        public static Keys? ReadElementContentAsNullableKey(this XmlReader xmlReader)
        {
            // Enum.TryParse accepts key names such as "F5", comma-separated combinations, and
            // plain numbers, even numbers that match no named key.
            return System.Enum.TryParse(xmlReader.ReadElementContentAsString(), out Keys value)
                ? (Keys?)value
                : null;
        }
    }
}
