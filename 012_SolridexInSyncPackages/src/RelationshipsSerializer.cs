/*
 * Reads and writes relationship lists as XML in the package relationships namespace. The caller
 * writes the opening element; the serializers then write attributes and children and always close
 * that element themselves. When reading, the list serializer walks the children of the current
 * element and passes each Relationship element in that namespace to the single-relationship
 * reader, which reads the attributes and then skips the rest of the element.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;

namespace Solridex.InSync.Packages
{
  class Relationships
  {
    public List<Relationship> Items { get; set; }
  }

  class Relationship
  {
    public string Id { get; set; }
    public string TargetMode { get; set; }
    public Uri Target { get; set; }
    public string Type { get; set; }
  }

  public class RelationshipsSerializer : IXmlSerializer<Relationships>, IXmlSerializer<Relationship>
  {
    public const string NAMESPACE_REL = "http://schemas.openxmlformats.org/package/2006/relationships";
    /// <summary>
    /// Reads and writes the children of a relationships element, and calls back into this class for
    /// each item.
    /// </summary>
    private IXmlSerializer<List<Relationship>> relationshipListSerializer;
    public RelationshipsSerializer()
    {
      this.relationshipListSerializer = new RelationshipsSerializer.RelationshipListSerializer(this);
    }
    async Task IXmlSerializer<Relationships>.SerializeAsync(Relationships element, XmlWriter xmlWriter)
    {
      // Both branches end the enclosing element. The list serializer closes it after writing the
      // items, and with no items it is closed here directly.
      if (element.Items != null)
      {
        await this.relationshipListSerializer.SerializeAsync(element.Items, xmlWriter);
      }
      else
      {
        xmlWriter.WriteEndElement();
      }
    }
    async Task<Relationships> IXmlSerializer<Relationships>.DeserializeAsync(XmlReader xmlReader)
    {
      var data = new Relationships();
      // The reader must be on a start element, otherwise InvalidOperationException is thrown.
      if (!xmlReader.IsStartElement())
        throw new InvalidOperationException();
      else if (xmlReader.IsEmptyElement)
      {
        // An empty element is consumed and Items stays null, not an empty list.
        xmlReader.Read();
        return data;
      }
      else
        data.Items = await this.relationshipListSerializer.DeserializeAsync(xmlReader);
      return data;
    }
    Task IXmlSerializer<Relationship>.SerializeAsync(Relationship element, XmlWriter xmlWriter)
    {
      // Null properties are left out, so they read back as null.
      if (element.Type != null)
        xmlWriter.WriteAttributeString("Type", null, element.Type);
      if (element.Target != null)
        xmlWriter.WriteAttributeString("Target", null, element.Target.ToString());
      if (element.Id != null)
        xmlWriter.WriteAttributeString("Id", null, element.Id);
      if (element.TargetMode != null)
        xmlWriter.WriteAttributeString("TargetMode", null, element.TargetMode);
      // Closes the Relationship element that the list serializer opened.
      xmlWriter.WriteEndElement();
      return Task.CompletedTask;
    }
    async Task<Relationship> IXmlSerializer<Relationship>.DeserializeAsync(XmlReader xmlReader)
    {
      var data = new Relationship();
      if (!xmlReader.IsStartElement())
        throw new InvalidOperationException();
      else if (xmlReader.AttributeCount != 0 && xmlReader.MoveToFirstAttribute())
      {
        do
        {
          if (xmlReader.NamespaceURI == "" && xmlReader.LocalName == "Type")
            data.Type = xmlReader.ReadContentAsString();
          else if (xmlReader.NamespaceURI == "" && xmlReader.LocalName == "Target")
          {
            Uri result;
            // Absolute and relative targets are kept. A target that is not a valid URI reads back as
            // null.
            if (Uri.TryCreate(xmlReader.ReadContentAsString(), UriKind.RelativeOrAbsolute, out result))
              data.Target = result;
            else
              data.Target = null;
          }
          else if (xmlReader.NamespaceURI == "" && xmlReader.LocalName == "Id")
            data.Id = xmlReader.ReadContentAsString();
          else if (xmlReader.NamespaceURI == "" && xmlReader.LocalName == "TargetMode")
            data.TargetMode = xmlReader.ReadContentAsString();
        }
        while (xmlReader.MoveToNextAttribute());
        // Returns the reader from the attributes to the element, so that IsEmptyElement below
        // describes the element.
        xmlReader.MoveToElement();
      }
      if (xmlReader.IsEmptyElement)
      {
        xmlReader.Read();
        return data;
      }
      // Skips a non-empty Relationship element, including any child content, and leaves the reader
      // after its end tag.
      await xmlReader.SkipAsync();
      return data;
    }

    private class RelationshipListSerializer : IXmlSerializer<List<Relationship>>
    {
      private RelationshipsSerializer parent;
      public RelationshipListSerializer(RelationshipsSerializer parent)
      {
        this.parent = parent;
      }
      async Task IXmlSerializer<List<Relationship>>.SerializeAsync(List<Relationship> element, XmlWriter xmlWriter)
      {
        // Declares the REL prefix on the enclosing element only when the namespace is not already
        // in scope. This must happen before any child element, while the start tag is still open.
        if (xmlWriter.LookupPrefix(RelationshipsSerializer.NAMESPACE_REL) == null)
          xmlWriter.WriteAttributeString("xmlns", "REL", null, RelationshipsSerializer.NAMESPACE_REL);
        foreach (Relationship element1 in element)
        {
          // Null items in the list are skipped.
          if (element1 != null)
          {
            xmlWriter.WriteStartElement("Relationship", RelationshipsSerializer.NAMESPACE_REL);
            await ((IXmlSerializer<Relationship>)this.parent).SerializeAsync(element1, xmlWriter);
          }
        }
        xmlWriter.WriteEndElement();
      }

      async Task<List<Relationship>> IXmlSerializer<List<Relationship>>.DeserializeAsync(XmlReader xmlReader)
      {
        var data = new List<Relationship>();
        if (!xmlReader.IsStartElement())
          throw new InvalidOperationException();
        bool isEmptyElement = xmlReader.IsEmptyElement;
        // The non-short-circuit | makes Read run even for an empty element. An empty element is
        // therefore consumed and returns an empty list.
        if (!xmlReader.Read() | isEmptyElement)
        {
          return data;
        }
        while (true)
        {
          switch (xmlReader.NodeType)
          {
            case XmlNodeType.Element:
              // Only Relationship elements in the relationships namespace become items; any other
              // element is skipped whole.
              if (xmlReader.NamespaceURI == RelationshipsSerializer.NAMESPACE_REL && xmlReader.LocalName == "Relationship")
              {
                Relationship element = await ((IXmlSerializer<Relationship>)this.parent).DeserializeAsync(xmlReader);
                data.Add(element);
              }
              else
              {
                await xmlReader.SkipAsync();
              }
              break;
            case XmlNodeType.EndElement:
              // Consumes the closing tag of the enclosing element, so the reader ends up after it.
              xmlReader.ReadEndElement();
              return data;
            default:
              // Text, whitespace and comments between items are skipped.
              await xmlReader.SkipAsync();
              break;
          }
        }
      }
    }
  }
}
