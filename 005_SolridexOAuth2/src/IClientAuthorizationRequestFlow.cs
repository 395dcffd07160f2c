/*
 * Client-side contract that turns a typed authorization request into a channel request for
 * sending.
 */
using System.Threading.Tasks;

namespace Solridex.OAuth2
{
	public interface IClientAuthorizationRequestFlow<TAuthorizationRequest>
	{
		//https://tools.ietf.org/html/rfc6749#section-4.1.1
		Task<IChannelRequest> GetAuthorizationRequestAsync(TAuthorizationRequest authorizationRequest);
	}
}
