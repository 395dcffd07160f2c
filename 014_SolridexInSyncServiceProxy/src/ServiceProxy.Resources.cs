/*
 * Reads per-user and per-client resources from the service as Atom documents and turns them into
 * typed results. Each public method traces a Start event and fetches the document with
 * GetAtomDocumentAsync at the address it is given. It then hands the document to
 * GetContainersAsync, to ReadModelsAsync through GetModelFeedAsync, or to CreateTemplateData once
 * per entry. The Stop event is traced in a finally block, so it is written even when the fetch or
 * the conversion throws or is cancelled.
 */
using Solridex.InSync.ServiceProxy.Containers;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.Model.HeaderConfiguration;
using Solridex.ShadowSync.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Atom = Solridex.Atom;

namespace Solridex.InSync.ServiceProxy
{
    public partial class ServiceProxy
    {
        /// <summary>
        /// The user's contact information and its "Email Verification" related link.
        /// </summary>
        public async Task<ClientUserContactInfoContainer> GetClientUserContactInfoAsync(ISessionToken sessionToken, Uri contactInfoUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, contactInfoUri: {1}", nameof(GetClientUserContactInfoAsync), contactInfoUri);
            try
            {
                var document = await GetAtomDocumentAsync(contactInfoUri, sessionToken, cancellationToken);
                // Only the first container is returned and any further ones are ignored; when the
                // document yields none, FirstOrDefault returns the type's default value.
                return (await this.GetContainersAsync<ClientUserContactInfo, ClientUserContactInfoContainer>(document)).FirstOrDefault();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The scheduling resources of the user, one per entry of the feed.
        /// </summary>
        public async Task<IEnumerable<ServiceResponseData<Resource>>> GetUserResourcesAsync(ISessionToken sessionToken, Uri resourcesUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, resourcesUri: {1}", nameof(GetUserResourcesAsync), resourcesUri);
            try
            {
                // The lambda pairs each model read from an entry with that entry's Id. Entries
                // that do not read as a Resource produce nothing, so the result can be shorter
                // than the feed.
                return await GetModelFeedAsync<Resource, ServiceResponseData<Resource>>(sessionToken, resourcesUri, (entry, item) => new ServiceResponseData<Resource>(entry.Id, item), cancellationToken);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The dictation templates of the user, one per entry of the feed.
        /// </summary>
        public async Task<IEnumerable<ServiceResponseTemplateData>> GetDictationTemplatesAsync(ISessionToken sessionToken, Uri dictationTemplatesUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, dictationTemplatesUri: {1}", nameof(GetDictationTemplatesAsync), dictationTemplatesUri);
            try
            {
                var document = await GetAtomDocumentAsync(dictationTemplatesUri, sessionToken, cancellationToken);
                // ToList runs CreateTemplateData over every entry before returning, so the caller
                // gets a fixed list rather than a lazy query over the document. Unlike the model
                // feeds, no entry is skipped here: an entry without the expected links still
                // yields a result with null addresses.
                return GetEntries(document).Select(CreateTemplateData).ToList();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The users the signed-in user may dictate for, one per entry of the feed.
        /// </summary>
        public async Task<IEnumerable<ServiceResponseProxyUserData>> GetProxyUsersAsync(ISessionToken sessionToken, Uri proxyUsersUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, proxyUsersUri: {1}", nameof(GetProxyUsersAsync), proxyUsersUri);
            try
            {
                return await GetModelFeedAsync<ClientUser, ServiceResponseProxyUserData>(sessionToken, proxyUsersUri, (entry, item) => new ServiceResponseProxyUserData(entry.Id, item), cancellationToken);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Same shape as GetUserResourcesAsync: one result per entry whose content reads as a
        /// DocumentTypeGroup, tagged with the entry's Id.
        /// </summary>
        public async Task<IEnumerable<ServiceResponseData<DocumentTypeGroup>>> GetDocumentTypeGroupsAsync(ISessionToken sessionToken, Uri documentTypeGroupsUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, documentTypeGroupsUri: {1}", nameof(GetDocumentTypeGroupsAsync), documentTypeGroupsUri);
            try
            {
                return await GetModelFeedAsync<DocumentTypeGroup, ServiceResponseData<DocumentTypeGroup>>(sessionToken, documentTypeGroupsUri, (entry, item) => new ServiceResponseData<DocumentTypeGroup>(entry.Id, item), cancellationToken);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The locations of a user or of a client, one per entry of the feed.
        /// </summary>
        public async Task<IEnumerable<ServiceResponseLocationData>> GetLocationsAsync(ISessionToken sessionToken, Uri locationsUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, locationsUri: {1}", nameof(GetLocationsAsync), locationsUri);
            try
            {
                return await GetModelFeedAsync<Location, ServiceResponseLocationData>(sessionToken, locationsUri, (entry, item) => new ServiceResponseLocationData(entry.Id, item), cancellationToken);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The client's header configurations, each with its alternate link.
        /// </summary>
        public async Task<IEnumerable<HeaderConfigurationContainer>> GetHeaderConfigurationsAsync(ISessionToken sessionToken, Uri headerConfigurationsUri, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, headerConfigurationsUri: {1}", nameof(GetHeaderConfigurationsAsync), headerConfigurationsUri);
            try
            {
                var document = await GetAtomDocumentAsync(headerConfigurationsUri, sessionToken, cancellationToken);
                // GetContainersAsync is awaited inside the try, so the Stop event follows the
                // conversion as well as the download.
                return await this.GetContainersAsync<Configuration, HeaderConfigurationContainer>(document);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// GETs a feed (or entry) of ShadowSync models; throws unless the status is 200.
        /// </summary>
        private async Task<IEnumerable<TResult>> GetModelFeedAsync<T, TResult>(ISessionToken sessionToken, Uri feedUri, Func<Atom.Entry, T, TResult> create, CancellationToken cancellationToken)
            where T : class
        {
            // The token is passed only to the fetch; ReadModelsAsync receives none, so reading the
            // entries cannot be cancelled through it.
            return await ReadModelsAsync(await GetAtomDocumentAsync(feedUri, sessionToken, cancellationToken), create);
        }

        /// <summary>
        /// One result per entry whose content reads as a T, in feed order; other entries are
        /// skipped.
        /// </summary>
        private static async Task<IEnumerable<TResult>> ReadModelsAsync<T, TResult>(Atom.Document document, Func<Atom.Entry, T, TResult> create)
            where T : class
        {
            // One visitor is reused for every entry; a null result from it means the content did
            // not read as a T.
            var visitor = new ShadowSyncModelContentVisitor<T>();

            var items = new List<TResult>();
            foreach (Atom.Entry entry in GetEntries(document))
            {
                // Entries with no content are skipped here, because calling ApplyVisitor on a null
                // Content would throw.
                if (entry.Content == null)
                {
                    continue;
                }

                T item = await entry.Content.ApplyVisitor(visitor);
                // Entries whose content is of another kind or type are dropped. With three entries
                // of which one holds a different model, the list gets two items, in the order the
                // entries came.
                if (item != null)
                {
                    items.Add(create(entry, item));
                }
            }
            return items;
        }

        /// <summary>
        /// A template entry: its alternate link, its edit-media link and its title.
        /// </summary>
        private static ServiceResponseTemplateData CreateTemplateData(Atom.Entry entry)
        {
            // Links are matched on Rel exactly and case-sensitively. If several match, the first
            // wins; if none matches, the Uri is null.
            var location = entry.Links.Where(i => i.Rel == "alternate").Select(i => i.Uri).FirstOrDefault();
            var mediaLink = entry.Links.Where(i => i.Rel == "edit-media").Select(i => i.Uri).FirstOrDefault();
            // The title is used only when it is plain text; any other kind of Atom text yields a
            // null name rather than an exception.
            return new ServiceResponseTemplateData(entry.Id, location, mediaLink, (entry.Title as Atom.PlainText)?.Text);
        }
    }
}
