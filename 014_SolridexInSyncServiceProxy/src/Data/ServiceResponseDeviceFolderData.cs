using System;
using Solridex.ShadowSync.Model;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// A device folder with the links to its subfolders and to its configuration options.
    /// </summary>
    public class ServiceResponseDeviceFolderData : ServiceResponseData<DeviceFolder>
    {
        public ServiceResponseDeviceFolderData(Uri id, Uri foldersUri, Uri optionsUri, DeviceFolder folder)
            : base(id, folder)
        {
            FoldersUri = foldersUri;
            OptionsUri = optionsUri;
        }

        public Uri FoldersUri { get; }

        public Uri OptionsUri { get; }
    }
}
