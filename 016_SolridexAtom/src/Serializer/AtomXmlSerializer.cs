/*
 * Converts Atom entries and feeds to and from XML. Writing goes through
 * AsyncDocumentSerializationVisitor: ApplyVisitor selects the entry or feed branch, the shared
 * metadata elements follow, and then come the entry's content, written by
 * ContentSerializationVisitor, or each nested entry of a feed. Reading starts at DeserializeAsync,
 * which refreshes the cached name-table strings, moves to the root element and descends through
 * ReadFeedAsync, ReadEntryAsync and the smaller readers. Each reader consumes exactly its own
 * element. Element names and link attribute names are matched by reference against the cached
 * strings, so UpdateNameTable has to run before any reading.
 */
using Solridex.Core;
using System;
using System.Threading.Tasks;
using System.Xml;

namespace Solridex.Atom.Serializer
{
    /// <summary>
    /// Binds one writer for the whole document and writes every element in the Atom namespace; each
    /// SerializeAsync call creates a new instance.
    /// </summary>
    internal class AsyncDocumentSerializationVisitor : IDocumentVisitor<Task>
    {
        public AsyncDocumentSerializationVisitor(XmlWriter xmlWriter)
        {
            this.xmlWriter = xmlWriter;
        }

        /// <summary>
        /// Writes the id, title, updated, author and link elements first, then the optional content
        /// element, then the closing tag. A feed calls this for each nested entry, so the same
        /// checks apply to every entry.
        /// </summary>
        public async Task Visit(Entry entry)
        {
            await xmlWriter.WriteStartElementAsync(null, "entry", "http://www.w3.org/2005/Atom");

            await WriteDocumentElementsAsync(entry);

            if (entry.Content != null)
                await WriteContentAsync(xmlWriter, entry.Content);

            await xmlWriter.WriteEndElementAsync();
        }

        private async Task WriteDocumentElementsAsync(Document document)
        {
            // Every entry and feed needs an id; a null one throws after the start tag of this
            // document has already been written.
            if (null == document.Id)
                throw new InvalidOperationException("Unable to serialize document with missing id");
            xmlWriter.WriteElementString("id", "http://www.w3.org/2005/Atom", document.Id.ToString());

            PlainText plainText = document.Title as PlainText;
            // The null check runs before the type check so that a missing title gets its own
            // message, since the as cast would also give null in that case.
            if (document.Title == null)
                throw new InvalidOperationException("Unable to serialize document without a title");
            if (plainText == null)
                throw new InvalidOperationException("Only plain text can be serialized as the document title");
            xmlWriter.WriteElementString("title", "http://www.w3.org/2005/Atom", plainText.Text);

            // A null Updated falls back to the current local time, so serializing the same
            // document twice can write different updated values.
            var updated = document.Updated.GetValueOrDefault(DateTimeOffset.Now);
            xmlWriter.WriteElementString("updated", "http://www.w3.org/2005/Atom", updated.ToAtomDateString());

            // The author element is written only when a name exists, so a Person with a null Name
            // produces no author element.
            if (document.Author != null && document.Author.Name != null)
            {
                xmlWriter.WriteStartElement("author", "http://www.w3.org/2005/Atom");
                xmlWriter.WriteElementString("name", "http://www.w3.org/2005/Atom", document.Author.Name);
                xmlWriter.WriteEndElement();
            }

            // Attributes are written in the order rel, title, href, type, and a null rel, title or
            // type is left out. The href attribute is always written from Uri.
            foreach (var link in document.Links)
            {
                xmlWriter.WriteStartElement("link", "http://www.w3.org/2005/Atom");
                if (link.Rel != null)
                {
                    xmlWriter.WriteAttributeString("rel", link.Rel);
                }
                if (link.Title != null)
                {
                    xmlWriter.WriteAttributeString("title", link.Title);
                }
                xmlWriter.WriteAttributeString("href", link.Uri.ToString());
                if (link.MediaType != null)
                {
                    xmlWriter.WriteAttributeString("type", link.MediaType);
                }
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Opens the content element, lets the content visitor write the type and other attributes
        /// plus the body, then writes an end element.
        /// </summary>
        private async Task WriteContentAsync(XmlWriter xmlWriter, Content content)
        {
            xmlWriter.WriteStartElement("content", "http://www.w3.org/2005/Atom");

            await content.ApplyVisitor(contentSerializationVisitor, xmlWriter);

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes the feed's own metadata before its entries, and each entry becomes a complete
        /// nested entry element.
        /// </summary>
        public async Task Visit(Feed feed)
        {
            await xmlWriter.WriteStartElementAsync(null, "feed", "http://www.w3.org/2005/Atom");

            await WriteDocumentElementsAsync(feed);

            foreach (Entry entry in feed.Entries)
            {
                await Visit(entry);
            }

            await xmlWriter.WriteEndElementAsync();
        }

        private XmlWriter xmlWriter;
        /// <summary>
        /// One content visitor serves every entry written by this instance; it has no fields of its
        /// own.
        /// </summary>
        ContentSerializationVisitor contentSerializationVisitor = new ContentSerializationVisitor();
    }

    /// <summary>
    /// One object implements all three serializer interfaces. The three SerializeAsync overloads
    /// act the same because dispatch follows the document's runtime type. The cached name-table
    /// fields carry state from one DeserializeAsync call to the next.
    /// </summary>
    public class AtomXmlSerializer : IXmlSerializer<Document>, IXmlSerializer<Entry>, IXmlSerializer<Feed>
    {
        public async Task SerializeAsync(Document document, XmlWriter xmlWriter)
        {
            IDocumentVisitor<Task> visitor = new AsyncDocumentSerializationVisitor(xmlWriter);
            await document.ApplyVisitor(visitor);
        }

        public async Task SerializeAsync(Entry entry, XmlWriter xmlWriter)
        {
            IDocumentVisitor<Task> visitor = new AsyncDocumentSerializationVisitor(xmlWriter);
            await entry.ApplyVisitor(visitor);
        }

        public async Task SerializeAsync(Feed feed, XmlWriter xmlWriter)
        {
            IDocumentVisitor<Task> visitor = new AsyncDocumentSerializationVisitor(xmlWriter);
            await feed.ApplyVisitor(visitor);
        }

        /// <summary>
        /// Holds the reader name table that the NT_ fields came from; each of those fields holds
        /// the atomized instance of one Atom name in that table.
        /// </summary>
        private XmlNameTable xmlNameTable;

        private object NT_Namespace_Atom;
        private object NT_Element_entry;
        private object NT_Element_feed;
        private object NT_Element_id;
        private object NT_Element_title;
        private object NT_Element_updated;
        private object NT_Element_link;
        private object NT_Element_content;
        private object NT_Element_author;
        private object NT_Element_name;
        private object NT_Attribute_rel;
        private object NT_Attribute_title;
        private object NT_Attribute_href;
        private object NT_Attribute_type;

        /// <summary>
        /// XmlReader returns LocalName and NamespaceURI as strings atomized in its NameTable, and
        /// Add returns those same instances, so the later ReferenceEquals tests work as string
        /// comparisons. The cache is rebuilt only when the reader's table differs by reference from
        /// the last one. Both title fields get the same instance because Add returns the existing
        /// entry.
        /// </summary>
        private void UpdateNameTable(XmlReader xmlReader)
        {
            if (ReferenceEquals(xmlNameTable, xmlReader.NameTable))
            {
                return;
            }
            xmlNameTable = xmlReader.NameTable;
            NT_Namespace_Atom = xmlNameTable.Add("http://www.w3.org/2005/Atom");
            NT_Element_entry = xmlNameTable.Add("entry");
            NT_Element_feed = xmlNameTable.Add("feed");
            NT_Element_id = xmlNameTable.Add("id");
            NT_Element_title = xmlNameTable.Add("title");
            NT_Element_updated = xmlNameTable.Add("updated");
            NT_Element_link = xmlNameTable.Add("link");
            NT_Element_content = xmlNameTable.Add("content");
            NT_Element_author = xmlNameTable.Add("author");
            NT_Element_name = xmlNameTable.Add("name");
            NT_Attribute_rel = xmlNameTable.Add("rel");
            NT_Attribute_title = xmlNameTable.Add("title");
            NT_Attribute_href = xmlNameTable.Add("href");
            NT_Attribute_type = xmlNameTable.Add("type");
        }

        public async Task<Document> DeserializeAsync(XmlReader xmlReader)
        {
            // This has to run before the ReferenceEquals tests below, and it runs even for a
            // reader that the next check rejects.
            UpdateNameTable(xmlReader);

            // Every read below uses async XmlReader methods, which throw unless the reader was
            // created with Async = true, so this check fails early with a clearer message.
            if (!xmlReader.Settings.Async)
            {
                throw new ArgumentException("AtomXmlSerializer requires an XmlReader with the setting: Async = true", "xmlReader");
            }

            // Skips the declaration, whitespace, comments and any other non-element nodes to reach
            // the root. A reader already on an element is used as it is, and running out of input
            // throws.
            while (xmlReader.NodeType != XmlNodeType.Element)
            {
                if (!(await xmlReader.ReadAsync()))
                    throw new InvalidOperationException("Unable to read from XmlReader");
                if (xmlReader.NodeType == XmlNodeType.None)
                    throw new InvalidOperationException("Unable to read from XmlReader");
            }

            // Only entry or feed in the Atom namespace are accepted as the root; any other
            // namespace or local name throws.
            if (ReferenceEquals(NT_Namespace_Atom, xmlReader.NamespaceURI))
            {
                string local = xmlReader.LocalName;
                if (ReferenceEquals(NT_Element_entry, local))
                {
                    return await ReadEntryAsync(xmlReader);
                }
                else if (ReferenceEquals(NT_Element_feed, local))
                {
                    return await ReadFeedAsync(xmlReader);
                }
                else
                {
                    throw new InvalidOperationException(@"Unexpected root element: " + xmlReader.LocalName);
                }
            }
            else
            {
                throw new InvalidOperationException(@"Unexpected element namespace at root: " + xmlReader.NamespaceURI);
            }

        }

        /// <summary>
        /// Reads an author element. An empty element is consumed and yields null instead of a
        /// Person. Otherwise each Atom name child sets Name, with the last one winning, and every
        /// other child element is skipped whole.
        /// </summary>
        async Task<Person> ReadPersonAsync(XmlReader xmlReader)
        {
            Person person = new Person();
            if (xmlReader.IsEmptyElement)
            {
                // Read in the empty element
                xmlReader.ReadStartElement();
                return null;
            }
            // Read in the element and move to the first child
            xmlReader.ReadStartElement();
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (ReferenceEquals(NT_Namespace_Atom, xmlReader.NamespaceURI))
                        {
                            string local = xmlReader.LocalName;
                            if (ReferenceEquals(NT_Element_name, local))
                            {
                                person.Name = xmlReader.ReadElementContentAsString();
                                break;
                            }
                        }
                        await xmlReader.SkipAsync();
                        break;
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return person;
                    // Text, whitespace and comments between children are stepped over one node at
                    // a time, and running out of input throws instead of looping.
                    default:
                        if (!(await xmlReader.ReadAsync()))
                            throw new InvalidOperationException("Unable to read from XmlReader");
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a link from its attributes alone. rel defaults to alternate when absent, title
        /// and type stay null, and href is parsed as a relative or absolute Uri; without href the
        /// Link's Uri is null. Attributes match by local name whatever their namespace, unknown
        /// ones are ignored, and an element with no attributes throws.
        /// </summary>
        async Task<Link> ReadLinkAsync(XmlReader xmlReader)
        {
            if (!xmlReader.HasAttributes || !xmlReader.MoveToFirstAttribute())
            {
                throw new InvalidOperationException("Unable to read attributes from link");
            }
            string relString = @"alternate";
            string titleString = null;
            string typeString = null;
            Uri uri = null;
            do
            {
                string ns = xmlReader.NamespaceURI;
                string local = xmlReader.LocalName;
                string value = xmlReader.ReadContentAsString();
                if (ReferenceEquals(NT_Attribute_rel, local))
                {
                    relString = value;
                }
                else if (ReferenceEquals(NT_Attribute_title, local))
                {
                    titleString = value;
                }
                else if (ReferenceEquals(NT_Attribute_type, local))
                {
                    typeString = value;
                }
                else if (ReferenceEquals(NT_Attribute_href, local))
                {
                    if (!Uri.TryCreate(value, UriKind.RelativeOrAbsolute, out uri))
                        throw new InvalidOperationException("Unable to parse link href: " + value);
                }
            }
            while (xmlReader.MoveToNextAttribute());
            // Moving back from the attributes to the element lets SkipAsync consume the whole link
            // element, children included.
            if (!xmlReader.MoveToElement())
            {
                throw new InvalidOperationException();
            }
            await xmlReader.SkipAsync();
            return new Link(uri, relString, titleString, typeString);
        }

        /// <summary>
        /// Chooses how to read content from its attributes. For example, text gives InlineText.
        /// text/xml and application/atom+xml end in /XML or +XML and give InlineXML, because that
        /// test runs before the TEXT/ prefix test. text/plain gives InlineText and image/png gives
        /// InlineBase64. html and xhtml reach the default case of the final switch and throw
        /// NotImplementedException.
        /// </summary>
        async Task<Content> ReadContentAsync(XmlReader xmlReader)
        {
            Uri src = null;
            string contentTypeString = null;
            ContentType contentType = ContentType.InlineText;
            if (xmlReader.HasAttributes && xmlReader.MoveToFirstAttribute())
            {
                do
                {
                    string ns = xmlReader.NamespaceURI;
                    string local = xmlReader.LocalName;
                    string value = xmlReader.ReadContentAsString();

                    // Here attribute names are compared by string value rather than by name-table
                    // reference, and src and type match whatever their namespace.
                    switch (local)
                    {
                        case "src":
                            if (!Uri.TryCreate(value, UriKind.RelativeOrAbsolute, out src))
                                throw new InvalidOperationException("Unable to parse link href: " + value);
                            break;
                        case "type":
                            contentTypeString = value;
                            string upperType = contentTypeString.ToUpperInvariant();
                            switch (upperType)
                            {
                                case "TEXT":
                                    contentType = ContentType.InlineText;
                                    break;
                                case "HTML":
                                    contentType = ContentType.InlineHTML;
                                    break;
                                case "XHTML":
                                    contentType = ContentType.InlineXHTML;
                                    break;
                                default:
                                    if (upperType.EndsWith("+XML") || upperType.EndsWith("/XML"))
                                    {
                                        contentType = ContentType.InlineXML;
                                    }
                                    else if (upperType.StartsWith("TEXT/"))
                                    {
                                        contentType = ContentType.InlineText;
                                    }
                                    else
                                    {
                                        contentType = ContentType.InlineBase64;
                                    }
                                    break;

                            }
                            break;
                        default:
                            break;

                    }

                }
                while (xmlReader.MoveToNextAttribute());
                if (!xmlReader.MoveToElement())
                {
                    throw new InvalidOperationException();
                }
            }
            // An empty content element becomes ExternalContent and has to carry src, and its type
            // string is null when no type attribute was given. A non-empty element is read inline
            // even when src is present.
            if (xmlReader.IsEmptyElement)
            {
                if (null == src)
                {
                    throw new InvalidOperationException("Empty content element must have a src attribute");
                }
                xmlReader.ReadStartElement();
                return new ExternalContent(src, contentTypeString);
            }

            switch (contentType)
            {
                case ContentType.InlineText:
                    {
                        // The TextContent gets a null Type even when the type attribute was, for
                        // example, text/plain, because only the text is passed on.
                        string textString = await xmlReader.ReadElementContentAsStringAsync();
                        return new TextContent(textString);
                    }
                case ContentType.InlineXML:
                    {
                        // Steps inside content and skips whitespace to reach its first child
                        // element. ReadOuterXmlAsync captures that element's markup and moves past
                        // it, and ReadEndElement then expects the closing content tag.
                        xmlReader.ReadStartElement();

                        if (await xmlReader.MoveToContentAsync() != XmlNodeType.Element)
                            throw new InvalidOperationException("Entry did not contain XML content");

                        string xmlString = await xmlReader.ReadOuterXmlAsync();
                        xmlReader.ReadEndElement();
                        return new XmlStringContent(contentTypeString, xmlString);
                    }
                case ContentType.InlineBase64:
                    {
                        string base64String = await xmlReader.ReadElementContentAsStringAsync();
                        // Invalid base64 makes Convert.FromBase64String throw FormatException.
                        byte[] binaryData = Convert.FromBase64String(base64String);
                        return new BinaryContent(binaryData, contentTypeString);
                    }
                default:
                    throw new NotImplementedException("Content type not supported: " + contentTypeString);
            }

        }

        /// <summary>
        /// Reads a title. With no type attribute, or with a type equal to text in any letter case,
        /// the element's text becomes PlainText; any other type, such as html, throws
        /// NotImplementedException. The method is static, uses none of the cached names, and
        /// compares attribute names as plain strings.
        /// </summary>
        static async Task<Text> ReadTextAsync(XmlReader xmlReader)
        {
            bool isPlainText = true;
            if (xmlReader.HasAttributes && xmlReader.MoveToFirstAttribute())
            {
                do
                {
                    string ns = xmlReader.NamespaceURI;
                    string local = xmlReader.LocalName;
                    string value = xmlReader.ReadContentAsString();

                    switch (local)
                    {
                        case "type":
                            string upperType = value.ToUpperInvariant();
                            switch (upperType)
                            {
                                case "TEXT":
                                    isPlainText = true;
                                    break;
                                default:
                                    isPlainText = false;
                                    break;
                            }
                            break;
                    }
                }
                while (xmlReader.MoveToNextAttribute());
                if (!xmlReader.MoveToElement())
                {
                    throw new InvalidOperationException();
                }
            }

            if (isPlainText)
            {
                string titleString = await xmlReader.ReadElementContentAsStringAsync();
                return new PlainText(titleString);
            }
            throw new NotImplementedException("Only Plain Text content is currently supported");
        }

        /// <summary>
        /// Reads an entry element into a new Entry. IsEmptyElement is read before ReadStartElement
        /// because afterwards it describes the next node, and an empty entry returns with every
        /// property unset.
        /// </summary>
        async Task<Entry> ReadEntryAsync(XmlReader xmlReader)
        {
            Entry entry = new Entry();
            bool isEmpty = xmlReader.IsEmptyElement;
            xmlReader.ReadStartElement();
            if (isEmpty)
                return entry;
            while (true)
            {
                // A repeated id, title, updated, author or content element overwrites the earlier
                // one, while each link is appended. Elements in other namespaces or with unknown
                // names are skipped whole.
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (ReferenceEquals(NT_Namespace_Atom, xmlReader.NamespaceURI))
                        {
                            string local = xmlReader.LocalName;
                            if (ReferenceEquals(NT_Element_id, local))
                            {
                                entry.Id = xmlReader.ReadElementContentAsUri();
                                break;
                            }
                            if (ReferenceEquals(NT_Element_title, local))
                            {
                                entry.Title = await ReadTextAsync(xmlReader);
                                break;
                            }
                            if (ReferenceEquals(NT_Element_updated, local))
                            {
                                entry.Updated = await xmlReader.ReadElementContentAsAtomDateAsync();
                                break;
                            }
                            if (ReferenceEquals(NT_Element_author, local))
                            {
                                entry.Author = await ReadPersonAsync(xmlReader);
                                break;
                            }
                            if (ReferenceEquals(NT_Element_link, local))
                            {
                                Link link = await ReadLinkAsync(xmlReader);
                                entry.Links.Add(link);
                                break;
                            }
                            if (ReferenceEquals(NT_Element_content, local))
                            {
                                entry.Content = await ReadContentAsync(xmlReader);
                                break;
                            }
                        }
                        await xmlReader.SkipAsync();
                        break;
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return entry;
                    // Whitespace, text and comments are skipped, and the EOF check stops an
                    // endless loop when input ends before the closing tag.
                    default:
                        if (xmlReader.EOF)
                            throw new InvalidOperationException("Unable to read from XmlReader");
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Delegates to the general reader and casts the result, so a document whose root is a feed
        /// makes the cast throw InvalidCastException. DeserializeAsync repeats the name-table
        /// refresh, where the reference check turns it into a no-op.
        /// </summary>
        async Task<Entry> IXmlSerializer<Entry>.DeserializeAsync(XmlReader xmlReader)
        {
            UpdateNameTable(xmlReader);
            return (Entry)await DeserializeAsync(xmlReader);
        }

        async Task<Feed> IXmlSerializer<Feed>.DeserializeAsync(XmlReader xmlReader)
        {
            UpdateNameTable(xmlReader);
            return (Feed)await DeserializeAsync(xmlReader);
        }

        /// <summary>
        /// Works like ReadEntryAsync but for a feed: nested entries are read in document order and
        /// appended, and the same metadata elements are recognised. A content element at feed level
        /// is not matched here, so it is skipped.
        /// </summary>
        async Task<Feed> ReadFeedAsync(XmlReader xmlReader)
        {
            Feed feed = new Feed();
            bool isEmpty = xmlReader.IsEmptyElement;
            xmlReader.ReadStartElement();
            if (isEmpty)
                return feed;
            while (true)
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (ReferenceEquals(NT_Namespace_Atom, xmlReader.NamespaceURI))
                        {
                            string local = xmlReader.LocalName;
                            if (ReferenceEquals(NT_Element_entry, local))
                            {
                                Entry entry = await ReadEntryAsync(xmlReader);
                                feed.Entries.Add(entry);
                                break;
                            }
                            if (ReferenceEquals(NT_Element_id, local))
                            {
                                feed.Id = xmlReader.ReadElementContentAsUri();
                                break;
                            }
                            if (ReferenceEquals(NT_Element_title, local))
                            {
                                feed.Title = await ReadTextAsync(xmlReader);
                                break;
                            }
                            if (ReferenceEquals(NT_Element_updated, local))
                            {
                                feed.Updated = await xmlReader.ReadElementContentAsAtomDateAsync();
                                break;
                            }
                            if (ReferenceEquals(NT_Element_author, local))
                            {
                                feed.Author = await ReadPersonAsync(xmlReader);
                                break;
                            }
                            if (ReferenceEquals(NT_Element_link, local))
                            {
                                Link link = await ReadLinkAsync(xmlReader);
                                feed.Links.Add(link);
                                break;
                            }
                        }
                        await xmlReader.SkipAsync();
                        break;
                    case XmlNodeType.EndElement:
                        xmlReader.ReadEndElement();
                        return feed;
                    default:
                        if (xmlReader.EOF)
                            throw new InvalidOperationException("Unable to read from XmlReader");
                        await xmlReader.SkipAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Lists the inline categories picked from the content type attribute; InlineHTML and
        /// InlineXHTML have no branch in the final switch of ReadContentAsync.
        /// </summary>
        enum ContentType { InlineText, InlineXHTML, InlineHTML, InlineBase64, InlineXML, ExternalContent };
    }
}
