/*
 * Turns XML-carrying content back into an object of type T. XmlStringContent is parsed with the
 * given serializer, and XmlObjectContent hands back its stored object. Text, binary and external
 * content throw NotImplementedException.
 */
using Solridex.Core;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;

namespace Solridex.Atom.Visitors
{
    public class XmlSerializerContentVisitor<T> : IContentVisitor<Task<T>>
        where T : class
    {
        private readonly IXmlSerializer<T> serializer;

        public XmlSerializerContentVisitor(IXmlSerializer<T> serializer)
        {
            this.serializer = serializer;
        }

        public Task<T> Visit(BinaryContent inlineBinaryContent)
        {
            throw new NotImplementedException("XmlSerializerContentVisitor cannot read BinaryContent");
        }

        public Task<T> Visit(ExternalContent externalContent)
        {
            throw new NotImplementedException("XmlSerializerContentVisitor cannot access ExternalContent");
        }

        public async Task<T> Visit(XmlStringContent inlineXmlContent)
        {
            using (StringReader stringReader = new StringReader(inlineXmlContent.XmlString))
            {
                XmlReaderSettings readerSettings = new XmlReaderSettings()
                {
                    Async = true
                };
                using (XmlReader xmlReader = XmlReader.Create(stringReader, readerSettings))
                {
                    // MoveToContent skips the declaration, whitespace and comments to reach the
                    // root element, and any other first content node throws.
                    if (xmlReader.MoveToContent() != XmlNodeType.Element)
                    {
                        throw new InvalidOperationException();
                    }
                    // Awaiting inside both using blocks keeps the XmlReader and the StringReader
                    // alive until deserialization finishes.
                    return await serializer.DeserializeAsync(xmlReader);
                }
            }
        }

        public Task<T> Visit(TextContent inlineTextContent)
        {
            throw new NotImplementedException("XmlSerializerContentVisitor cannot convert TextContent into XML");
        }

        public Task<T> Visit<TObject>(XmlObjectContent<TObject> xmlObjectContent)
        {
            // The as cast gives null, rather than throwing, when the stored object is not a T.
            return Task.FromResult(xmlObjectContent.XmlObject as T);
        }
    }
}
