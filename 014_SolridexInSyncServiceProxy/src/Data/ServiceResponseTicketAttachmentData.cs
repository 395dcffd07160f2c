using System;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// A created ticket attachment; its file goes to EditMediaLink.
    /// </summary>
    public class ServiceResponseTicketAttachmentData
    {
        public ServiceResponseTicketAttachmentData(Uri editMediaLink)
        {
            EditMediaLink = editMediaLink;
        }

        public Uri EditMediaLink { get; }
    }
}
