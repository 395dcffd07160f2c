using System;
using Solridex.ShadowSync.Model;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// A user the signed-in user may dictate for.
    /// </summary>
    public class ServiceResponseProxyUserData : ServiceResponseData<ClientUser>
    {
        public ServiceResponseProxyUserData(Uri id, ClientUser user)
            : base(id, user)
        {
        }
    }
}
