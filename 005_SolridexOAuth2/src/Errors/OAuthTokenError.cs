/*
 * Error codes the token endpoint can send in its error response.
 */
namespace Solridex.OAuth2.Errors
{
	/// <summary>
	/// https://tools.ietf.org/html/rfc6749#section-5.2
	/// </summary>
	public enum OAuthTokenError
	{
		InvalidRequest,
		InvalidClient,
		InvalidGrant,
		UnauthorizedClient,
		UnsupportedGrantType,
		InvalidScope,
	}
}
