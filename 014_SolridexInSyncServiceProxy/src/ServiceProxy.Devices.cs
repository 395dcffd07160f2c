/*
 * Wraps the device-side calls of the Solridex service over the shared HttpClient: finding or
 * registering a device, editing it, listing and building its folder tree with options, clearing
 * that configuration and posting dictations. GetDeviceAsync needs only the service's Devices
 * address and returns the device session key plus the edit, Folders and Dictations links that the
 * other methods take as targets. Each request body is an Atom entry built by CreateEntry around a
 * model object serialized with shadowSyncSerializer. Replies are read back both as the entry, for
 * its id and links, and as its typed content. Each public method traces Start and Stop, rethrows
 * cancellation, and turns other exceptions into a status, false or null instead of throwing.
 */
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.ServiceProxy.Extensions;
using Solridex.ShadowSync.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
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
        /// Finds the device by type and identifier, or registers it with the two dictation log
        /// flags, by posting it to the service root's "Devices" link; no user session is needed.
        /// 200 or 201 gives the device entry: its "edit" link, its "Folders" and "Dictations"
        /// links, and the device's session key in the Solridex-Session header. Other statuses and
        /// errors come back as the container status.
        /// </summary>
        public async Task<Container<ServiceResponseDeviceData>> GetDeviceAsync(int? deviceTypeId, string deviceId, bool showsDictationLog, bool printsDictationLog, CancellationToken cancellationToken)
        {
            // Every exit, including the rethrown cancellation, reaches the finally block, so each
            // Start here is paired with one Stop.
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, type: {1}, device: {2}", nameof(GetDeviceAsync), deviceTypeId, deviceId);
            try
            {
                // The device sent carries only the caller's type, identifier and the two dictation
                // log flags; the service's own copy of the device comes back in the reply.
                var device = new Device
                {
                    TypeId = deviceTypeId,
                    Identifier = deviceId,
                    ShowsDictationLog = showsDictationLog,
                    PrintsDictationLog = printsDictationLog,
                };

                // No authentication header is set on this request; the session key is read from
                // its reply instead.
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, this.devicesURL))
                {
                    // The body is an Atom entry with id id:new and title Device, whose content is
                    // the device serialized by shadowSyncSerializer under the Device element of
                    // the model namespace.
                    request.Content = new Content.AtomHttpContent(CreateEntry(new Uri("id:new"), "Device", Atom.Content.Create(device, shadowSyncSerializer, "Device", Schema.ModelNamespace)));

                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        // 200 and 201 are treated alike and read further; any other code, e.g.
                        // 500, is mapped by ToContainerStatus without the body being read.
                        if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created)
                        {
                            return new Container<ServiceResponseDeviceData>(ToContainerStatus(response.StatusCode));
                        }

                        // The entry and the typed content are both read from the same response
                        // content: the entry supplies the id and links, the content supplies the
                        // server's Device.
                        var entry = await response.Content.GetAtomEntryAsync();
                        var serverDevice = await response.Content.GetAtomContentAsync<Device>();
                        // A reply without device content counts as NotFound, not Failure, even
                        // though the status was 200 or 201.
                        if (serverDevice == null)
                        {
                            return new Container<ServiceResponseDeviceData>(ContainerStatus.NotFound);
                        }

                        // Only the first value of the session header is used; an absent header
                        // yields null.
                        string sessionKey = response.Headers.TryGetValues(SessionKeyHeaderName, out var values) ? values.FirstOrDefault() : null;
                        // A device result is never returned without a session key; a missing key
                        // becomes SessionTokenError.
                        if (sessionKey == null)
                        {
                            return new Container<ServiceResponseDeviceData>(ContainerStatus.SessionTokenError);
                        }

                        // The edit link is matched by Rel, while Folders and Dictations are
                        // matched by Title; the first match wins, and a missing link leaves that
                        // URI null rather than failing the call.
                        var deviceUri = entry.Links.Where(i => i.Rel == "edit").Select(i => i.Uri).FirstOrDefault();
                        var foldersUri = entry.Links.Where(i => i.Title == "Folders").Select(i => i.Uri).FirstOrDefault();
                        var dictationsUri = entry.Links.Where(i => i.Title == "Dictations").Select(i => i.Uri).FirstOrDefault();

                        // ToContainer turns the data into the returned container, unlike the error
                        // paths, which build one from a status alone.
                        return new ServiceResponseDeviceData(entry.Id, new DeviceSessionToken(sessionKey), deviceUri, foldersUri, dictationsUri, serverDevice).ToContainer();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is logged and rethrown rather than turned into a status; this also
                // covers TaskCanceledException, which derives from OperationCanceledException, so
                // an HttpClient timeout reaches the caller as an exception.
                traceSource.TraceEvent(TraceEventType.Information, 0, "{0} Cancelled", nameof(GetDeviceAsync));
                throw;
            }
            catch (HttpRequestException exception)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(GetDeviceAsync), exception);
                // Transport failures map to ConnectionFailure, which is distinct from the Failure
                // that any other exception produces below.
                return new Container<ServiceResponseDeviceData>(ContainerStatus.ConnectionFailure);
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(GetDeviceAsync), exception);
                return new Container<ServiceResponseDeviceData>(ContainerStatus.Failure);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// PUTs the device entry to its edit link; true on 200, false on any other status or error.
        /// </summary>
        public async Task<bool> EditDeviceAsync(ISessionToken sessionToken, Uri deviceUri, Device device, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, deviceUri: {1}", nameof(EditDeviceAsync), deviceUri);
            try
            {
                // The entry's id is deviceUri itself, so the id of the sent entry and the request
                // target are the same address.
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, deviceUri))
                {
                    // Unlike GetDeviceAsync, this request carries a session;
                    // SetAuthenticationHeader puts the token on the request.
                    request.SetAuthenticationHeader(sessionToken);
                    request.Content = new Content.AtomHttpContent(CreateEntry(deviceUri, "Device", Atom.Content.Create(device, shadowSyncSerializer, "Device", Schema.ModelNamespace)));

                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        // Only 200 counts as success; a 204 or any other status returns false, and
                        // the reply body is never read.
                        return response.StatusCode == HttpStatusCode.OK;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "{0} Cancelled", nameof(EditDeviceAsync));
                throw;
            }
            catch (Exception exception)
            {
                // Every exception other than cancellation, including transport errors, collapses
                // into false, so the cause shows only in the trace.
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(EditDeviceAsync), exception);
                return false;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The folders of a device (a feed of folder entries, each with "Folders" and "Options"
        /// links); null when the request fails, so an empty list always means no folders.
        /// </summary>
        public async Task<IEnumerable<ServiceResponseDeviceFolderData>> GetDeviceFoldersAsync(ISessionToken sessionToken, Uri foldersUri, Device device, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, device: {1}, foldersUri: {2}", nameof(GetDeviceFoldersAsync), device.Identifier, foldersUri);
            try
            {
                // GetModelFeedAsync is given CreateDeviceFolderData as its mapper, the same
                // mapping PostDeviceFolderAsync applies, so listed folders and newly added folders
                // carry the same Folders and Options links.
                return await GetModelFeedAsync<DeviceFolder, ServiceResponseDeviceFolderData>(sessionToken, foldersUri, CreateDeviceFolderData, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "{0} Cancelled", nameof(GetDeviceFoldersAsync));
                throw;
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(GetDeviceFoldersAsync), exception);
                return null;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Adds a root folder to the device's folders; null when it fails.
        /// </summary>
        public async Task<ServiceResponseDeviceFolderData> AddDeviceFolderAsync(ISessionToken sessionToken, Uri foldersUri, Device device, DeviceFolder folder, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, device: {1}, folder: {2}", nameof(AddDeviceFolderAsync), device.Identifier, folder.Name);
            try
            {
                // A root folder is posted to the device's own foldersUri; AddDeviceSubFolderAsync
                // differs only in posting to the parent folder's Folders link.
                return await PostDeviceFolderAsync(sessionToken, foldersUri, folder, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "{0} Cancelled", nameof(AddDeviceFolderAsync));
                throw;
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(AddDeviceFolderAsync), exception);
                // PostDeviceFolderAsync throws on a non-201 status or on missing folder content;
                // those exceptions land here and become null.
                return null;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Adds a subfolder to the "Folders" link of its parent folder; null when it fails.
        /// </summary>
        public async Task<ServiceResponseDeviceFolderData> AddDeviceSubFolderAsync(ISessionToken sessionToken, Uri parentFoldersUri, DeviceFolder folder, DeviceFolder parentFolder, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, parent: {1}, folder: {2}", nameof(AddDeviceSubFolderAsync), parentFolder.Name, folder.Name);
            try
            {
                // The target is the parent's Folders link as extracted by CreateDeviceFolderData,
                // so the new folder is created under that parent.
                return await PostDeviceFolderAsync(sessionToken, parentFoldersUri, folder, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "{0} Cancelled", nameof(AddDeviceSubFolderAsync));
                throw;
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(AddDeviceSubFolderAsync), exception);
                return null;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Posts a configuration option to a folder's "Options" link; the option as created (201),
        /// or null when it fails.
        /// </summary>
        public async Task<DeviceFolderConfigurationOption> AddDeviceFolderOptionAsync(ISessionToken sessionToken, Uri optionsUri, DeviceFolderConfigurationOption option, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, optionsUri: {1}", nameof(AddDeviceFolderOptionAsync), optionsUri);
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, optionsUri))
                {
                    request.SetAuthenticationHeader(sessionToken);
                    // The option is wrapped the same way as folders and dictations, with Option as
                    // both the element name and the entry title.
                    request.Content = new Content.AtomHttpContent(CreateEntry(new Uri("id:new"), "Option", Atom.Content.Create(option, shadowSyncSerializer, "Option", Schema.ModelNamespace)));

                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        // Only 201 is accepted; a 200, for example, is thrown as
                        // InvalidOperationException, caught below and returned as null, so the
                        // actual status appears only in the trace.
                        if (response.StatusCode != HttpStatusCode.Created)
                        {
                            throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                        }

                        // When GetAtomContentAsync yields null, the caller receives the same null
                        // as on a failed request.
                        return await response.Content.GetAtomContentAsync<DeviceFolderConfigurationOption>();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "{0} Cancelled", nameof(AddDeviceFolderOptionAsync));
                throw;
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(AddDeviceFolderOptionAsync), exception);
                return null;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Deletes the device's folders with their options; true on 200 or 204.
        /// </summary>
        public async Task<bool> DeleteDeviceConfigurationAsync(ISessionToken sessionToken, Uri foldersUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, foldersUri: {1}", nameof(DeleteDeviceConfigurationAsync), foldersUri);
            try
            {
                // A single DELETE on the folders collection URI covers the whole configuration,
                // and the request has no body.
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Delete, foldersUri))
                {
                    request.SetAuthenticationHeader(sessionToken);

                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        // Both 200 and 204 count as success; any other status, e.g. 404, returns
                        // false, the same result as an exception caught below.
                        return response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.NoContent;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "{0} Cancelled", nameof(DeleteDeviceConfigurationAsync));
                throw;
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(DeleteDeviceConfigurationAsync), exception);
                return false;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Posts a dictation with the device's session. 201 Created gives the created address
        /// (Location), the dictation as the service stored it, its "edit-media" link for the audio
        /// (UploadDictationAsync) and its "Transcription" link; other statuses and errors come back
        /// as the container status.
        /// </summary>
        public async Task<Container<ServiceResponseDictationData>> PostDictationAsync(ISessionToken sessionToken, Uri dictationsUri, DictationInfo dictation, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, dictationsUri: {1}", nameof(PostDictationAsync), dictationsUri);
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, dictationsUri))
                {
                    request.SetAuthenticationHeader(sessionToken);
                    // The DictationInfo is serialized under the Dictation element, just as folders
                    // and options are serialized under theirs.
                    request.Content = new Content.AtomHttpContent(CreateEntry(new Uri("id:new"), "Dictation", Atom.Content.Create(dictation, shadowSyncSerializer, "Dictation", Schema.ModelNamespace)));

                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        // Only 201 is read further; a 200 here, unlike in GetDeviceAsync, is
                        // mapped through ToContainerStatus like any other code.
                        if (response.StatusCode != HttpStatusCode.Created)
                        {
                            return new Container<ServiceResponseDictationData>(ToContainerStatus(response.StatusCode));
                        }

                        // Location is taken from the headers before the body is read;
                        // HttpResponseHeaders.Location is null when the header is absent, and that
                        // null is passed on without a check.
                        Uri createdUri = response.Headers.Location;
                        var entry = await response.Content.GetAtomEntryAsync();
                        var dictationInfo = await response.Content.GetAtomContentAsync<DictationInfo>();
                        // Missing dictation content turns a 201 reply into NotFound, so a
                        // dictation the service reported as created can still come back as not
                        // found.
                        if (dictationInfo == null)
                        {
                            return new Container<ServiceResponseDictationData>(ContainerStatus.NotFound);
                        }

                        // edit-media is matched by Rel and Transcription by Title; either one is
                        // null when the entry lacks it, and a null edit-media link leaves the
                        // audio with no upload target.
                        var editMediaLink = entry.Links.Where(i => i.Rel == "edit-media").Select(i => i.Uri).FirstOrDefault();
                        var transcriptionLink = entry.Links.Where(i => i.Title == "Transcription").Select(i => i.Uri).FirstOrDefault();

                        return new ServiceResponseDictationData(createdUri, editMediaLink, transcriptionLink, dictationInfo).ToContainer();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "{0} Cancelled", nameof(PostDictationAsync));
                throw;
            }
            catch (HttpRequestException exception)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(PostDictationAsync), exception);
                return new Container<ServiceResponseDictationData>(ContainerStatus.ConnectionFailure);
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(PostDictationAsync), exception);
                return new Container<ServiceResponseDictationData>(ContainerStatus.Failure);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Posts a folder entry; throws unless the service answers 201 with the folder.
        /// </summary>
        private async Task<ServiceResponseDeviceFolderData> PostDeviceFolderAsync(ISessionToken sessionToken, Uri foldersUri, DeviceFolder folder, CancellationToken cancellationToken)
        {
            // There is no try block here: every exception, including the
            // InvalidOperationExceptions below, propagates to AddDeviceFolderAsync or
            // AddDeviceSubFolderAsync, which log it and convert it to null.
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, foldersUri))
            {
                request.SetAuthenticationHeader(sessionToken);
                request.Content = new Content.AtomHttpContent(CreateEntry(new Uri("id:new"), "Folder", Atom.Content.Create(folder, shadowSyncSerializer, "Folder", Schema.ModelNamespace)));

                using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                {
                    if (response.StatusCode != HttpStatusCode.Created)
                    {
                        throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                    }

                    var entry = await response.Content.GetAtomEntryAsync();
                    // A 201 reply without folder content is treated as a failure here, whereas
                    // GetDeviceAsync reports the same case as NotFound.
                    var serverFolder = await response.Content.GetAtomContentAsync<DeviceFolder>() ?? throw new InvalidOperationException("DeviceFolder is null");
                    return CreateDeviceFolderData(entry, serverFolder);
                }
            }
        }

        /// <summary>
        /// Builds the folder data from an entry's id and its Folders and Options links, each being
        /// the first link with that Title or null; the feed listing and the post path both use it,
        /// so they return the same shape.
        /// </summary>
        private static ServiceResponseDeviceFolderData CreateDeviceFolderData(Atom.Entry entry, DeviceFolder folder)
        {
            var foldersUri = entry.Links.Where(i => i.Title == "Folders").Select(i => i.Uri).FirstOrDefault();
            var optionsUri = entry.Links.Where(i => i.Title == "Options").Select(i => i.Uri).FirstOrDefault();
            return new ServiceResponseDeviceFolderData(entry.Id, foldersUri, optionsUri, folder);
        }

        /// <summary>
        /// An entry to post or put, in the form PostTicketAsync uses.
        /// </summary>
        private static Atom.Entry CreateEntry(Uri id, string title, Atom.Content content)
        {
            // Updated is stamped with the local time and offset at the moment of the call, and the
            // author name is fixed whatever the session user is.
            return new Atom.Entry
            {
                Id = id,
                Title = title,
                Updated = DateTimeOffset.Now,
                Author = new Atom.Person("InSync User"),
                Content = content,
            };
        }
    }
}
