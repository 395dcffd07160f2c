/*
 * Wraps the HTTP calls for user and client settings, email verification, document type lists,
 * appointments and program or version metadata. Most methods follow one path: trace a Start event,
 * build an HttpRequestMessage, usually attach the session token's authentication header, send it
 * through the shared HttpClient, and demand a 200 status. They then parse the body as an Atom
 * entry or feed and return a typed result. Two error styles are mixed: some methods let every
 * exception reach the caller, while others log non-cancellation failures and return false or null.
 * Cancellation is rethrown in every method that catches exceptions. The obsolete integer overloads
 * build a Uri from serviceBaseURL and hand it to their Uri counterparts.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Solridex.Atom;
using Solridex.ShadowSync.Model;
using Solridex.InSync.ServiceProxy.Containers;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.ServiceProxy.Extensions;
using Solridex.InSync.ServiceProxy.ResponseSinks;

#endregion

namespace Solridex.InSync.ServiceProxy
{
    public partial class ServiceProxy
    {
        /// <summary>
        /// Hands the whole upload to UploadHelper.UploadFileAsync using the shared client, and
        /// reports success as a bool instead of throwing for ordinary failures.
        /// </summary>
        public async Task<bool> UploadDictationAsync(ISessionToken sessionToken, Uri uploadUri, string audioType, Stream dictationStream, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "UploadDictation, uploadUri: {0}", uploadUri);
            try
            {
                // The helper's bool is passed through unchanged, so a false from the helper and a
                // false from the catch below look the same to the caller.
                return await UploadHelper.UploadFileAsync(sharedHttpClient, sessionToken, uploadUri, audioType, dictationStream);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown rather than turned into false, so callers can tell an
                // aborted upload from a failed one; it is traced as Information, not Error.
                traceSource.TraceEvent(TraceEventType.Information, 0, "{0} Cancelled", nameof(UploadDictationAsync));
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is traced with its full text and then swallowed, and the
                // method reports false.
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(UploadDictationAsync), ex);
                return false;
            }
            finally
            {
                // Runs on every exit path, including the rethrow, so each Start event gets a
                // matching Stop.
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Has no catch, so transport errors, a non-200 status and a missing payload all reach the
        /// caller as exceptions. On success it pairs the Atom entry's Id with the deserialized
        /// settings.
        /// </summary>
        public async Task<ServiceResponseData<ClientUserSettings>> GetUserSettingsAsync(ISessionToken sessionToken, Uri userSettingsUri, CancellationToken cancellationToken)
        {
            // The format string is built in two steps: string.Format inserts the method name and a
            // literal "{0}", which TraceEvent then fills with the Uri, giving for example
            // "GetUserSettingsAsync, UserSettingsUri: <the uri>".
            traceSource.TraceEvent(TraceEventType.Start, 0, string.Format("{0}, UserSettingsUri: {1}", nameof(GetUserSettingsAsync), "{0}"), userSettingsUri);
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, userSettingsUri))
                {
                    // The request carries the caller's session token; the request is disposed with
                    // its using block, so it is never reused.
                    request.SetAuthenticationHeader(sessionToken);
                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        // Only exactly 200 counts as success; any other status, including other
                        // 2xx codes such as 204, becomes an InvalidOperationException.
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                        }
                        HttpContent content = response.Content;
                        // The same response content is parsed twice, first as an Atom entry to get
                        // its Id and then for the typed payload inside it.
                        Entry entry = await content.GetAtomEntryAsync();

                        ClientUserSettings shadowSyncUserSettings = await content.GetAtomContentAsync<ClientUserSettings>();
                        // A body that parses but yields no settings object is treated as an error
                        // rather than returned as null.
                        if (shadowSyncUserSettings == null)
                        {
                            throw new InvalidOperationException("shadowSyncUserSettings is null");
                        }
                        return new ServiceResponseData<ClientUserSettings>(entry.Id, shadowSyncUserSettings);
                    }
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Returns the raw response body, but only when that text is a key of
        /// Email_Verification_Status.NameToValue; otherwise it throws. Exceptions are not caught
        /// here, so the caller must handle them.
        /// </summary>
        public async Task<string> GetEmailVerificationAsync(ISessionToken sessionToken, Uri emailVerificationUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, string.Format("{0}, emailVerificationUri: {1}", nameof(GetEmailVerificationAsync), "{0}"), emailVerificationUri);
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, emailVerificationUri))
                {
                    request.SetAuthenticationHeader(sessionToken);
                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                        }
                        string verified = await response.Content.ReadAsStringAsync();
                        // Only the key lookup matters; the mapped int is discarded and the
                        // original string is returned to the caller.
                        if (!Email_Verification_Status.NameToValue.TryGetValue(verified, out int _))
                        {
                            throw new InvalidOperationException("Unable to get Email Verification Status.");
                        }
                        return verified;
                    }
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Asks the service to send a verification email by PUTting the text "Send" to the same
        /// kind of Uri that GetEmailVerificationAsync reads.
        /// </summary>
        public async Task<bool> SendEmailVerificationAsync(ISessionToken sessionToken, Uri emailVerificationUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(SendEmailVerificationAsync));
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, emailVerificationUri))
                {
                    string verified = "Send";
                    request.SetAuthenticationHeader(sessionToken);
                    // Encoding.Unicode is UTF-16 little-endian, so the body bytes are UTF-16 and
                    // StringContent marks the content type with that charset.
                    request.Content = new StringContent(verified, Encoding.Unicode, TextPlainMediaType);
                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        // A non-200 reply yields false rather than an exception; only transport or
                        // other failures reach the catch blocks.
                        return response.StatusCode == HttpStatusCode.OK;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown, matching UploadDictationAsync, so callers can tell an
                // abort from a refusal.
                traceSource.TraceEvent(TraceEventType.Information, 0, "{0} Cancelled", nameof(SendEmailVerificationAsync));
                throw;
            }
            catch (Exception ex)
            {
                // Other exceptions are logged and collapsed into false, the same result a non-200
                // status gives.
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(SendEmailVerificationAsync), ex);
                return false;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Fetches the Atom document through GetAtomDocumentAsync and converts it with
        /// GetContainersAsync. Only the first container is returned, or the default value when the
        /// conversion yields none. There is no tracing or catch here, so exceptions from either
        /// helper propagate.
        /// </summary>
        public async Task<ClientSettingsContainer> GetClientSettingsAsync(ISessionToken sessionToken, Uri clientSettingsUri, CancellationToken cancellationToken)
        {
            Document document = await GetAtomDocumentAsync(clientSettingsUri, sessionToken, cancellationToken);
            return (await this.GetContainersAsync<ClientSettings, ClientSettingsContainer>(document)).FirstOrDefault();
        }

        /// <summary>
        /// Same two-step fetch and conversion as GetClientSettingsAsync, producing a
        /// GenericContainer of ClientLabels; any further containers are ignored.
        /// </summary>
        public async Task<GenericContainer<ClientLabels>> GetClientLabelsAsync(ISessionToken sessionToken, Uri clientLabelsUri, CancellationToken cancellationToken)
        {
            Document document = await GetAtomDocumentAsync(clientLabelsUri, sessionToken, cancellationToken);
            return (await this.GetContainersAsync<ClientLabels, GenericContainer<ClientLabels>>(document)).FirstOrDefault();
        }

        /// <summary>
        /// Same request-and-parse path as GetUserSettingsAsync, but for ClientSupportInformation:
        /// exceptions propagate, and success pairs the entry Id with the payload.
        /// </summary>
        public async Task<ServiceResponseData<ClientSupportInformation>> GetClientSupportInformationAsync(ISessionToken sessionToken, Uri clientSupportInformationUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, string.Format("{0}, clientSupportInformationUri: {1}", nameof(GetClientSupportInformationAsync), "{0}"), clientSupportInformationUri);
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, clientSupportInformationUri))
                {
                    request.SetAuthenticationHeader(sessionToken);
                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                        }
                        HttpContent content = response.Content;
                        Entry entry = await content.GetAtomEntryAsync();

                        // Second parse of the same content, this time for the typed payload rather
                        // than the entry metadata.
                        ClientSupportInformation shadowSyncClientSupportInformation = await content.GetAtomContentAsync<ClientSupportInformation>();
                        if (shadowSyncClientSupportInformation == null)
                        {
                            // A missing payload is an error, so a non-null result always carries
                            // data.
                            throw new InvalidOperationException("shadowSyncClientSupportInformation is null");
                        }
                        return new ServiceResponseData<ClientSupportInformation>(entry.Id, shadowSyncClientSupportInformation);
                    }
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Same path as GetUserSettingsAsync for PasswordComplexitySettings; a non-200 status or an
        /// empty payload throws to the caller.
        /// </summary>
        public async Task<ServiceResponseData<PasswordComplexitySettings>> GetClientPasswordComplexitySettingsAsync(ISessionToken sessionToken, Uri clientPasswordComplexitySettingsUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, string.Format("{0}, clientPasswordComplexitySettingsUri: {1}", nameof(GetClientPasswordComplexitySettingsAsync), "{0}"), clientPasswordComplexitySettingsUri);
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, clientPasswordComplexitySettingsUri))
                {
                    request.SetAuthenticationHeader(sessionToken);
                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                        }
                        HttpContent content = response.Content;
                        Entry entry = await content.GetAtomEntryAsync();

                        PasswordComplexitySettings shadowSyncPasswordComplexitySetings = await content.GetAtomContentAsync<PasswordComplexitySettings>();
                        if (shadowSyncPasswordComplexitySetings == null)
                        {
                            throw new InvalidOperationException("shadowSyncPasswordComplexitySetings is null");
                        }
                        return new ServiceResponseData<PasswordComplexitySettings>(entry.Id, shadowSyncPasswordComplexitySetings);
                    }
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Reads an Atom feed and turns each entry into a ServiceResponseDocumentTypeLocationData
        /// built from the entry Id and a key/value pair found in its content. The list keeps feed
        /// order. Entries whose content yields no UriKeyValueConstruct are skipped silently, so an
        /// all-unmatched feed returns an empty list.
        /// </summary>
        public async Task<IEnumerable<ServiceResponseDocumentTypeLocationData>> GetDocumentTypeLocationsAsync(ISessionToken sessionToken, Uri documentTypeLocationsUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, string.Format("{0}, documentTypeLocationsUri: {1}", nameof(GetDocumentTypeLocationsAsync), "{0}"), documentTypeLocationsUri);
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, documentTypeLocationsUri))
                {
                    request.SetAuthenticationHeader(sessionToken);
                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                        }
                        HttpContent content = response.Content;
                        Feed feed = await content.GetAtomFeedAsync();
                        // A null feed or a null Entries collection throws, while a feed with zero
                        // entries passes and returns an empty list.
                        if (feed == null || feed.Entries == null)
                        {
                            throw new InvalidOperationException("Feed is empty");
                        }
                        // One visitor instance is shared by all entries in the loop.
                        var visitor = new ShadowSyncModelContentVisitor<UriKeyValueConstruct>();
                        var documentTypeLocations = new List<ServiceResponseDocumentTypeLocationData>();
                        foreach (Entry entry in feed.Entries)
                        {
                            // Entries are visited one at a time in order; each await finishes
                            // before the next entry is examined.
                            UriKeyValueConstruct uriKeyValueConstruct = await entry.Content.ApplyVisitor(visitor);
                            if (uriKeyValueConstruct != null)
                            {
                                // Key and Value come straight from the construct, and the entry Id
                                // is kept so the caller can address that entry later.
                                documentTypeLocations.Add(new ServiceResponseDocumentTypeLocationData(entry.Id, uriKeyValueConstruct.Key, uriKeyValueConstruct.Value));
                            }
                        }
                        return documentTypeLocations;
                    }
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Same feed walk as GetDocumentTypeLocationsAsync, producing
        /// ServiceResponseUserDefaultDocumentTypeData items; the same skip and empty-feed rules
        /// apply.
        /// </summary>
        public async Task<IEnumerable<ServiceResponseUserDefaultDocumentTypeData>> GetUserDefaultDocumentTypesAsync(ISessionToken sessionToken, Uri uri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, string.Format("{0}, uri: {1}", nameof(GetDocumentTypeLocationsAsync), "{0}"), uri);
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, uri))
                {
                    request.SetAuthenticationHeader(sessionToken);
                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                        }
                        HttpContent content = response.Content;
                        Feed feed = await content.GetAtomFeedAsync();
                        if (feed == null || feed.Entries == null)
                        {
                            throw new InvalidOperationException("Feed is empty");
                        }
                        var visitor = new ShadowSyncModelContentVisitor<UriKeyValueConstruct>();
                        var userDefaultDocumentTypes = new List<ServiceResponseUserDefaultDocumentTypeData>();
                        foreach (Entry entry in feed.Entries)
                        {
                            // A null construct means this entry's content did not match the
                            // visitor and is left out of the result.
                            UriKeyValueConstruct uriKeyValueConstruct = await entry.Content.ApplyVisitor(visitor);
                            if (uriKeyValueConstruct != null)
                            {
                                userDefaultDocumentTypes.Add(new ServiceResponseUserDefaultDocumentTypeData(entry.Id, uriKeyValueConstruct.Key, uriKeyValueConstruct.Value));
                            }
                        }
                        return userDefaultDocumentTypes;
                    }
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Does not return appointments. It reads the appointments feed and returns the Uri of its
        /// first link titled exactly "Search", or null when there is none.
        /// </summary>
        public async Task<Uri> GetUserAppointmentsAsync(ISessionToken sessionToken, Uri userAppointmentsUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, string.Format("{0}, userAppointmentsUri: {1}", nameof(GetUserAppointmentsAsync), "{0}"), userAppointmentsUri);

            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, userAppointmentsUri))
                {
                    request.SetAuthenticationHeader(sessionToken);
                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                        }

                        // The feed is used only through its Document base, whose Links list is all
                        // this method needs.
                        Document document = await response.Content.GetAtomFeedAsync();
                        // The title test uses string ==, which is ordinal and case-sensitive, so
                        // "search" would not match.
                        return document.Links.Where(i => i.Title == "Search").Select(i => i.Uri).FirstOrDefault();
                    }
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Sends no authentication header, unlike the settings calls. It returns the entry Id and
        /// the "Latest Version" link, either of which may be null. Any non-cancellation failure
        /// yields a null result instead of an exception.
        /// </summary>
        public async Task<ServiceResponseProgramData> GetProgramAsync(Uri programUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, string.Format("{0}, programUri: {1}", nameof(GetProgramAsync), "{0}"), programUri);
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, programUri))
                {
                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                        }

                        // The entry is held as a Document because only its Id and Links are read.
                        Document document = await response.Content.GetAtomEntryAsync();
                        Uri href = document.Id;
                        // A missing "Latest Version" link leaves latestVersionId null rather than
                        // failing the call.
                        Uri latestVersionId = document.Links.Where(i => i.Title == "Latest Version").Select(i => i.Uri).FirstOrDefault();
                        return new ServiceResponseProgramData(href, latestVersionId);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown; every other failure ends in the null return below.
                traceSource.TraceEvent(TraceEventType.Information, 0, "{0} Cancelled", nameof(GetProgramAsync));
                throw;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(GetProgramAsync), ex);
                // Callers must null-check the result, since a bad status, a parse error or a
                // network fault all end up here.
                return null;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Builds "/Program/{program}" against serviceBaseURL and delegates to the Uri overload.
        /// For example, program 42 binds to the path segment Program/42.
        /// </summary>
        [Obsolete("Clients MUST not build URLs!")]
        public async Task<ServiceResponseProgramData> GetProgramAsync(int program, CancellationToken cancellationToken)
        {
            // The second argument is the template's ignoreTrailingSlash flag, set to false here.
            UriTemplate template = new UriTemplate("/Program/{0}", false);
            // BindByPosition fills the template variables in order, so the int's decimal string
            // replaces the single placeholder.
            Uri uri = template.BindByPosition(this.serviceBaseURL, program.ToString());
            return await GetProgramAsync(uri, cancellationToken);
        }

        /// <summary>
        /// Without authentication, fetches a program version entry and its ProgramVersion payload
        /// and collects the "Download" and "Program" links. Every non-cancellation failure,
        /// including a missing payload, comes back as null.
        /// </summary>
        public async Task<ServiceResponseProgramVersionData> GetProgramVersionAsync(Uri programVersionUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, string.Format("{0}, programVersionUri: {1}", nameof(GetProgramVersionAsync), "{0}"), programVersionUri);
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, programVersionUri))
                {
                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                        }

                        HttpContent content = response.Content;
                        Entry entry = await content.GetAtomEntryAsync();

                        // Second parse of the same content, this time for the typed payload.
                        ProgramVersion shadowSyncProgramVersion = await content.GetAtomContentAsync<ProgramVersion>();
                        if (shadowSyncProgramVersion == null)
                        {
                            // This exception is caught a few lines below and becomes a null
                            // result; it never reaches the caller.
                            throw new InvalidOperationException("shadowSyncProgramVersion is null");
                        }

                        Uri href = entry.Id;
                        // Missing "Download" or "Program" links simply leave those Uris null; only
                        // the payload is required.
                        Uri downloadId = entry.Links.Where(i => i.Title == "Download").Select(i => i.Uri).FirstOrDefault();
                        Uri programId = entry.Links.Where(i => i.Title == "Program").Select(i => i.Uri).FirstOrDefault();
                        // href is the entry's own Id, so the result can be fetched again through
                        // the Uri overload.
                        return new ServiceResponseProgramVersionData(href, downloadId, programId, shadowSyncProgramVersion);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown, so it stays distinct from the null failure result.
                traceSource.TraceEvent(TraceEventType.Information, 0, "{0} Cancelled", nameof(GetProgramVersionAsync));
                throw;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(GetProgramVersionAsync), ex);
                // Logs the exception text and returns null; status, parse and payload failures are
                // not told apart.
                return null;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Binds program and version positionally into "/Program/{0}/Version/{1}" and delegates.
        /// For example, program 3 and version 5 give Program/3/Version/5 under serviceBaseURL.
        /// </summary>
        [Obsolete("Clients MUST not build URLs!")]
        public async Task<ServiceResponseProgramVersionData> GetProgramVersionAsync(int program, int version, CancellationToken cancellationToken)
        {
            UriTemplate template = new UriTemplate("/Program/{0}/Version/{1}", false);
            // Both ints are turned into decimal strings in argument order, so swapping the
            // arguments would address a different version.
            Uri uri = template.BindByPosition(this.serviceBaseURL, program.ToString(), version.ToString());
            return await GetProgramVersionAsync(uri, cancellationToken);
        }

        /// <summary>
        /// Parses its response exactly like GetProgramVersionAsync, with the same null-on-failure
        /// rule, and returns the same ServiceResponseProgramVersionData. Only the Uri it is given
        /// and the names in its trace messages differ.
        /// </summary>
        public async Task<ServiceResponseProgramVersionData> GetProgramVersionNumberAsync(Uri programVersionNumberUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, string.Format("{0}, programVersionNumberUri: {1}", nameof(GetProgramVersionNumberAsync), "{0}"), programVersionNumberUri);
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, programVersionNumberUri))
                {
                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                        }

                        HttpContent content = response.Content;
                        Entry entry = await content.GetAtomEntryAsync();

                        // The payload comes from the same content already read as an entry above.
                        ProgramVersion shadowSyncProgramVersion = await content.GetAtomContentAsync<ProgramVersion>();
                        if (shadowSyncProgramVersion == null)
                        {
                            throw new InvalidOperationException("shadowSyncProgramVersion is null");
                        }

                        Uri href = entry.Id;
                        // Link lookups take the first link whose title matches exactly; duplicates
                        // after it are ignored.
                        Uri downloadId = entry.Links.Where(i => i.Title == "Download").Select(i => i.Uri).FirstOrDefault();
                        Uri programId = entry.Links.Where(i => i.Title == "Program").Select(i => i.Uri).FirstOrDefault();
                        return new ServiceResponseProgramVersionData(href, downloadId, programId, shadowSyncProgramVersion);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown here as in the other catching methods.
                traceSource.TraceEvent(TraceEventType.Information, 0, "{0} Cancelled", nameof(GetProgramVersionNumberAsync));
                throw;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(GetProgramVersionNumberAsync), ex);
                // Any other failure is logged with its exception and reported to the caller as
                // null.
                return null;
            }
            finally
            {
                // Stop is traced on every exit path, closing the Start event above.
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
    }
}
