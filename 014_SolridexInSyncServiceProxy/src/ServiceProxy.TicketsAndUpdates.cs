/*
 * Wraps service HTTP calls for transcriptions, support tickets and their attachments,
 * notifications, password changes and contact details as async methods over the shared HttpClient
 * fields and the shared serializer. The version lookup only binds a URL and delegates to an
 * overload. Every other method traces a Start event, sends an authenticated request (a chain of
 * them for a redirected transcription), maps the status code to a result and traces Stop in a
 * finally block. In those methods cancellation is traced and rethrown. Other exceptions become
 * null, false or a Failure container, except in the contact update, which rethrows them.
 */
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.ServiceProxy.Extensions;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Solridex.InSync.ServiceProxy
{
    public partial class ServiceProxy
    {
        /// <summary>
        /// Binds the program number and version string by position into
        /// "/Program/{0}/VersionNumber/{1}" under serviceBaseURL, so program 5 with "2.1" gives a
        /// path ending in /Program/5/VersionNumber/2.1, and hands it to the Uri overload. A null
        /// versionNumber throws here, outside any try block.
        /// </summary>
        [Obsolete("Clients MUST not build URLs!")]
        public async Task<ServiceResponseProgramVersionData> GetProgramVersionNumberAsync(int program, string versionNumber, CancellationToken cancellationToken)
        {
            UriTemplate urlTemplate = new UriTemplate("/Program/{0}/VersionNumber/{1}");

            Uri path = urlTemplate.BindByPosition(serviceBaseURL, program.ToString(), versionNumber.ToString());
            return await GetProgramVersionNumberAsync(path, cancellationToken);
        }

        /// <summary>
        /// Fetches a transcription Atom entry, following 307 responses by hand, and returns its
        /// model with the related link URIs. A 404 returns null, and so does any non-cancellation
        /// failure, because the general catch below swallows exceptions thrown inside the try.
        /// </summary>
        public async Task<ServiceResponseTranscriptionData> GetTranscriptionAsync(ISessionToken sessionToken, Uri transcriptionUri, CancellationToken cancellationToken)
        {
            // The URI traced here is the one passed in; later redirect targets are not traced.
            traceSource.TraceEvent (TraceEventType.Start, 0, "{0}, transcriptionUri: {1}", "GetTranscriptionAsync", transcriptionUri);

            try
            {
                HttpRequestMessage request;
                HttpResponseMessage response;
                // Each hop builds a fresh HttpRequestMessage, because a request message cannot be
                // sent twice, and sets the auth header again on it. The loop ends at the first
                // non-307 response and leaves that request and response for the using statements
                // below.
                for (; ; )
                {
                    request = new HttpRequestMessage(HttpMethod.Get, transcriptionUri);
                    request.SetAuthenticationHeader(sessionToken);
                    response = await this.sharedHttpClientNoRedirect.SendAsync(request, cancellationToken);

                    if (response.StatusCode != HttpStatusCode.TemporaryRedirect)
                    {
                        break;
                    }

                    // The Location header of the 307 becomes the next target. A missing header
                    // throws, and the general catch turns that into a null result.
                    transcriptionUri = response.Headers.Location;

                    if (transcriptionUri == null)
                    {
                        throw new InvalidOperationException("transcriptionURi is null");
                    }

                    // Only the intermediate redirect pair is disposed here; the final pair is
                    // disposed by the using statements after the loop.
                    request.Dispose();
                    response.Dispose();
                }

                using (request)
                using (response)
                {
                    // Because 404 and errors both give null, callers cannot tell a missing
                    // transcription from a failed request by the result alone.
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.NotFound:
                            return null;
                        case HttpStatusCode.OK:
                            // The entry and its deserialized model are both read from the same
                            // response content. The entry supplies the Id and links, and the model
                            // becomes the payload.
                            var resultEntry = await response.Content.GetAtomEntryAsync();
                            var shadowSyncTranscription = await response.Content.GetAtomContentAsync<ShadowSync.Model.Transcription>();
                            // A 200 response whose content has no model throws, which again ends
                            // as a null return.
                            if(shadowSyncTranscription == null)
                            {
                                throw new InvalidOperationException("shadowSyncTranscription is null");
                            }
                            var uri = resultEntry.Id;
                            // Each link is matched by Rel or Title with FirstOrDefault, so a
                            // missing link gives a null URI rather than an error, and the first
                            // match wins if a title repeats. The edit URI comes from the
                            // "alternate" relation.
                            var editUri = resultEntry.Links.Where(i => i.Rel == "alternate").Select(i => i.Uri).FirstOrDefault();
                            var htmlContent = resultEntry.Links.Where(i => i.Title == "Current Content As HTML").Select(i => i.Uri).FirstOrDefault();
                            var htmlDocument = resultEntry.Links.Where(i => i.Title == "Current Document As HTML").Select(i => i.Uri).FirstOrDefault();
                            var pdfDocument = resultEntry.Links.Where(i => i.Title == "Current PDF Content").Select(i => i.Uri).FirstOrDefault();
                            var tiffDocument = resultEntry.Links.Where(i => i.Title == "Current TIFF Content").Select(i => i.Uri).FirstOrDefault();
                            var xpsDocument = resultEntry.Links.Where(i => i.Title == "Current XPS Content").Select(i => i.Uri).FirstOrDefault();
                            var associatesUri = resultEntry.Links.Where(i => i.Title == "Associates").Select(i => i.Uri).FirstOrDefault();
                            var signaturesUri = resultEntry.Links.Where(i => i.Title == "Preliminary Signatures").Select(i => i.Uri).FirstOrDefault();
                            var tagsLinksUri = resultEntry.Links.Where(i => i.Title == "Tags").Select(i => i.Uri).FirstOrDefault();
                            var commentLinksUri = resultEntry.Links.Where(i => i.Title == "Comment").Select(i => i.Uri).FirstOrDefault();

                            // The constructor takes signatures before associates and comments
                            // before tags, which differs from the order of the lookups above. Keep
                            // the arguments in this order when adding fields.
                            return new ServiceResponseTranscriptionData(uri,
                                editUri,
                                htmlContent,
                                htmlDocument,
                                pdfDocument,
                                tiffDocument,
                                xpsDocument,
                                signaturesUri,
                                associatesUri,
                                commentLinksUri,
                                tagsLinksUri,
                                shadowSyncTranscription);
                        default:
                            // Any other status throws, and the general catch converts that into a
                            // traced null return.
                            throw new InvalidOperationException(string.Format("Unexpected Status Code {0}", response.StatusCode));
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is the only exception that escapes this method.
                traceSource.TraceEvent (TraceEventType.Information, 0, "{0} Cancelled", "GetTranscriptionAsync");
                throw;
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent (TraceEventType.Error, 0, "Error in {0}: {1}", "GetTranscriptionAsync", exception);
                return null;
            }
            finally
            {
                // Stop is traced in finally, so it follows every Start whether the method returns
                // a value, returns null or rethrows.
                traceSource.TraceEvent (TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Post a ticket to the server.
        /// </summary>
        /// <param name="sessionToken">The session token</param>
        /// <param name="ticketUri">The uri to post the ticket to</param>
        /// <param name="applicationId">The application id</param>
        /// <param name="email">The email address of the author</param>
        /// <param name="phoneNumber">The phone number fromthe author</param>
        /// <param name="message">The ticket message</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>The post operation result</returns>
        public async Task<Container<ServiceResponseTicketData>> PostTicketAsync(ISessionToken sessionToken, Uri ticketUri, int applicationId, Uri userId, string email, string phoneNumber, string message, CancellationToken cancellationToken)
        {
            // The userId argument becomes the ticket's User URI. The result is a Container whose
            // status separates ConnectionFailure, NotFound and Failure from success.
            traceSource.TraceEvent (TraceEventType.Start, 0, "PostTicketAsync, application: {0}", applicationId);

            try
            {
                // The application is referenced by a URI under Common.Uris.AtomDefault rather than
                // under the service base; applicationId 12 binds to InTrack/Application/12 under
                // that default.
                UriTemplate template = new UriTemplate ("InTrack/Application/{0}");
                Uri appUri = template.BindByPosition (Common.Uris.AtomDefault, applicationId.ToString ());

                var ticket = new ShadowSync.Model.Ticket ()
                {
                    Application = appUri,
                    Message = message,
                    User = userId,
                    PhoneNumber = phoneNumber,
                    EmailAddress = email,
                };
                
                // The ticket model becomes the content of a new Atom entry with the fixed Id
                // "id:new", a title and an author. The attachment and notification posts in this
                // file build their entries the same way.
                var postData = new Atom.Entry ();
                postData.Id = new Uri ("id:new");
                postData.Title = "Ticket";
                // DateTimeOffset.Now records local time together with its offset.
                postData.Updated = DateTimeOffset.Now;
                postData.Author = new Atom.Person ("InSync User");
                postData.Content = Atom.Content.Create (ticket, shadowSyncSerializer, "Ticket", ShadowSync.Model.Schema.ModelNamespace);

                using (HttpRequestMessage request = new HttpRequestMessage (HttpMethod.Post, ticketUri))
                {
                    request.SetAuthenticationHeader(sessionToken);
                    request.Content = new Content.AtomHttpContent (postData);

                    using (HttpResponseMessage response = await sharedHttpClient.SendAsync (request, cancellationToken))
                    {
                        switch (response.StatusCode)
                        {
                            // Proxy, timeout and gateway statuses are grouped as
                            // ConnectionFailure, so callers can tell transport problems from other
                            // failures. The blank line separates the 3xx and 4xx codes from the
                            // 5xx gateway codes.
                            case HttpStatusCode.UseProxy:
                            case HttpStatusCode.ProxyAuthenticationRequired:
                            case HttpStatusCode.RequestTimeout:

                            case HttpStatusCode.BadGateway:
                            case HttpStatusCode.ServiceUnavailable:
                            case HttpStatusCode.GatewayTimeout:
                                return new Container<ServiceResponseTicketData>(ContainerStatus.ConnectionFailure);
                            
                            case HttpStatusCode.NotFound:
                                return new Container<ServiceResponseTicketData>(ContainerStatus.NotFound);
                            
                            // Only 201 Created counts as success. The new ticket's URI is read
                            // from the Location header and is null if the header is absent.
                            case HttpStatusCode.Created:
                            {                            
                                Uri createdUri = response.Headers.Location;
                                var resultEntry = await response.Content.GetAtomEntryAsync();

                                if (resultEntry.Content != null)
                                {
                                    // An entry whose content type differs from TextXmlMediaType is
                                    // reported as Failure even though the server answered 201. An
                                    // entry with no content skips this check.
                                    if (TextXmlMediaType != resultEntry.Content.Type)
                                    {
                                        return new Container<ServiceResponseTicketData>(ContainerStatus.Failure);
                                    }

                                   await response.Content.GetAtomContentAsync<ShadowSync.Model.Ticket>();
                                }

                                // The Replies and Attachments links are matched by title, and
                                // either is null if the server omits it. The Attachments link is
                                // passed to the result as its upload URI.
                                var repliesUri = resultEntry.Links.Where(i => i.Title == "Replies").Select(i => i.Uri).FirstOrDefault();
                                var uploadUri = resultEntry.Links.Where(i => i.Title == "Attachments").Select(i => i.Uri).FirstOrDefault();

                                return new ServiceResponseTicketData(repliesUri, uploadUri, createdUri).ToContainer();
                            }
                            
                            default:
                                // Every other status, including 200 OK, is reported as Failure.
                                return new Container<ServiceResponseTicketData>(ContainerStatus.Failure);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                traceSource.TraceEvent (TraceEventType.Information, 0, "{0} Cancelled", "PostTicketAsync");
                throw;
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent (TraceEventType.Error, 0, "Error in {0}: {1}", "PostTicketAsync", exception);
                // Any non-cancellation exception, including a failure to parse the response entry,
                // becomes a Failure container rather than propagating.
                return new Container<ServiceResponseTicketData> (ContainerStatus.Failure);
            }
            finally
            {
                traceSource.TraceEvent (TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Posts an Atom entry titled with fileName and no content. Only the entry metadata is
        /// sent; this method sends no file bytes.
        /// </summary>
        public async Task<Container<ServiceResponseTicketAttachmentData>> PostTicketAttachmentAsync(ISessionToken sessionToken, Uri ticketAttachmentsUri, string fileName, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent (TraceEventType.Start, 0, "PostTicketAttachment, ticketAttachmentsUri: {0}", ticketAttachmentsUri);

            try
            {
                var postData = new Atom.Entry();
                postData.Id = new Uri("id:new");
                postData.Title = fileName;
                postData.Updated = DateTimeOffset.Now;
                postData.Author = new Atom.Person("InSync User");

                using (HttpRequestMessage request = new HttpRequestMessage (HttpMethod.Post, ticketAttachmentsUri))
                {
                    request.SetAuthenticationHeader(sessionToken);
                    // Unlike the ticket post, no model content is attached, so the body is the
                    // bare entry.
                    request.Content = new Content.AtomHttpContent (postData);

                    using (HttpResponseMessage response = await sharedHttpClient.SendAsync (request, cancellationToken))
                    {
                        switch (response.StatusCode)
                        {
                            case HttpStatusCode.UseProxy:
                            case HttpStatusCode.ProxyAuthenticationRequired:
                            case HttpStatusCode.RequestTimeout:

                            case HttpStatusCode.BadGateway:
                            case HttpStatusCode.ServiceUnavailable:
                            case HttpStatusCode.GatewayTimeout:
                                return new Container<ServiceResponseTicketAttachmentData>(ContainerStatus.ConnectionFailure);

                            case HttpStatusCode.NotFound:
                                return new Container<ServiceResponseTicketAttachmentData>(ContainerStatus.NotFound);
                            
                            // Success here is 200 OK, not 201 Created as in the ticket post; a 201
                            // falls to the default branch and is reported as Failure.
                            case HttpStatusCode.OK:
                            {                            
                                var createdUri = response.Headers.Location;

                                var resultEntry = await response.Content.GetAtomEntryAsync();
                                
                                // The edit-media link is the only value returned. If the server
                                // omits it, the container holds a null URI.
                                var editUri = resultEntry.Links.Where(i => i.Rel == "edit-media").Select(i => i.Uri).FirstOrDefault();

                                return new ServiceResponseTicketAttachmentData(editUri).ToContainer();
                            }
                            
                            default:
                                return new Container<ServiceResponseTicketAttachmentData>(ContainerStatus.Failure);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                traceSource.TraceEvent (TraceEventType.Information, 0, "{0} Cancelled", "PostTicketAttachmentAsync");
                throw;
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent (TraceEventType.Error, 0, "Error in {0}: {1}", "PostTicketAttachmentAsync", exception);
                // As in the ticket post, exceptions become a Failure container, so callers check
                // the status rather than catch.
                return new Container<ServiceResponseTicketAttachmentData>(ContainerStatus.Failure);
            }
            finally
            {
                traceSource.TraceEvent (TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// No cancellation token is taken. The shared client, session token, URI, content type and
        /// stream go to the upload helper, and its bool is returned as is. The stream is not
        /// disposed here.
        /// </summary>
        public async Task<bool> UploadTicketAttachmentAsync(ISessionToken sessionToken, Uri uploadUri, string contentType, Stream uploadStream)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "UploadTicketAttachment, uploadUri: {0}", uploadUri);

            try
            {
                return await ResponseSinks.UploadHelper.UploadFileAsync(sharedHttpClient, sessionToken, uploadUri, contentType, uploadStream);
            }
            catch (OperationCanceledException)
            {
                traceSource.TraceEvent (TraceEventType.Information, 0, "{0} Cancelled", "UploadTicketAttachmentAsync");
                throw;
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent (TraceEventType.Error, 0, "Error in {0}: {1}", "UploadTicketAttachmentAsync", exception);
                // Any non-cancellation exception from the helper is reported as a false upload.
                return false;
            }
            finally
            {
                traceSource.TraceEvent (TraceEventType.Stop, 0);
            }
        }
        
        /// <summary>
        /// Post a notification to the server.
        /// </summary>
        /// <param name="sessionToken">The session token</param>
        /// <param name="typeID">The type of notification</param>
        /// <param name="sourceId">The uri of the notification source</param>
        /// <param name="message">The notification message</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>The post operation result</returns>
        [Obsolete("Client should not be constructing URLS!")]
        public async Task<bool> PostNotificationAsync(ISessionToken sessionToken, int typeID, Uri sourceId, string message, CancellationToken cancellationToken)
        {
            // The notification type id is turned into a URI, and the post target is built here
            // rather than passed in.
            traceSource.TraceEvent (TraceEventType.Start, 0, "PostNotificationAsync");

            try
            {
                // The post goes to the Notifications path under serviceBaseURL, bound with no
                // values. The notification type is a URI under Common.Uris.AtomDefault; typeID 4
                // gives Notifications/LogAction/4 there.
                UriTemplate templateService = new UriTemplate("Notifications");
                Uri uri = templateService.BindByPosition(serviceBaseURL);

                UriTemplate templateType = new UriTemplate("Notifications/LogAction/{0}");
                Uri type = templateType.BindByPosition(Common.Uris.AtomDefault, typeID.ToString());
                
                var ticket = new ShadowSync.Model.Notification()
                {
                    Type = type,
                    Source = sourceId,
                    Message = message,
                };                
                var postData = new Atom.Entry ();
                postData.Id = new Uri ("id:new");
                postData.Title = "Notification";
                postData.Updated = DateTimeOffset.Now;
                postData.Author = new Atom.Person ("InSync User");
                postData.Content = Atom.Content.Create (ticket, shadowSyncSerializer, "Notification", ShadowSync.Model.Schema.ModelNamespace);

                using (HttpRequestMessage request = new HttpRequestMessage (HttpMethod.Post, uri))
                {
                    request.SetAuthenticationHeader(sessionToken);
                    // The body is the notification model inside an Atom entry, built like the
                    // ticket entry.
                    request.Content = new Content.AtomHttpContent (postData);

                    using (HttpResponseMessage response = await sharedHttpClient.SendAsync (request, cancellationToken))
                    {
                        // Only 202 Accepted counts as success; any other status, including 200 or
                        // 201, returns false.
                        return response.StatusCode == HttpStatusCode.Accepted;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                traceSource.TraceEvent (TraceEventType.Information, 0, "{0} Cancelled", "PostNotificationAsync");
                throw;
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent (TraceEventType.Error, 0, "Error in {0}: {1}", "PostNotificationAsync", exception);
                return false;
            }
            finally
            {
                traceSource.TraceEvent (TraceEventType.Stop, 0);
            }
        }

        public async Task<bool> UpdatePasswordAsync(ISessionToken sessionToken, Uri updatePasswordUri, string newPassword, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "UpdatePasswordAsync");

            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, updatePasswordUri))
                {
                    request.SetAuthenticationHeader(sessionToken);
                    // The new password is sent as the raw body in Encoding.Unicode (UTF-16) with
                    // TextPlainMediaType, not inside an Atom entry. Only 200 OK returns true, and
                    // exceptions other than cancellation also return false.
                    request.Content = new StringContent(newPassword, System.Text.Encoding.Unicode, TextPlainMediaType);

                    using (HttpResponseMessage response = await sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        return response.StatusCode == HttpStatusCode.OK;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "{0} Cancelled", "UpdatePasswordAsync");
                throw;
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", "UpdatePasswordAsync", exception);
                return false;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        public async Task UpdateContactInfoAsync(ISessionToken sessionToken, Uri contactInfoUri, ShadowSync.Model.ClientUserContactInfo userContactInfo, CancellationToken cancellationToken)
        {
            // userContactInfo.Email is read before the try block, so a null userContactInfo throws
            // here without any Error or Stop trace.
            traceSource.TraceEvent(TraceEventType.Start, 0, "UpdateContactInfoAsync, Contact Info Update: " + userContactInfo.Email);

            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, contactInfoUri))
                {
                    request.SetAuthenticationHeader(sessionToken);
                    // The model is serialized with the shared serializer under the element name
                    // "ContactInfo". The next line overwrites the content type with
                    // ApplicationXmlMediaType.
                    request.Content = Content.ModelHttpContent.Create<ShadowSync.Model.ClientUserContactInfo>(userContactInfo, this.shadowSyncSerializer, "ContactInfo", ShadowSync.Model.Schema.ModelNamespace);
                    request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(ApplicationXmlMediaType);

                    using (HttpResponseMessage response = await sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        switch(response.StatusCode)
                        {
                            case HttpStatusCode.OK:
                                // Only 200 OK completes normally, so the task faults on every
                                // other status.
                                return;
                            default:
                                // This exception is caught below, traced and rethrown, so callers
                                // see that the update failed.
                                throw new InvalidOperationException(string.Format("Unexpected status code: {0}", response.StatusCode));
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "UpdateContactInfoAsync Cancelled");
                throw;
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Error in {0}: {1}", "UpdateContactInfoAsync", exception));
                // Unlike the other methods here, failures are rethrown rather than mapped to a
                // return value, so callers must handle exceptions. The trace message is
                // preformatted with string.Format instead of passing format arguments.
                throw;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
    }
}
