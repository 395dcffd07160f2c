/*
 * Streams an Atom document as a request body: the constructor fixes the Content-Type, and
 * SerializeToStreamAsync writes the document through AtomXmlSerializer into the outgoing stream
 * when the body is sent.
 */
namespace Solridex.InSync.ServiceProxy.Content
{
  using System.IO;
  using System.Net;
  using System.Net.Http;
  using System.Net.Http.Headers;
  using System.Threading.Tasks;
  using System.Xml;
  using Solridex.Atom;
  using Solridex.Atom.Serializer;
  using Solridex.Core;

  /// <summary>
  /// An Atom entry or feed as a request body, written with AtomXmlSerializer as UTF-8
  /// application/atom+xml.
  /// </summary>
  internal class AtomHttpContent : HttpContent
  {
    private readonly Document document;

    public AtomHttpContent(Document document)
    {
      this.document = document;
      // The charset names utf-8 to match the encoding given to the XmlWriter below.
      this.Headers.ContentType = new MediaTypeHeaderValue(ServiceProxy.AtomMediaType) { CharSet = "utf-8" };
    }

    protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
    {
      using (var xmlWriter = XmlWriter.Create(stream, new XmlWriterSettings { Async = true, Encoding = TextEncodings.UTF8 }))
      {
        await new AtomXmlSerializer().SerializeAsync(this.document, xmlWriter);
        // Flushing asynchronously moves the writer's buffered output into the stream before the
        // using block disposes the writer.
        await xmlWriter.FlushAsync();
      }
    }

    protected override bool TryComputeLength(out long length)
    {
      // No length is known until the XML has been written, so none is reported.
      length = -1;
      return false;
    }
  }
}
