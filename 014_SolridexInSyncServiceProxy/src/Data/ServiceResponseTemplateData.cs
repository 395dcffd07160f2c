using System;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// A dictation or document template: its alternate link (Location), its media link and the
    /// title of its entry (Description).
    /// </summary>
    public class ServiceResponseTemplateData
    {
        public ServiceResponseTemplateData(Uri id, Uri location, Uri mediaLink, string description)
        {
            Id = id;
            Location = location;
            MediaLink = mediaLink;
            Description = description;
        }

        public Uri Id { get; }

        public Uri Location { get; }

        public Uri MediaLink { get; }

        public string Description { get; }
    }
}
