using Solridex.OAuth2;
using System.Threading.Tasks;

namespace Solridex.ShadowSync.OAuth2.Channels
{
    /// <summary>
    /// The server end of the back channel: receives a token request and sends the JSON reply.
    /// </summary>
    public interface ITokenChannelServer
    {
        Task<ITokenChannelRequest> ReceiveAsync();

        Task SendAsync(BackChannelResponse response);
    }
}
