/*
 * Reads the data attached to a transcription: associates, preliminary signatures, comment, tags,
 * document format addresses and document files. Associates and signatures go through
 * GetModelFeedAsync, and tags through GetContainersAsync. The comment, format and file methods
 * send their own authenticated GET with sharedHttpClient and read the response directly. Every
 * method traces Start before its work and Stop in a finally block, so Stop is written on returns,
 * throws and cancellation alike.
 */
using Solridex.InSync.ServiceProxy.Containers;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.ServiceProxy.Extensions;
using Solridex.ShadowSync.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Atom = Solridex.Atom;

namespace Solridex.InSync.ServiceProxy
{
    public partial class ServiceProxy
    {
        /// <summary>
        /// The associates of a transcription ("Associates" link), each named by its entry title.
        /// </summary>
        public async Task<IEnumerable<ServiceResponseAssociateData>> GetTranscriptionAssociatesAsync(ISessionToken sessionToken, Uri associatesUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, associatesUri: {1}", nameof(GetTranscriptionAssociatesAsync), associatesUri);
            try
            {
                // The name comes from the entry title, not from the Associate model. A title that
                // is not plain text gives a null name, and entries whose content is not an
                // Associate are skipped.
                return await GetModelFeedAsync<Associate, ServiceResponseAssociateData>(sessionToken, associatesUri, (entry, item) => new ServiceResponseAssociateData(entry.Id, (entry.Title as Atom.PlainText)?.Text, item), cancellationToken);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The preliminary signatures of a transcription ("Preliminary Signatures" link), each named
        /// by its entry title.
        /// </summary>
        public async Task<IEnumerable<ServiceResponseSignatureData>> GetTranscriptionSignaturesAsync(ISessionToken sessionToken, Uri signaturesUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, signaturesUri: {1}", nameof(GetTranscriptionSignaturesAsync), signaturesUri);
            try
            {
                // Signatures are read as Authentication models, and entries holding anything else
                // are dropped; the entry title supplies the name, as for associates.
                return await GetModelFeedAsync<Authentication, ServiceResponseSignatureData>(sessionToken, signaturesUri, (entry, item) => new ServiceResponseSignatureData(entry.Id, (entry.Title as Atom.PlainText)?.Text, item), cancellationToken);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The comment of a transcription ("Comment" link), as plain text.
        /// </summary>
        public async Task<string> GetTranscriptionCommentAsync(ISessionToken sessionToken, Uri commentUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, commentUri: {1}", nameof(GetTranscriptionCommentAsync), commentUri);
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, commentUri))
                {
                    request.SetAuthenticationHeader(sessionToken);

                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                        }

                        // The body is read as text, with no Atom parsing, while the response is
                        // still open; the charset in the Content-Type header decides how the bytes
                        // are decoded.
                        return await response.Content.ReadAsStringAsync();
                    }
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        public async Task<IEnumerable<GenericContainer<TranscriptionTag>>> GetTranscriptionTagsAsync(ISessionToken sessionToken, Uri tagsUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, tagsUri: {1}", nameof(GetTranscriptionTagsAsync), tagsUri);
            try
            {
                var document = await GetAtomDocumentAsync(tagsUri, sessionToken, cancellationToken);
                // Every entry whose content reads as a TranscriptionTag becomes a generic
                // container around that tag.
                return await this.GetContainersAsync<TranscriptionTag, GenericContainer<TranscriptionTag>>(document);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Where the file of one document format of a transcription lies: the src of the content of
        /// the format's entry (resolved against the format's address). Null on 404.
        /// </summary>
        public async Task<Uri> GetTranscriptionDocumentFormatAsync(ISessionToken sessionToken, Uri documentFormatUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, documentFormatUri: {1}", nameof(GetTranscriptionDocumentFormatAsync), documentFormatUri);
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, documentFormatUri))
                {
                    request.SetAuthenticationHeader(sessionToken);

                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        // A 404 returns null instead of throwing, so callers must check for null.
                        // Only 200 is parsed, and any other status throws.
                        switch (response.StatusCode)
                        {
                            case HttpStatusCode.NotFound:
                                return null;
                            case HttpStatusCode.OK:
                                var entry = await response.Content.GetAtomEntryAsync();
                                // The entry must point at its file through external content;
                                // inline content of any kind is rejected with an exception.
                                if (!(entry.Content is Atom.ExternalContent externalContent))
                                {
                                    throw new InvalidOperationException("Document format has no src");
                                }
                                // Src may be relative. With a format address ending in
                                // /t/7/formats/pdf and Src "../files/7.pdf", the result ends in
                                // /t/7/files/7.pdf; an absolute Src is returned as it is.
                                return new Uri(documentFormatUri, externalContent.Src);
                            default:
                                throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                        }
                    }
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The file of a transcription document, read into memory.
        /// </summary>
        public async Task<Stream> GetTranscriptionFileAsync(ISessionToken sessionToken, Uri fileUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, fileUri: {1}", nameof(GetTranscriptionFileAsync), fileUri);
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, fileUri))
                {
                    request.SetAuthenticationHeader(sessionToken);

                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                        }

                        // The body is copied into memory because the response is disposed when the
                        // using block ends. The caller gets a stream it owns, and the whole file
                        // is held in memory at once.
                        var stream = new MemoryStream();
                        await response.Content.CopyToAsync(stream);
                        // CopyToAsync leaves the position at the end; without the rewind the
                        // caller's first read would return nothing.
                        stream.Position = 0;
                        return stream;
                    }
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
    }
}
