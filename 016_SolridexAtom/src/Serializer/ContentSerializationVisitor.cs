/*
 * Writes each content kind into an Atom content element that is already open: the type attribute
 * first, since attributes must come before any text or child nodes, then the body. Only
 * TextContent may lack a type; every other kind throws InvalidOperationException without one.
 */
using System;
using System.Threading.Tasks;
using System.Xml;

namespace Solridex.Atom.Serializer
{
    class ContentSerializationVisitor : IContentVisitor<XmlWriter, Task>
    {
        public async Task Visit(TextContent inlineTextContent, XmlWriter xmlWriter)
        {
            if (inlineTextContent.Type != null)
                xmlWriter.WriteAttributeString("type", inlineTextContent.Type);

            await xmlWriter.WriteStringAsync(inlineTextContent.Text);
        }

        public async Task Visit(XmlStringContent inlineXmlContent, XmlWriter xmlWriter)
        {
            if (inlineXmlContent.Type != null)
                xmlWriter.WriteAttributeString("type", inlineXmlContent.Type);
            else
                throw new InvalidOperationException("XmlStringContent must have a type attribute");

            using (XmlReader reader = inlineXmlContent.GetXmlReader())
            {
                // Copies the nodes parsed from the XML string into the output, and true also
                // copies default attributes from the reader.
                await xmlWriter.WriteNodeAsync(reader, true);
            }
        }

        public async Task Visit(BinaryContent inlineBinaryContent, XmlWriter xmlWriter)
        {
            if (inlineBinaryContent.Type != null)
                xmlWriter.WriteAttributeString("type", inlineBinaryContent.Type);
            else
                throw new InvalidOperationException("BinaryContent must have a type attribute");

            // The bytes are written as one base64 string, which the reader's InlineBase64 branch
            // decodes for any type that is neither text nor XML.
            string base64Encoded = Convert.ToBase64String(inlineBinaryContent.Bytes);
            await xmlWriter.WriteStringAsync(base64Encoded);
        }

        public Task Visit(ExternalContent externalContent, XmlWriter xmlWriter)
        {
            if (externalContent.Type != null)
                xmlWriter.WriteAttributeString("type", externalContent.Type);
            else
                throw new InvalidOperationException("ExternalContent must have a type attribute");

            // External content has attributes and no body, so a completed task is returned without
            // awaiting anything.
            xmlWriter.WriteAttributeString("src", externalContent.Src.ToString());

            return Task.FromResult(0);
        }

        public async Task Visit<TObject>(XmlObjectContent<TObject> xmlObjectContent, XmlWriter xmlWriter)
        {
            if (xmlObjectContent.Type != null)
                xmlWriter.WriteAttributeString("type", xmlObjectContent.Type);
            else
                throw new InvalidOperationException("XmlObjectContent must have a type attribute");

            await xmlObjectContent.WriteToAsync(xmlWriter);
        }
    }
}
