/*
 * Client-side contract that parses a received channel request into a typed authorization response
 * or a failure result.
 */
using System.Threading.Tasks;

namespace Solridex.OAuth2
{
	public interface IClientAuthorizationResponseFlow<TAuthorizationResponse> 
	{
		//https://tools.ietf.org/html/rfc6749#section-4.1.2
		Task<ChannelRequestResult<TAuthorizationResponse>> GetAuthorizationResponseAsync(IChannelRequest channelRequest);
	}
}
