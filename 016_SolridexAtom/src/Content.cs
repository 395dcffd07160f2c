/*
 * Defines the payload kinds an Atom entry can carry: plain text, decoded bytes, a reference to an
 * external URI, XML markup held as a string, and a typed object written through an IXmlSerializer.
 * Each subclass stores a media type string in the base class. Each one implements both
 * ApplyVisitor overloads by calling the visitor's Visit overload for its own static type, so a
 * visitor can act on the runtime kind without casts. ContentSerializationVisitor writes these
 * kinds out, and XmlSerializerContentVisitor turns the XML-bearing kinds back into objects.
 */
using Solridex.Core;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;

namespace Solridex.Atom
{
    public class BinaryContent : Content
    {
        public BinaryContent(byte[] bytes, string type) : base(type)
        {
            Bytes = bytes;
        }

        public byte[] Bytes { get; private set; }

        public override TOut ApplyVisitor<TOut>(IContentVisitor<TOut> visitor)
        {
            return visitor.Visit(this);
        }

        public override TOut ApplyVisitor<T, TOut>(IContentVisitor<T, TOut> visitor, T arg)
        {
            return visitor.Visit(this, arg);
        }
    }

    public abstract class Content
    {
        public Content(string type)
        {
            Type = type;
        }

        /// <summary>
        /// The overload with arg passes extra state to the visitor on each call;
        /// ContentSerializationVisitor uses it to receive the XmlWriter.
        /// </summary>
        public abstract TOut ApplyVisitor<TOut>(IContentVisitor<TOut> visitor);
        public abstract TOut ApplyVisitor<T, TOut>(IContentVisitor<T, TOut> visitor, T arg);
        /// <summary>
        /// Type may be null. TextContent's one-argument constructor leaves it null, while the
        /// serializing visitor throws for every other kind when it is missing.
        /// </summary>
        public string Type { get; private set; }

        /// <summary>
        /// Both factories default the type to text/xml through the XmlObjectContent constructors.
        /// The second also makes WriteToAsync start a named root element before the object is
        /// serialized.
        /// </summary>
        public static XmlObjectContent<TObject> Create<TObject>(TObject xmlObject, IXmlSerializer<TObject> serializer)
        {
            return new XmlObjectContent<TObject>(xmlObject, serializer);
        }

        public static XmlObjectContent<TObject> Create<TObject>(TObject xmlObject, IXmlSerializer<TObject> serializer, string rootElementName, string rootElementNamespace)
        {
            return new XmlObjectContent<TObject>(xmlObject, serializer, rootElementName, rootElementNamespace);
        }
    }

    public class ExternalContent : Content
    {
        public ExternalContent(Uri sourceUri, string type) : base(type)
        {
            Src = sourceUri;
        }

        public Uri Src { get; private set; }

        public override TOut ApplyVisitor<TOut>(IContentVisitor<TOut> visitor)
        {
            return visitor.Visit(this);
        }

        public override TOut ApplyVisitor<T, TOut>(IContentVisitor<T, TOut> visitor, T arg)
        {
            return visitor.Visit(this, arg);
        }
    }

    public class TextContent : Content
    {
        public TextContent(string text) : this(text, null)
        {
        }

        public TextContent(string text, string type) : base(type)
        {
            Text = text;
        }

        public string Text { get; private set; }

        public override TOut ApplyVisitor<TOut>(IContentVisitor<TOut> visitor)
        {
            return visitor.Visit(this);
        }

        public override TOut ApplyVisitor<T, TOut>(IContentVisitor<T, TOut> visitor, T arg)
        {
            return visitor.Visit(this, arg);
        }
    }

    public class XmlObjectContent<TObject> : Content
    {
        /// <summary>
        /// Stores only the serializer, and XmlObject stays at its default until it is set, so a
        /// write serializes whatever the property holds at that moment.
        /// </summary>
        public XmlObjectContent(IXmlSerializer<TObject> serializer, string type)
            : base(type)
        {
            this.serializer = serializer;
        }

        public XmlObjectContent(IXmlSerializer<TObject> serializer)
            : this(serializer, "text/xml")
        {
        }

        public XmlObjectContent(TObject xmlObject, IXmlSerializer<TObject> serializer)
            : this(serializer, "text/xml")
        {
            XmlObject = xmlObject;
        }

        public XmlObjectContent(TObject xmlObject, IXmlSerializer<TObject> serializer, string rootElementName, string rootElementNamespace)
            : this(xmlObject, serializer)
        {
            this.rootElementName = rootElementName;
            this.rootElementNamespace = rootElementNamespace;
        }

        public TObject XmlObject { get; set; }

        public override TOut ApplyVisitor<TOut>(IContentVisitor<TOut> visitor)
        {
            return visitor.Visit(this);
        }

        public override TOut ApplyVisitor<T, TOut>(IContentVisitor<T, TOut> visitor, T arg)
        {
            return visitor.Visit(this, arg);
        }

        /// <summary>
        /// Runs while the content element is open. With a root name it starts that element first,
        /// and when a namespace is also given it writes an explicit xmlns attribute for that
        /// namespace. With no root name the serializer writes straight into the current element.
        /// </summary>
        public async Task WriteToAsync(XmlWriter xmlWriter)
        {
            if (rootElementName != null)
            {
                if (rootElementNamespace != null)
                {
                    xmlWriter.WriteStartElement(rootElementName, rootElementNamespace);

                    xmlWriter.WriteAttributeString("xmlns", null, null, rootElementNamespace);
                }
                else
                {
                    xmlWriter.WriteStartElement(rootElementName);
                }
            }
            await serializer.SerializeAsync(XmlObject, xmlWriter);
        }

        private IXmlSerializer<TObject> serializer;

        private string rootElementName;
        private string rootElementNamespace;
    }

    public class XmlStringContent : Content
    {
        /// <summary>
        /// Takes the media type first and the XML markup second; the one-argument form defaults the
        /// type to text/xml.
        /// </summary>
        public XmlStringContent(string type, string content) : base(type)
        {
            XmlString = content;
        }

        public XmlStringContent(string xmlString) : this("text/xml", xmlString)
        {
        }

        public string XmlString { get; private set; }

        /// <summary>
        /// Returns a new reader over XmlString on each call, and the caller disposes it. Async =
        /// true is needed because ContentSerializationVisitor hands this reader to
        /// XmlWriter.WriteNodeAsync, which reads through the reader's async methods, and those
        /// methods require that setting.
        /// </summary>
        public XmlReader GetXmlReader()
        {
            XmlReaderSettings settings = new XmlReaderSettings() { Async = true };
            TextReader textReader = new StringReader(XmlString);
            return XmlReader.Create(textReader, settings);
        }

        public override TOut ApplyVisitor<TOut>(IContentVisitor<TOut> visitor)
        {
            return visitor.Visit(this);
        }

        public override TOut ApplyVisitor<T, TOut>(IContentVisitor<T, TOut> visitor, T arg)
        {
            return visitor.Visit(this, arg);
        }
    }
}
