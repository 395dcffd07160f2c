namespace Solridex.OAuth2
{
	/// <summary>
	/// The client side of the authorization-code grant: the redirect to the authorization
	/// endpoint, the callback back to the client and the token request.
	/// </summary>
	public interface IClientCodeAuthorizationFlow<TAuthorizationRequest, TAuthorizationResponse, TAccessTokenRequest, TAccessToken>
		: IClientAuthorizationRequestFlow<TAuthorizationRequest>,
		IClientAuthorizationResponseFlow<TAuthorizationResponse>,
		IClientAccessTokenRequestFlow<TAccessTokenRequest, TAccessToken>
		where TAccessToken : IAccessToken
	{
	}
}
