using System;
using Solridex.ShadowSync.Model;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// An associate of a transcription; Name is the title of its entry.
    /// </summary>
    public class ServiceResponseAssociateData : ServiceResponseData<Associate>
    {
        public ServiceResponseAssociateData(Uri id, string name, Associate associate)
            : base(id, associate)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
