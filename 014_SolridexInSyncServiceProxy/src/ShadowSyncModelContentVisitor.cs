/*
 * Turns a content item into a model object of type T. Only inline XML strings are read, through an
 * asynchronous XmlReader handed to the model serializer; every other content kind throws
 * NotSupportedException.
 */
using Solridex.Atom;
using Solridex.Core;
using Solridex.ShadowSync.Model.Serializers;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;

namespace Solridex.InSync.ServiceProxy {

    internal class ShadowSyncModelContentVisitor<T> : IContentVisitor<Task<T>> {

        public Task<T> Visit(BinaryContent inlineBinaryContent) {
            throw new NotSupportedException();
        }

        public Task<T> Visit(ExternalContent externalContent) {
            throw new NotSupportedException();
        }

        public async Task<T> Visit(XmlStringContent inlineXmlContent) {
            // The cast through object compiles for any T, but it throws InvalidCastException at
            // runtime unless the serializer implements IXmlSerializer for that T.
            IXmlSerializer<T> serializer = (IXmlSerializer<T>)(object)new XmlModelObjectSerializer();
            using (StringReader textReader = new StringReader(inlineXmlContent.XmlString))
            using (XmlReader xmlReader = XmlReader.Create(textReader, new XmlReaderSettings { Async = true })) {
                // Skips any declaration, whitespace and comments so the serializer starts on the
                // root element.
                await xmlReader.MoveToContentAsync();
                return await serializer.DeserializeAsync(xmlReader);
            }
        }

        public Task<T> Visit(TextContent inlineTextContent) {
            throw new NotSupportedException();
        }

        public Task<T> Visit<TObject>(XmlObjectContent<TObject> xmlObjectContent) {
            throw new NotSupportedException();
        }
    }
}
