/*
 * Transport that sends a channel request and asynchronously receives the next one.
 */
using System.Threading.Tasks;

namespace Solridex.OAuth2
{
	public interface IAuthorizationChannel
	{
		Task SendAsync(IChannelRequest request);
		Task<IChannelRequest> ReceiveAsync();
	}
}
