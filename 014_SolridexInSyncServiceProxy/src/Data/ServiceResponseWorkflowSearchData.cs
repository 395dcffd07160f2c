using System;
using Solridex.ShadowSync.Model;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// A workflow search result. It counts as transcribed once its entry links to its content
    /// ("Current Content As HTML").
    /// </summary>
    public class ServiceResponseWorkflowSearchData : ServiceResponseTranscriptionData
    {
        public ServiceResponseWorkflowSearchData(
            Uri id,
            Uri transcriptionUri,
            Uri htmlContentFormatUri,
            Uri htmlDocumentFormatUri,
            Uri pdfDocumentFormatUri,
            Uri tiffDocumentFormatUri,
            Uri xpsDocumentFormatUri,
            Uri signaturesUri,
            Uri associatesUri,
            Uri commentUri,
            Uri tagsUri,
            Transcription transcription)
            : base(id, transcriptionUri, htmlContentFormatUri, htmlDocumentFormatUri, pdfDocumentFormatUri, tiffDocumentFormatUri, xpsDocumentFormatUri, signaturesUri, associatesUri, commentUri, tagsUri, transcription)
        {
        }

        public bool IsTranscribed => HtmlContentFormatUri != null;
    }
}
