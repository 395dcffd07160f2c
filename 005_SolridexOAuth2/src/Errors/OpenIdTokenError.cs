/*
 * Token error codes for OpenID Connect, with the same names and order as OAuthTokenError.
 */
namespace Solridex.OAuth2.Errors
{
	/// <summary>
	/// https://openid.net/specs/openid-connect-core-1_0.html#TokenErrorResponse
	/// </summary>
	public enum OpenIdTokenError
	{
		InvalidRequest,
		InvalidClient,
		InvalidGrant,
		UnauthorizedClient,
		UnsupportedGrantType,
		InvalidScope,
	}
}
