using System;
using Solridex.ShadowSync.Model;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// A signature on a transcription; Name is the title of its entry.
    /// </summary>
    public class ServiceResponseSignatureData : ServiceResponseData<Authentication>
    {
        public ServiceResponseSignatureData(Uri id, string name, Authentication signature)
            : base(id, signature)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
