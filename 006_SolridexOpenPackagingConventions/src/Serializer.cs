/*
 * Reads and writes the XML of package content-type lists and relationship lists. One Serializer
 * implements the IXmlSerializer contract for five element types through explicit implementations.
 * Two nested list serializers handle the child sequences and call back into it through interface
 * casts. Writing splits the work: the caller opens an element, and SerializeAsync adds its
 * attributes or children and then closes that element. Reading expects the reader on a start
 * element, throws InvalidOperationException otherwise, skips unknown attributes, elements and
 * other nodes, and leaves the reader after the whole element.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;

namespace Solridex.OpenPackagingConventions
{
    public class Serializer : IXmlSerializer<ContentTypes>, IXmlSerializer<ContentTypeDefault>, IXmlSerializer<ContentTypeOverride>, IXmlSerializer<Relationships>, IXmlSerializer<Relationship>
    {
        /// <summary>
        /// Content-types namespace; child elements are written and matched in it, and the list
        /// serializer declares it with the CT prefix when the writer has no prefix for it in scope.
        /// </summary>
        public const string NAMESPACE_CT = "http://schemas.openxmlformats.org/package/2006/content-types";
        /// <summary>
        /// Relationships namespace, used the same way with the REL prefix.
        /// </summary>
        public const string NAMESPACE_REL = "http://schemas.openxmlformats.org/package/2006/relationships";

        /// <summary>
        /// Each list serializer keeps this instance as its parent, so child elements are sent back
        /// through the explicit implementations below.
        /// </summary>
        public Serializer()
        {
            this.contentTypeListSerializer = new ContentTypeListSerializer(this);
            this.relationshipListSerializer = new RelationshipListSerializer(this);
        }
        /// Serializes <see cref="ContentTypes" /> to XML.
        /// <param name="element">Input data.</param>
        /// <param name="xmlWriter">XmlWriter to write XML to.</param>
        async Task IXmlSerializer<ContentTypes>.SerializeAsync(ContentTypes element, XmlWriter xmlWriter)
        {
            // The caller has already opened the element, and the list serializer writes the
            // children and closes it; with null Items the element is closed here and comes out
            // empty.
            if (element.Items != null)
                await contentTypeListSerializer.SerializeAsync(element.Items, xmlWriter);
            else xmlWriter.WriteEndElement();
        }
        /// Deserializes <see cref="ContentTypes" /> from XML.
        /// <param name="xmlReader">XmlReader to read XML from.</param>
        /// <returns>Returned object data.</returns>
        async Task<ContentTypes> IXmlSerializer<ContentTypes>.DeserializeAsync(XmlReader xmlReader)
        {
            var data = new ContentTypes();
            // The reader must sit on the start tag of the element; an end tag, text or end of
            // input throws.
            if (!xmlReader.IsStartElement())
                throw new InvalidOperationException();

            // An empty element is consumed with a single Read, leaving Items as the constructor
            // set it.
            if (xmlReader.IsEmptyElement)
            {
                xmlReader.Read();
                return data;
            }
            // Otherwise the list serializer reads the children and the end tag, leaving the reader
            // after the element.
            var arrItems = await contentTypeListSerializer.DeserializeAsync(xmlReader);
            data.Items = (List<Solridex.OpenPackagingConventions.ContentTypeItem>)arrItems;
            return data;
        }
        /// Serializes <see cref="ContentTypeDefault" /> to XML.
        /// <param name="element">Input data.</param>
        /// <param name="xmlWriter">XmlWriter to write XML to.</param>
        async Task IXmlSerializer<ContentTypeDefault>.SerializeAsync(ContentTypeDefault element, XmlWriter xmlWriter)
        {
            // Null properties are left out rather than written as empty attributes, and the
            // attributes carry no namespace.
            if (element.ContentType != null)
                xmlWriter.WriteAttributeString("ContentType", null, element.ContentType);
            if (element.Extension != null)
                xmlWriter.WriteAttributeString("Extension", null, element.Extension);
            // Closes the Default element that the list serializer started; nothing else is written
            // inside it.
            xmlWriter.WriteEndElement();
        }
        /// Deserializes <see cref="ContentTypeDefault" /> from XML.
        /// <param name="xmlReader">XmlReader to read XML from.</param>
        /// <returns>Returned object data.</returns>
        async Task<ContentTypeDefault> IXmlSerializer<ContentTypeDefault>.DeserializeAsync(XmlReader xmlReader)
        {
            var data = new ContentTypeDefault();
            if (!xmlReader.IsStartElement())
                throw new InvalidOperationException();

            // The reader moves onto each attribute in turn; a namespace of "" means an unprefixed
            // attribute, so prefixed attributes and xmlns declarations fall through and are
            // ignored.
            if (xmlReader.AttributeCount != 0)
            {
                if (xmlReader.MoveToFirstAttribute())
                {
                    do
                    {
                        switch (xmlReader.NamespaceURI)
                        {

                            case "":
                                switch (xmlReader.LocalName)
                                {
                                    case "ContentType":
                                        data.ContentType = xmlReader.ReadContentAsString();

                                        break;
                                    case "Extension":
                                        data.Extension = xmlReader.ReadContentAsString();

                                        break;
                                }
                                break;
                        }
                    } while (xmlReader.MoveToNextAttribute());
                    // Returns the reader to the element, so that IsEmptyElement and the Read or
                    // Skip below act on the element and not on the last attribute.
                    xmlReader.MoveToElement();
                }
            }

            // An empty element is passed with Read; one with content is skipped whole, end tag
            // included, so any child nodes are discarded. Either way the reader ends on the node
            // after this element, which is where the list loop expects it.
            if (xmlReader.IsEmptyElement)
            {
                xmlReader.Read();
                return data;
            }
            await xmlReader.SkipAsync();
            return data;
        }
        /// Serializes <see cref="ContentTypeOverride" /> to XML.
        /// <param name="element">Input data.</param>
        /// <param name="xmlWriter">XmlWriter to write XML to.</param>
        async Task IXmlSerializer<ContentTypeOverride>.SerializeAsync(ContentTypeOverride element, XmlWriter xmlWriter)
        {
            // Null attributes are omitted, and the Override element is closed after its two
            // attributes.
            if (element.ContentType != null)
                xmlWriter.WriteAttributeString("ContentType", null, element.ContentType);

            if (element.PartName != null)
                xmlWriter.WriteAttributeString("PartName", null, element.PartName);
            xmlWriter.WriteEndElement();
        }
        /// Deserializes <see cref="ContentTypeOverride" /> from XML.
        /// <param name="xmlReader">XmlReader to read XML from.</param>
        /// <returns>Returned object data.</returns>
        async Task<ContentTypeOverride> IXmlSerializer<ContentTypeOverride>.DeserializeAsync(XmlReader xmlReader)
        {
            var data = new ContentTypeOverride();
            if (!xmlReader.IsStartElement())
                throw new InvalidOperationException();

            // Same attribute walk as for Default, matching ContentType and PartName.
            if (xmlReader.AttributeCount != 0)
            {
                if (xmlReader.MoveToFirstAttribute())
                {
                    do
                    {
                        switch (xmlReader.NamespaceURI)
                        {

                            case "":
                                switch (xmlReader.LocalName)
                                {
                                    case "ContentType":
                                        data.ContentType = xmlReader.ReadContentAsString();

                                        break;
                                    case "PartName":
                                        data.PartName = xmlReader.ReadContentAsString();

                                        break;
                                }
                                break;
                        }
                    } while (xmlReader.MoveToNextAttribute());
                    xmlReader.MoveToElement();
                }
            }

            // Consumes the element the same way Default does.
            if (xmlReader.IsEmptyElement)
            {
                xmlReader.Read();
                return data;
            }
            await xmlReader.SkipAsync();
            return data;
        }
        /// Serializes <see cref="Relationships" /> to XML.
        /// <param name="element">Input data.</param>
        /// <param name="xmlWriter">XmlWriter to write XML to.</param>
        async Task IXmlSerializer<Relationships>.SerializeAsync(Relationships element, XmlWriter xmlWriter)
        {
            // Same contract as for content types: with null Items the opened element is simply
            // closed.
            if (element.Items != null)
                await relationshipListSerializer.SerializeAsync(element.Items, xmlWriter);
            else xmlWriter.WriteEndElement();
        }
        /// Deserializes <see cref="Relationships" /> from XML.
        /// <param name="xmlReader">XmlReader to read XML from.</param>
        /// <returns>Returned object data.</returns>
        async Task<Relationships> IXmlSerializer<Relationships>.DeserializeAsync(XmlReader xmlReader)
        {
            var data = new Relationships();
            if (!xmlReader.IsStartElement())
                throw new InvalidOperationException();

            // An empty element yields a Relationships with Items as constructed.
            if (xmlReader.IsEmptyElement)
            {
                xmlReader.Read();
                return data;
            }
            // The list serializer consumes the children and the end tag.
            var arrItems = await relationshipListSerializer.DeserializeAsync(xmlReader);
            data.Items = (List<Solridex.OpenPackagingConventions.Relationship>)arrItems;
            return data;
        }
        /// Serializes <see cref="Relationship" /> to XML.
        /// <param name="element">Input data.</param>
        /// <param name="xmlWriter">XmlWriter to write XML to.</param>
        async Task IXmlSerializer<Relationship>.SerializeAsync(Relationship element, XmlWriter xmlWriter)
        {
            // Attributes are written in the order Type, Target, Id, TargetMode, each only when
            // non-null; Type is written in its Uri string form.
            if (null != element.Type)
                xmlWriter.WriteAttributeString("Type", null, element.Type.ToString());

            if (element.Target != null)
                xmlWriter.WriteAttributeString("Target", null, element.Target);

            if (element.Id != null)
                xmlWriter.WriteAttributeString("Id", null, element.Id);

            // TargetModeString is written verbatim, just as it was read.
            if(element.TargetModeString != null)
                xmlWriter.WriteAttributeString("TargetMode", null, element.TargetModeString);
            
            xmlWriter.WriteEndElement();
        }
        /// Deserializes <see cref="Relationship" /> from XML.
        /// <param name="xmlReader">XmlReader to read XML from.</param>
        /// <returns>Returned object data.</returns>
        async Task<Relationship> IXmlSerializer<Relationship>.DeserializeAsync(XmlReader xmlReader)
        {
            var data = new Relationship();
            if (!xmlReader.IsStartElement())
                throw new InvalidOperationException();

            if (xmlReader.AttributeCount != 0)
            {
                if (xmlReader.MoveToFirstAttribute())
                {
                    do
                    {
                        switch (xmlReader.NamespaceURI)
                        {

                            case "":
                                switch (xmlReader.LocalName)
                                {
                                    case "Type":
                                        Uri uri;
                                        if (Uri.TryCreate(xmlReader.ReadContentAsString(),
                                            UriKind.Absolute, out uri))
                                        {
                                            data.Type = uri;
                                        }
                                        else
                                        {
                                            data.Type = null;
                                        }
                                        break;
                                    case "Target":
                                        data.Target = xmlReader.ReadContentAsString();

                                        break;
                                    case "Id":
                                        data.Id = xmlReader.ReadContentAsString();

                                        break;
                                    case "TargetMode":
                                        // Kept as a raw string; it is not parsed into an enum
                                        // here.
                                        data.TargetModeString = xmlReader.ReadContentAsString();
                                        
                                        break;
                                }
                                break;
                        }
                    } while (xmlReader.MoveToNextAttribute());
                    xmlReader.MoveToElement();
                }
            }

            // Consumes the element as the Default and Override readers do.
            if (xmlReader.IsEmptyElement)
            {
                xmlReader.Read();
                return data;
            }
            await xmlReader.SkipAsync();
            return data;
        }
        /// <summary>
        /// Handles the mixed Default and Override child sequence of a ContentTypes element.
        /// </summary>
        private readonly IXmlSerializer<List<ContentTypeItem>> contentTypeListSerializer;
        private class ContentTypeListSerializer : IXmlSerializer<List<ContentTypeItem>>
        {
            /// <summary>
            /// This is the owner whose explicit implementations serialize each child. The casts to
            /// the interface are needed because those members are not reachable on the class
            /// itself.
            /// </summary>
            private Serializer parent;
            public ContentTypeListSerializer(Serializer parent)
            {
                this.parent = parent;
            }
            async Task IXmlSerializer<List<ContentTypeItem>>.SerializeAsync(List<ContentTypeItem> element, XmlWriter xmlWriter)
            {
                // LookupPrefix returns null only when the namespace is not in scope, so the CT
                // declaration is added once to the caller's open element. If that element was
                // opened in this namespace, the declaration is not repeated.
                if (xmlWriter.LookupPrefix(NAMESPACE_CT) == null)
                    xmlWriter.WriteAttributeString("xmlns", "CT", null, NAMESPACE_CT);
                // Each child gets a start tag that the parent serializer then closes. Null
                // entries, and items that are neither ContentTypeDefault nor ContentTypeOverride,
                // fail both type tests and are skipped.
                foreach (var child in element)
                {
                    if (child is ContentTypeDefault)
                    {
                        xmlWriter.WriteStartElement("Default", NAMESPACE_CT);
                        await ((IXmlSerializer<ContentTypeDefault>)parent).SerializeAsync((ContentTypeDefault)child, xmlWriter);
                        continue;
                    }
                    if (child is ContentTypeOverride)
                    {
                        xmlWriter.WriteStartElement("Override", NAMESPACE_CT);
                        await ((IXmlSerializer<ContentTypeOverride>)parent).SerializeAsync((ContentTypeOverride)child, xmlWriter);
                        continue;
                    }
                }
                // Closes the element that the caller opened.
                xmlWriter.WriteEndElement();
            }
            async Task<List<ContentTypeItem>> IXmlSerializer<List<ContentTypeItem>>.DeserializeAsync(XmlReader xmlReader)
            {
                var data = new List<ContentTypeItem>();
                if (!xmlReader.IsStartElement())
                    throw new InvalidOperationException();
                // IsEmptyElement is captured before Read moves off the start tag; an empty element
                // or end of input then returns an empty list.
                var isEmpty = xmlReader.IsEmptyElement;

                // Move to subelement
                if (!xmlReader.Read() || isEmpty)
                    return data;

                // Loops until it reaches the end tag of the enclosing element. The child readers
                // and SkipAsync each leave the reader on the next node, so every pass starts on a
                // new node.
                while (true)
                {
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xmlReader.NamespaceURI)
                            {
                                // Only Default and Override in the content-types namespace become
                                // items; any other element, in any namespace, is skipped together
                                // with its subtree.
                                case NAMESPACE_CT:
                                    switch (xmlReader.LocalName)
                                    {
                                        case "Default":
                                            var arrDefault = await ((IXmlSerializer<ContentTypeDefault>)parent).DeserializeAsync(xmlReader);
                                            data.Add(arrDefault);
                                            break;

                                        case "Override":
                                            var arrOverride = await ((IXmlSerializer<ContentTypeOverride>)parent).DeserializeAsync(xmlReader);
                                            data.Add(arrOverride);
                                            break;

                                        default:
                                            await xmlReader.SkipAsync();
                                            break;
                                    }
                                    break;

                                default:
                                    await xmlReader.SkipAsync();
                                    break;
                            }
                            break;

                        // Consumes the enclosing end tag, so the caller's reader sits just after
                        // the whole list.
                        case XmlNodeType.EndElement:
                            xmlReader.ReadEndElement();
                            return data;

                        // Whitespace, text, comments and other non-element nodes are passed over.
                        default:
                            await xmlReader.SkipAsync();
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Handles the Relationship children of a Relationships element, in the same way as the
        /// content-type list.
        /// </summary>
        private readonly IXmlSerializer<List<Relationship>> relationshipListSerializer;
        private class RelationshipListSerializer : IXmlSerializer<List<Relationship>>
        {
            private Serializer parent;
            public RelationshipListSerializer(Serializer parent)
            {
                this.parent = parent;
            }
            async Task IXmlSerializer<List<Relationship>>.SerializeAsync(List<Relationship> element, XmlWriter xmlWriter)
            {
                // Declares the REL prefix on the caller's open element only when the namespace is
                // not yet in scope.
                if (xmlWriter.LookupPrefix(NAMESPACE_REL) == null)
                    xmlWriter.WriteAttributeString("xmlns", "REL", null, NAMESPACE_REL);
                foreach (var child in element)
                {
                    // Null entries are skipped; each remaining one gets a start tag that the
                    // Relationship serializer closes.
                    if (child != null)
                    {
                        xmlWriter.WriteStartElement("Relationship", NAMESPACE_REL);
                        await ((IXmlSerializer<Relationship>)parent).SerializeAsync(child, xmlWriter);
                    }
                }
                xmlWriter.WriteEndElement();
            }
            async Task<List<Relationship>> IXmlSerializer<List<Relationship>>.DeserializeAsync(XmlReader xmlReader)
            {
                var data = new List<Relationship>();
                if (!xmlReader.IsStartElement())
                    throw new InvalidOperationException();
                // As in the content-type list, this is captured before Read, and an empty element
                // or end of input gives an empty list.
                var isEmpty = xmlReader.IsEmptyElement;

                // Move to subelement
                if (!xmlReader.Read() || isEmpty)
                    return data;

                while (true)
                {
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xmlReader.NamespaceURI)
                            {
                                // Only Relationship elements in the relationships namespace are
                                // deserialized; everything else is skipped.
                                case NAMESPACE_REL:
                                    switch (xmlReader.LocalName)
                                    {
                                        case "Relationship":
                                            var arrRelationship = await ((IXmlSerializer<Relationship>)parent).DeserializeAsync(xmlReader);
                                            data.Add(arrRelationship);
                                            break;

                                        default:
                                            await xmlReader.SkipAsync();
                                            break;
                                    }
                                    break;

                                default:
                                    await xmlReader.SkipAsync();
                                    break;
                            }
                            break;

                        case XmlNodeType.EndElement:
                            // Consumes the Relationships end tag and returns.
                            xmlReader.ReadEndElement();
                            return data;

                        default:
                            await xmlReader.SkipAsync();
                            break;
                    }
                }
            }
        }
    }
}
