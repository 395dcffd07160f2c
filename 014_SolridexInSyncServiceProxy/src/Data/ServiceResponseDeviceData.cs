using System;
using Solridex.ShadowSync.Model;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// A device as the service holds it, with the session issued to it and the links to edit it,
    /// to its folders and to its dictations.
    /// </summary>
    public class ServiceResponseDeviceData : ServiceResponseData<Device>
    {
        public ServiceResponseDeviceData(Uri id, DeviceSessionToken deviceSessionToken, Uri deviceUri, Uri foldersUri, Uri dictationsUri, Device device)
            : base(id, device)
        {
            DeviceSessionToken = deviceSessionToken;
            DeviceUri = deviceUri;
            FoldersUri = foldersUri;
            DictationsUri = dictationsUri;
        }

        public DeviceSessionToken DeviceSessionToken { get; }

        public Uri DeviceUri { get; }

        public Uri FoldersUri { get; }

        public Uri DictationsUri { get; }
    }
}
