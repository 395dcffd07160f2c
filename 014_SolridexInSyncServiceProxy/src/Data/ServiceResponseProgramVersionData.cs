using System;
using Solridex.ShadowSync.Model;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// A program version with its download link and the link back to its program.
    /// </summary>
    public class ServiceResponseProgramVersionData : ServiceResponseData<ProgramVersion>
    {
        public ServiceResponseProgramVersionData(Uri id, Uri downloadUri, Uri programUri, ProgramVersion programVersion)
            : base(id, programVersion)
        {
            DownloadUri = downloadUri;
            ProgramUri = programUri;
        }

        public Uri DownloadUri { get; }

        public Uri ProgramUri { get; }
    }
}
