/*
 * Runs server-side searches and reads single patient, visit and order records. Each search
 * serializes its criteria into Atom content using a matching serializer, element name and
 * namespace. PostSearchAsync wraps that content in a new entry, posts it with the session token
 * and parses the reply as an Atom document. The document is then converted by GetContainersAsync,
 * ReadModelsAsync or CreateTemplateData. The three record getters instead fetch with
 * GetAtomDocumentAsync and keep only the first container. Every public method brackets its work
 * with Start and Stop trace events, with Stop in a finally block.
 */
using Solridex.InSync.ServiceProxy.Containers;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.ServiceProxy.Extensions;
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Searching;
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
    /// <summary>
    /// Searches post an Atom entry holding the search and get back, with 200, a feed of the
    /// results; any other status throws.
    /// </summary>
    public partial class ServiceProxy
    {
        /// <summary>
        /// Searches patients, visits and orders ("Artifact Search" link of the client); one row
        /// per entry, with its "Patient", "Patient Visit" and "Patient Order" related links.
        /// </summary>
        public async Task<IEnumerable<HeaderConfigurationSearchRowContainer>> PostArtifactSearchAsync(Query query, Uri artifactSearchUri, ISessionToken sessionToken, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, artifactSearchUri: {1}", nameof(PostArtifactSearchAsync), artifactSearchUri);
            try
            {
                // The query is wrapped as a "Query" element in the header-configuration namespace
                // using headerConfigurationSerializer. The workflow and template searches use
                // shadowSyncSerializer and Schema.ModelNamespace instead, so the serializer, name
                // and namespace go together for each search.
                var document = await PostSearchAsync(sessionToken, artifactSearchUri, Atom.Content.Create(query, headerConfigurationSerializer, "Query", HeaderConfigurationSerializer.NAMESPACE_HeaderConfiguration), cancellationToken);
                return await this.GetContainersAsync<Row, HeaderConfigurationSearchRowContainer>(document);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The header configurations that apply to the criteria, best match first.
        /// </summary>
        public async Task<IEnumerable<HeaderConfigurationContainer>> PostClientHeaderConfigurationSearchAsync(SelectionCriteria criteria, Uri headerConfigurationSearchUri, ISessionToken sessionToken, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, headerConfigurationSearchUri: {1}", nameof(PostClientHeaderConfigurationSearchAsync), headerConfigurationSearchUri);
            try
            {
                var document = await PostSearchAsync(sessionToken, headerConfigurationSearchUri, Atom.Content.Create(criteria, headerConfigurationSerializer, "SelectionCriteria", HeaderConfigurationSerializer.NAMESPACE_HeaderConfiguration), cancellationToken);
                // Results keep the order of the reply's feed; nothing here sorts them, so any
                // ranking comes from the server's ordering.
                return await this.GetContainersAsync<Configuration, HeaderConfigurationContainer>(document);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Searches the workflow ("Workflow Search" link of the user); one result per transcription
        /// entry, with the same links as GetTranscriptionAsync reads.
        /// </summary>
        public async Task<IEnumerable<ServiceResponseWorkflowSearchData>> PostWorkflowSearchAsync(ISessionToken sessionToken, Uri workflowSearchUri, WorkflowSearch workflowSearch, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, workflowSearchUri: {1}", nameof(PostWorkflowSearchAsync), workflowSearchUri);
            try
            {
                var document = await PostSearchAsync(sessionToken, workflowSearchUri, Atom.Content.Create(workflowSearch, shadowSyncSerializer, "WorkflowSearch", Schema.ModelNamespace), cancellationToken);
                // Result entries are read as Transcription models. An entry whose content is some
                // other model, or that has no content, is left out of the result.
                return await ReadModelsAsync<Transcription, ServiceResponseWorkflowSearchData>(document, CreateWorkflowSearchData);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The document templates for a client, document type, location and user ("Document
        /// Templates Search" link of the client).
        /// </summary>
        public async Task<IEnumerable<ServiceResponseTemplateData>> PostDocumentTemplateSearchAsync(ISessionToken sessionToken, Uri documentTemplateSearchUri, DocumentTemplateInfo searchParameters, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, documentTemplateSearchUri: {1}", nameof(PostDocumentTemplateSearchAsync), documentTemplateSearchUri);
            try
            {
                var document = await PostSearchAsync(sessionToken, documentTemplateSearchUri, Atom.Content.Create(searchParameters, shadowSyncSerializer, "DocumentTemplate", Schema.ModelNamespace), cancellationToken);
                // Template results are built from links and titles only, so every entry of the
                // reply yields one item whatever its content.
                return GetEntries(document).Select(CreateTemplateData).ToList();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        public async Task<PatientContainer> GetPatientAsync(Uri patientUri, ISessionToken sessionToken, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, patientUri: {1}", nameof(GetPatientAsync), patientUri);
            try
            {
                var document = await GetAtomDocumentAsync(patientUri, sessionToken, cancellationToken);
                // Only the first container is kept; an empty document gives the default value of
                // PatientContainer.
                return (await this.GetContainersAsync<Patient, PatientContainer>(document)).FirstOrDefault();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// A visit and its "Associates" related link.
        /// </summary>
        public async Task<PatientVisitContainer> GetPatientVisitAsync(Uri patientVisitUri, ISessionToken sessionToken, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, patientVisitUri: {1}", nameof(GetPatientVisitAsync), patientVisitUri);
            try
            {
                var document = await GetAtomDocumentAsync(patientVisitUri, sessionToken, cancellationToken);
                return (await this.GetContainersAsync<PatientVisit, PatientVisitContainer>(document)).FirstOrDefault();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        public async Task<PatientOrderContainer> GetPatientOrderAsync(Uri patientOrderUri, ISessionToken sessionToken, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, patientOrderUri: {1}", nameof(GetPatientOrderAsync), patientOrderUri);
            try
            {
                var document = await GetAtomDocumentAsync(patientOrderUri, sessionToken, cancellationToken);
                return (await this.GetContainersAsync<PatientOrder, PatientOrderContainer>(document)).FirstOrDefault();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Shared by all searches: posts one Atom entry and returns the parsed reply. Request and
        /// response are disposed on every path, including the throw.
        /// </summary>
        private async Task<Atom.Document> PostSearchAsync(ISessionToken sessionToken, Uri searchUri, Atom.Content search, CancellationToken cancellationToken)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, searchUri))
            {
                // The token is set on this request message rather than on sharedHttpClient, so
                // concurrent calls for different sessions do not touch each other's headers.
                request.SetAuthenticationHeader(sessionToken);
                // The search is sent as a new entry with id "id:new" and title "Search", whose
                // content is the serialized criteria.
                request.Content = new Content.AtomHttpContent(CreateEntry(new Uri("id:new"), "Search", search));

                using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                {
                    // Only 200 counts as success. A 201, a 204 or any other status that reaches
                    // here throws as well, with the status in the message.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new InvalidOperationException($"Unexpected Status Code {response.StatusCode}");
                    }

                    // The await finishes parsing while the response is still open, so the returned
                    // document does not depend on the response that the using block then disposes.
                    return await response.Content.GetAtomDocumentAsync();
                }
            }
        }

        /// <summary>
        /// Maps one transcription entry to its addresses. The alternate link is chosen by Rel, and
        /// all the others by exact, case-sensitive link title. For each, the first matching link is
        /// used and a missing one becomes null, so a result may carry only some of the addresses.
        /// </summary>
        private static ServiceResponseWorkflowSearchData CreateWorkflowSearchData(Atom.Entry entry, Transcription transcription)
        {
            return new ServiceResponseWorkflowSearchData(
                entry.Id,
                entry.Links.Where(i => i.Rel == "alternate").Select(i => i.Uri).FirstOrDefault(),
                entry.Links.Where(i => i.Title == "Current Content As HTML").Select(i => i.Uri).FirstOrDefault(),
                entry.Links.Where(i => i.Title == "Current Document As HTML").Select(i => i.Uri).FirstOrDefault(),
                entry.Links.Where(i => i.Title == "Current PDF Content").Select(i => i.Uri).FirstOrDefault(),
                entry.Links.Where(i => i.Title == "Current TIFF Content").Select(i => i.Uri).FirstOrDefault(),
                entry.Links.Where(i => i.Title == "Current XPS Content").Select(i => i.Uri).FirstOrDefault(),
                entry.Links.Where(i => i.Title == "Preliminary Signatures").Select(i => i.Uri).FirstOrDefault(),
                entry.Links.Where(i => i.Title == "Associates").Select(i => i.Uri).FirstOrDefault(),
                entry.Links.Where(i => i.Title == "Comment").Select(i => i.Uri).FirstOrDefault(),
                entry.Links.Where(i => i.Title == "Tags").Select(i => i.Uri).FirstOrDefault(),
                transcription);
        }
    }
}
