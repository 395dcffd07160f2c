using System.Threading.Tasks;

namespace Solridex.OAuth2
{
	/// <summary>
	/// The server side of the token request: parses the back-channel request and serializes the
	/// token response.
	/// </summary>
	public interface IServerAccessTokenRequestFlow<TAccessTokenRequest, TAccessToken> where TAccessToken : IAccessToken
	{
		//https://tools.ietf.org/html/rfc6749#section-4.1.3
		Task<ChannelRequestResult<TAccessTokenRequest>> GetTokenRequestAsync(ITokenChannelRequest channelRequest);

		//https://tools.ietf.org/html/rfc6749#section-4.1.4
		Task<BackChannelResponse> GetTokenResponseAsync(TAccessToken accessToken);
	}
}
