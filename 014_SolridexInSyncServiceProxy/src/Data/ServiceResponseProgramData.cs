using System;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// A program and the link to its latest version.
    /// </summary>
    public class ServiceResponseProgramData
    {
        public ServiceResponseProgramData(Uri id, Uri latestVersionUri)
        {
            Id = id;
            LatestVersionUri = latestVersionUri;
        }

        public Uri Id { get; }

        public Uri LatestVersionUri { get; }
    }
}
