/*
 * Links a user to a default document type through three Uris, set by the constructor and never
 * changed.
 */
using System;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// The default document type of a user.
    /// </summary>
    public class ServiceResponseUserDefaultDocumentTypeData
    {
        /// <summary>
        /// userId and documentTypeId are both Uri, so swapping them still compiles.
        /// </summary>
        public ServiceResponseUserDefaultDocumentTypeData(Uri id, Uri userId, Uri documentTypeId)
        {
            Id = id;
            UserId = userId;
            DocumentTypeId = documentTypeId;
        }

        public Uri Id { get; }

        public Uri UserId { get; }

        public Uri DocumentTypeId { get; }
    }
}
