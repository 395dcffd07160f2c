using System.Threading.Tasks;

namespace Solridex.OAuth2
{
	/// <summary>
	/// Parses the request that arrives at the authorization endpoint.
	/// </summary>
	public interface IServerAuthorizationRequestFlow<TAuthorizationRequest>
	{
		//https://tools.ietf.org/html/rfc6749#section-4.1.1
		Task<ChannelRequestResult<TAuthorizationRequest>> GetAuthorizationRequestAsync(IChannelRequest channelRequest);
	}
}
