/*
 * Holds a transcription from the service with its entry Id and ten links. The constructor sets all
 * of them once into get-only properties, and the base keeps the Id and the Transcription. A null
 * argument is stored as null, so each link must be checked before use.
 */
using System;
using Solridex.ShadowSync.Model;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// A transcription with its alternate link (TranscriptionUri), the links to its document
    /// formats and to its signatures, associates, comment and tags; a missing link stays null.
    /// </summary>
    public class ServiceResponseTranscriptionData : ServiceResponseData<Transcription>
    {
        /// <summary>
        /// Ten Uri links sit between id and transcription, and ServiceResponseWorkflowSearchData
        /// forwards them in this same order; reordering them here means changing that call too.
        /// </summary>
        public ServiceResponseTranscriptionData(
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
            : base(id, transcription)
        {
            TranscriptionUri = transcriptionUri;
            // Whether this is null is what ServiceResponseWorkflowSearchData reports as
            // IsTranscribed.
            HtmlContentFormatUri = htmlContentFormatUri;
            HtmlDocumentFormatUri = htmlDocumentFormatUri;
            PdfDocumentFormatUri = pdfDocumentFormatUri;
            TiffDocumentFormatUri = tiffDocumentFormatUri;
            XpsDocumentFormatUri = xpsDocumentFormatUri;
            SignaturesUri = signaturesUri;
            AssociatesUri = associatesUri;
            CommentUri = commentUri;
            TagsUri = tagsUri;
        }

        public Uri TranscriptionUri { get; }

        public Uri HtmlContentFormatUri { get; }

        public Uri HtmlDocumentFormatUri { get; }

        public Uri PdfDocumentFormatUri { get; }

        public Uri TiffDocumentFormatUri { get; }

        public Uri XpsDocumentFormatUri { get; }

        public Uri SignaturesUri { get; }

        public Uri AssociatesUri { get; }

        public Uri CommentUri { get; }

        public Uri TagsUri { get; }
    }
}
