// Stand-in for the ShadowSync server, which can't be had here: the XPS format of a transcription,
// built when asked as a one-page XPS package. XPS sets text only with an embedded font, and no font
// can be had here, so the page is a blank placeholder.
using System;
using System.IO;
using System.IO.Packaging;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Solridex.Atom;

namespace ShadowSyncServer
{
    public partial class Server
    {
        private const string XpsTitle = "Current XPS Content";
        private const string XpsMediaType = "application/vnd.ms-xpsdocument";
        private const string XpsNamespace = "http://schemas.microsoft.com/xps/2005/06";

        private Task<HttpResponseMessage> GetTranscriptionXpsFormatAsync(Call call) => Found(FindTranscription(call), record =>
            AtomAsync(Entry(call.Url, XpsTitle, new ExternalContent(new Uri(call.Url + "/File"), XpsMediaType))));

        private Task<HttpResponseMessage> GetTranscriptionXpsFileAsync(Call call) => Found(FindTranscription(call), record =>
            Task.FromResult(Bytes(XpsPackage(), XpsMediaType)));

        /// <summary>
        /// A fixed document sequence of one fixed document with one blank Letter page (96 dpi).
        /// </summary>
        private static byte[] XpsPackage()
        {
            using (var stream = new MemoryStream())
            {
                using (var package = Package.Open(stream, FileMode.Create, FileAccess.ReadWrite))
                {
                    var sequence = XpsPart(package, "/FixedDocumentSequence.fdseq", "application/vnd.ms-package.xps-fixeddocumentsequence+xml",
                        $"<FixedDocumentSequence xmlns=\"{XpsNamespace}\"><DocumentReference Source=\"/Documents/1/FixedDocument.fdoc\" /></FixedDocumentSequence>");
                    XpsPart(package, "/Documents/1/FixedDocument.fdoc", "application/vnd.ms-package.xps-fixeddocument+xml",
                        $"<FixedDocument xmlns=\"{XpsNamespace}\"><PageContent Source=\"Pages/1.fpage\" /></FixedDocument>");
                    XpsPart(package, "/Documents/1/Pages/1.fpage", "application/vnd.ms-package.xps-fixedpage+xml",
                        $"<FixedPage xmlns=\"{XpsNamespace}\" Width=\"816\" Height=\"1056\" xml:lang=\"en-US\" />");
                    package.CreateRelationship(sequence.Uri, TargetMode.Internal, XpsNamespace + "/fixedrepresentation");
                }
                return stream.ToArray();
            }
        }

        private static PackagePart XpsPart(Package package, string uri, string contentType, string xml)
        {
            var part = package.CreatePart(new Uri(uri, UriKind.Relative), contentType, CompressionOption.Normal);
            using (var stream = part.GetStream(FileMode.Create, FileAccess.Write))
            {
                var bytes = Encoding.UTF8.GetBytes(xml);
                stream.Write(bytes, 0, bytes.Length);
            }
            return part;
        }
    }
}
