using System;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// A created ticket: its replies and attachments links and the address it was created at.
    /// </summary>
    public class ServiceResponseTicketData
    {
        public ServiceResponseTicketData(Uri repliesLink, Uri attachmentsLink, Uri createdUri)
        {
            RepliesLink = repliesLink;
            AttachmentsLink = attachmentsLink;
            CreatedUri = createdUri;
        }

        public Uri RepliesLink { get; }

        public Uri AttachmentsLink { get; }

        public Uri CreatedUri { get; }
    }
}
