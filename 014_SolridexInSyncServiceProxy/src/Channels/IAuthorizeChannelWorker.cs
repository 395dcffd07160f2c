/*
 * Declares a cancellable async call that maps an authorize URI and authorization id to another
 * URI.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Solridex.InSync.ServiceProxy.Channels
{
    public interface IAuthorizeChannelWorker
    {
        Task<Uri> AuthorizeAsync(Uri authorizeUri, string authorizationId, CancellationToken cancellationToken);
    }
}
