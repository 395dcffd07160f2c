/*
 * Converts the content-types model to and from XML in the content-types namespace, through
 * explicit interface implementations, so callers must cast to the IXmlSerializer they need. Every
 * SerializeAsync expects the caller to have already written the element's start tag; it writes
 * attributes or children and then closes that element. Every DeserializeAsync expects the reader
 * on a start element and leaves it just past that element. The nested list serializer handles the
 * children of the root and calls back into the Default and Override implementations through its
 * parent reference.
 */
using System;
using System.Collections.Generic;
using Solridex.Core;
using System.Xml;
using System.Threading.Tasks;

namespace Solridex.InSync.Packages
{
    public class ContentTypesSerializer :
        IXmlSerializer<ContentTypes>,
        IXmlSerializer<ContentTypeDefault>,
        IXmlSerializer<ContentTypeOverride>
    {
        public const string NAMESPACE_CT = "http://schemas.openxmlformats.org/package/2006/content-types";

        public ContentTypesSerializer()
        {
            // Passing this lets the list serializer reach the Default and Override
            // implementations, which can only be called through an interface cast.
            contentTypeListSerializer = new ContentTypeListSerializer(this);
        }

        async Task IXmlSerializer<ContentTypes>.SerializeAsync(ContentTypes element, XmlWriter xmlWriter)
        {
            // A null Items list writes an empty root; an empty but non-null list also writes the
            // namespace declaration.
            if (element.Items != null)
                await contentTypeListSerializer.SerializeAsync(element.Items, xmlWriter);
            else
                xmlWriter.WriteEndElement();
        }

        async Task<ContentTypes> IXmlSerializer<ContentTypes>.DeserializeAsync(XmlReader xmlReader)
        {
            var data = new ContentTypes();

            // The root's name and namespace are not checked; any start element is accepted.
            if (!xmlReader.IsStartElement()) throw new InvalidOperationException();

            if (xmlReader.IsEmptyElement)
            {
                // An empty root yields Items == null rather than an empty list, and the reader
                // moves past the element.
                xmlReader.Read();
                return data;
            }

            // The list serializer consumes the root's children and its end tag.
            data.Items = await contentTypeListSerializer.DeserializeAsync(xmlReader);

            return data;
        }

        async Task IXmlSerializer<ContentTypeDefault>.SerializeAsync(ContentTypeDefault element, XmlWriter xmlWriter)
        {
            // Null properties are omitted as attributes rather than written empty.
            if (element.Extension != null)
            {
                xmlWriter.WriteAttributeString("Extension", null, element.Extension);
            }
            if (element.ContentType != null)
            {
                xmlWriter.WriteAttributeString("ContentType", null, element.ContentType);
            }
            // Closes the Default start element that ContentTypeListSerializer opened before
            // calling this method.
            xmlWriter.WriteEndElement();
        }

        async Task<ContentTypeDefault> IXmlSerializer<ContentTypeDefault>.DeserializeAsync(XmlReader xmlReader)
        {
            var data = new ContentTypeDefault();

            if (!xmlReader.IsStartElement()) throw new InvalidOperationException();

            // Only attributes with no namespace and a known local name are read; any others are
            // ignored.
            if (xmlReader.AttributeCount != 0)
            {
                if (xmlReader.MoveToFirstAttribute())
                {
                    do
                    {
                        if (xmlReader.NamespaceURI == "")
                        {
                            switch (xmlReader.LocalName)
                            {
                                case "Extension":
                                    // On an attribute node ReadContentAsString returns the
                                    // attribute value. For example, <Default Extension="xml"
                                    // ContentType="text/xml"/> gives Extension "xml" and
                                    // ContentType "text/xml".
                                    data.Extension = xmlReader.ReadContentAsString();
                                    break;
                                case "ContentType":
                                    data.ContentType = xmlReader.ReadContentAsString();
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    while (xmlReader.MoveToNextAttribute());
                }

                // Moves back from the attributes to the element, so the IsEmptyElement check below
                // sees the element itself.
                xmlReader.MoveToElement();
            }

            // Both branches leave the reader on the node after this element, which the list loop
            // relies on. Read steps past a self-closing tag, and SkipAsync skips any child content
            // unread.
            if (xmlReader.IsEmptyElement)
            {
                xmlReader.Read();
                return data;
            }

            await xmlReader.SkipAsync();

            return data;
        }

        async Task IXmlSerializer<ContentTypeOverride>.SerializeAsync(ContentTypeOverride element, XmlWriter xmlWriter)
        {
            if (element.PartName != null)
            {
                xmlWriter.WriteAttributeString("PartName", null, element.PartName);
            }
            if (element.ContentType != null)
            {
                xmlWriter.WriteAttributeString("ContentType", null, element.ContentType);
            }
            // Closes the Override start element that ContentTypeListSerializer opened.
            xmlWriter.WriteEndElement();
        }

        async Task<ContentTypeOverride> IXmlSerializer<ContentTypeOverride>.DeserializeAsync(XmlReader xmlReader)
        {
            // Mirrors the Default reader, with PartName in place of Extension.
            var data = new ContentTypeOverride();

            if (!xmlReader.IsStartElement()) throw new InvalidOperationException();

            if (xmlReader.AttributeCount != 0)
            {
                if (xmlReader.MoveToFirstAttribute())
                {
                    do
                    {
                        if (xmlReader.NamespaceURI == "")
                        {
                            switch (xmlReader.LocalName)
                            {
                                case "PartName":
                                    data.PartName = xmlReader.ReadContentAsString();
                                    break;
                                case "ContentType":
                                    data.ContentType = xmlReader.ReadContentAsString();
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    while (xmlReader.MoveToNextAttribute());
                }

                xmlReader.MoveToElement();
            }

            if (xmlReader.IsEmptyElement)
            {
                xmlReader.Read();
                return data;
            }

            await xmlReader.SkipAsync();

            return data;
        }
        #region Internal Serializers
        /// <summary>
        /// Created in the constructor and used only for the root's child list.
        /// </summary>
        Core.IXmlSerializer<List<ContentTypeItem>> contentTypeListSerializer;
        class ContentTypeListSerializer : Core.IXmlSerializer<List<ContentTypeItem>>
        {
            private ContentTypesSerializer parent;

            public ContentTypeListSerializer(ContentTypesSerializer parent)
            {
                this.parent = parent;
            }

            async Task IXmlSerializer<List<ContentTypeItem>>.SerializeAsync(List<ContentTypeItem> element, XmlWriter xmlWriter)
            {
                // Declares the "CT" prefix only when the namespace is not already in scope, so the
                // child elements below are written with that prefix.
                if (xmlWriter.LookupPrefix(NAMESPACE_CT) == null) xmlWriter.WriteAttributeString("xmlns", "CT", null, NAMESPACE_CT);
                foreach (var item in element)
                {
                    // Items of any other ContentTypeItem subtype are written as nothing.
                    if (item is ContentTypeDefault)
                    {
                        xmlWriter.WriteStartElement("Default", NAMESPACE_CT);
                        await ((IXmlSerializer<ContentTypeDefault>)parent).SerializeAsync((ContentTypeDefault)item, xmlWriter);
                    }
                    else if (item is ContentTypeOverride)
                    {
                        xmlWriter.WriteStartElement("Override", NAMESPACE_CT);
                        await ((IXmlSerializer<ContentTypeOverride>)parent).SerializeAsync((ContentTypeOverride)item, xmlWriter);
                    }
                }
                // Closes the root element that the caller opened.
                xmlWriter.WriteEndElement();
            }

            async Task<List<ContentTypeItem>> IXmlSerializer<List<ContentTypeItem>>.DeserializeAsync(XmlReader xmlReader)
            {
                var data = new List<ContentTypeItem>();
                if (!xmlReader.IsStartElement()) throw new InvalidOperationException();
                // IsEmptyElement must be captured before Read, because afterwards it describes the
                // next node.
                bool wasEmpty = xmlReader.IsEmptyElement;
                // Returns early at end of input or for a self-closing root; otherwise the reader
                // is now on the first child.
                if (!xmlReader.Read() || wasEmpty) return data; // Empty elements have no children
                while (true)
                {
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (xmlReader.NamespaceURI == NAMESPACE_CT)
                            {
                                switch (xmlReader.LocalName)
                                {
                                    case "Default":
                                        var item1 = await ((IXmlSerializer<ContentTypeDefault>)parent).DeserializeAsync(xmlReader);
                                        data.Add(item1);
                                        // No Read here: the child deserializer has already moved
                                        // the reader past the element.
                                        continue;
                                    case "Override":
                                        var item2 = await ((IXmlSerializer<ContentTypeOverride>)parent).DeserializeAsync(xmlReader);
                                        data.Add(item2);
                                        continue;
                                    default:
                                        // Unknown elements in the content-types namespace are
                                        // skipped with their whole subtree.
                                        await xmlReader.SkipAsync();
                                        continue;
                                }
                            }
                            // Elements from other namespaces are skipped in the same way.
                            await xmlReader.SkipAsync();
                            continue;
                        case XmlNodeType.EndElement:
                            // The first end tag reached at this level is the root's own end tag.
                            // Consuming it leaves the reader past the root.
                            xmlReader.ReadEndElement();
                            return data;
                    }
                    // Text, whitespace, comments and other non-element nodes are stepped over.
                    await xmlReader.SkipAsync();
                    continue;
                }
            }
        }
        #endregion
    }
}
