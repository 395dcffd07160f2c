namespace Solridex.InSync.ServiceProxy.Content
{
  using System.IO;
  using System.Net;
  using System.Net.Http;
  using System.Threading.Tasks;
  using System.Xml;
  using Solridex.Core;

  /// <summary>
  /// A bare model (no Atom entry) as a request body: a UTF-8 XML document whose root element is
  /// elementName in namespaceString, its content written by the model's serializer.
  /// </summary>
  internal class ModelHttpContent<T> : HttpContent
  {
    private readonly T item;
    private readonly IXmlSerializer<T> serializer;
    private readonly string elementName;
    private readonly string namespaceString;

    public ModelHttpContent(T item, IXmlSerializer<T> serializer, string elementName, string namespaceString)
    {
      this.item = item;
      this.serializer = serializer;
      this.elementName = elementName;
      this.namespaceString = namespaceString;
    }

    protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
    {
      using (var xmlWriter = XmlWriter.Create(stream, new XmlWriterSettings { Async = true, Encoding = TextEncodings.UTF8 }))
      {
        xmlWriter.WriteStartElement(this.elementName, this.namespaceString);
        // The serializer writes the content and ends the element started here.
        await this.serializer.SerializeAsync(this.item, xmlWriter);
        await xmlWriter.FlushAsync();
      }
    }

    protected override bool TryComputeLength(out long length)
    {
      length = -1;
      return false;
    }
  }
}
