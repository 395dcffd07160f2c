/*
 * Client-side contract that turns a token request into an access token result by way of the given
 * back channel client.
 */
using System.Threading.Tasks;

namespace Solridex.OAuth2
{
	public interface IClientAccessTokenRequestFlow<TAccessTokenRequestParameters, TAccessToken> where TAccessToken : IAccessToken
	{
		//https://tools.ietf.org/html/rfc6749#section-4.1.3
		Task<AccessTokenResult<TAccessToken>> GetAccessTokenAsync(TAccessTokenRequestParameters accessTokenRequest, ITokenChannelClient backChannel);
	}
}
