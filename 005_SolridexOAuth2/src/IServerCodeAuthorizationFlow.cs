namespace Solridex.OAuth2
{
	/// <summary>
	/// The server side of the authorization-code grant: reads the authorization request, builds the
	/// redirect back to the client, reads the token request and writes the token response.
	/// </summary>
	public interface IServerCodeAuthorizationFlow<TAuthorizationRequest, TAuthorizationResponse, TAccessTokenRequest, TAccessToken>
		: IServerAuthorizationRequestFlow<TAuthorizationRequest>,
		IServerAuthorizationResponseFlow<TAuthorizationResponse>,
		IServerAccessTokenRequestFlow<TAccessTokenRequest, TAccessToken>
		where TAccessToken : IAccessToken
	{
	}
}
