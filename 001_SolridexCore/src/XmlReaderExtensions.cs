using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core.XmlSerializers;

namespace Solridex.Core
{
    /// <summary>
    /// Reads the text of the current element as a typed value and moves past the element. Empty
    /// text reads as null; text that is not a value of the type throws FormatException.
    /// </summary>
    public static class XmlReaderExtensions
    {
        /// <summary>
        /// Accepts "true"/"false" in any case, as bool.ToString writes them ("True"), and the XML
        /// forms "1"/"0".
        /// </summary>
        public static bool? ReadElementContentAsNullableBoolean(this XmlReader xmlReader)
        {
            string value = xmlReader.ReadElementContentAsString();
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            return bool.TryParse(value, out bool result) ? result : XmlConvert.ToBoolean(value);
        }

        public static int? ReadElementContentAsNullableInt32(this XmlReader xmlReader)
        {
            string value = xmlReader.ReadElementContentAsString();
            return string.IsNullOrEmpty(value) ? (int?)null : XmlConvert.ToInt32(value);
        }

        /// <summary>
        /// Reads the invariant form, as the writers produce with CultureInfo.InvariantCulture.
        /// </summary>
        public static decimal? ReadElementContentAsNullableDecimal(this XmlReader xmlReader)
        {
            string value = xmlReader.ReadElementContentAsString();
            return string.IsNullOrEmpty(value) ? (decimal?)null : XmlConvert.ToDecimal(value);
        }

        /// <summary>
        /// Absolute and relative URIs are both accepted.
        /// </summary>
        public static Uri ReadElementContentAsUri(this XmlReader xmlReader)
        {
            string value = xmlReader.ReadElementContentAsString();
            return string.IsNullOrEmpty(value) ? null : new Uri(value, UriKind.RelativeOrAbsolute);
        }

        /// <summary>
        /// Reads what DateTimeOffsetExtensions.ToAtomDateString writes: a bare date (midnight
        /// UTC) or an RFC 3339 date-time.
        /// </summary>
        public static DateTimeOffset? ReadElementContentAsAtomDateTimeOffset(this XmlReader xmlReader)
        {
            return ParseAtomDate(xmlReader.ReadElementContentAsString());
        }

        public static async Task<DateTimeOffset?> ReadElementContentAsAtomDateAsync(this XmlReader xmlReader)
        {
            return ParseAtomDate(await xmlReader.ReadElementContentAsStringAsync());
        }

        /// <summary>
        /// Reads "mm:ss" or "h:mm:ss", where the hours may exceed a day ("26:05:00").
        /// </summary>
        public static TimeSpan? ReadElementContentAsAtomTimeSpan(this XmlReader xmlReader)
        {
            string value = xmlReader.ReadElementContentAsString();
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            string[] parts = value.Split(':');
            switch (parts.Length)
            {
                case 2:
                    return new TimeSpan(0, ParseDigits(parts[0]), ParseDigits(parts[1]));
                case 3:
                    return new TimeSpan(ParseDigits(parts[0]), ParseDigits(parts[1]), ParseDigits(parts[2]));
                default:
                    throw new FormatException($"Invalid Atom time span: {value}");
            }
        }

        /// <summary>
        /// Reads a wrapper element whose children named localName in namespaceURI are each read by
        /// readItem, which must consume its whole element. Other children are skipped.
        /// </summary>
        public static List<T> ReadElementContentAsList<T>(
            this XmlReader xmlReader, string localName, string namespaceURI, Func<XmlReader, T> readItem)
        {
            var items = new List<T>();
            if (xmlReader.IsEmptyElement)
            {
                xmlReader.Read();
                return items;
            }

            xmlReader.ReadStartElement();
            while (xmlReader.MoveToContent() != XmlNodeType.EndElement)
            {
                if (IsItem(xmlReader, localName, namespaceURI))
                {
                    items.Add(readItem(xmlReader));
                }
                else
                {
                    xmlReader.Skip();
                }
            }
            xmlReader.ReadEndElement();
            return items;
        }

        public static async Task<List<T>> ReadElementContentAsListAsync<T>(
            this XmlReader xmlReader, string localName, string namespaceURI, Func<XmlReader, Task<T>> readItemAsync)
        {
            var items = new List<T>();
            if (xmlReader.IsEmptyElement)
            {
                await xmlReader.ReadAsync();
                return items;
            }

            xmlReader.ReadStartElement();
            while (await xmlReader.MoveToContentAsync() != XmlNodeType.EndElement)
            {
                if (IsItem(xmlReader, localName, namespaceURI))
                {
                    items.Add(await readItemAsync(xmlReader));
                }
                else
                {
                    await xmlReader.SkipAsync();
                }
            }
            xmlReader.ReadEndElement();
            return items;
        }

        private static bool IsItem(XmlReader xmlReader, string localName, string namespaceURI)
        {
            return xmlReader.NodeType == XmlNodeType.Element
                && xmlReader.LocalName == localName
                && xmlReader.NamespaceURI == (namespaceURI ?? string.Empty);
        }

        private static int ParseDigits(string value)
        {
            return int.Parse(value, NumberStyles.None, CultureInfo.InvariantCulture);
        }

        private static DateTimeOffset? ParseAtomDate(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            if (DateTimeOffset.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTimeOffset date))
            {
                return date;
            }
            return RFC3339Serializer.ParseDateTimeOffset(value);
        }
    }
}
