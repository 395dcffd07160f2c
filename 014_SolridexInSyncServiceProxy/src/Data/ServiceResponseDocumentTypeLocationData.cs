using System;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// The location a document type is dictated at by default.
    /// </summary>
    public class ServiceResponseDocumentTypeLocationData
    {
        public ServiceResponseDocumentTypeLocationData(Uri id, Uri documentTypeId, Uri locationId)
        {
            Id = id;
            DocumentTypeId = documentTypeId;
            LocationId = locationId;
        }

        public Uri Id { get; }

        public Uri DocumentTypeId { get; }

        public Uri LocationId { get; }
    }
}
