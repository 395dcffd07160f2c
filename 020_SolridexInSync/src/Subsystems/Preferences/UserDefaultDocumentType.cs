/*
 * Links a user Id to that user's default document type Id.
 */
using System;

namespace Solridex.InSync.Subsystems.Preferences
{
    public class UserDefaultDocumentType
    {
        public Uri UserId { get; set; }

        public Uri DocumentTypeId { get; set; }
    }
}
