using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;

namespace Solridex.Core
{
    public static class XmlWriterExtensions
    {
        /// <summary>
        /// Writes each item as its own localName element in namespaceURI; writeItem writes the
        /// item's content. The caller writes the wrapper element around the list.
        /// </summary>
        public static void WriteList<T>(
            this XmlWriter xmlWriter, IEnumerable<T> items, string localName, string namespaceURI, Action<XmlWriter, T> writeItem)
        {
            foreach (T item in items)
            {
                xmlWriter.WriteStartElement(localName, namespaceURI);
                writeItem(xmlWriter, item);
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// As WriteList, with an asynchronous item writer.
        /// </summary>
        public static async Task WriteListAsync<T>(
            this XmlWriter xmlWriter, IEnumerable<T> items, string localName, string namespaceURI, Func<T, XmlWriter, Task> writeItemAsync)
        {
            foreach (T item in items)
            {
                xmlWriter.WriteStartElement(localName, namespaceURI);
                await writeItemAsync(item, xmlWriter);
                xmlWriter.WriteEndElement();
            }
        }

        public static void WriteUri(this XmlWriter xmlWriter, Uri uri)
        {
            xmlWriter.WriteString(uri.ToString());
        }
    }
}
