using System.Threading.Tasks;

namespace Solridex.OAuth2
{
	/// <summary>
	/// Turns an authorization response into the redirect back to the client.
	/// </summary>
	public interface IServerAuthorizationResponseFlow<TAuthorizationResponse>
	{
		//https://tools.ietf.org/html/rfc6749#section-4.1.2
		Task<IChannelRequest> GetAuthorizationResponseAsync(TAuthorizationResponse authorizationResponse);
	}
}
