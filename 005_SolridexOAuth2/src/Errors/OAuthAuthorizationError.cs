/*
 * Error codes an authorization endpoint can send back to the client in its redirect.
 */
namespace Solridex.OAuth2.Errors
{
	/// <summary>
	/// https://tools.ietf.org/html/rfc6749#section-4.1.2.1
	/// </summary>
	public enum OAuthAuthorizationError
	{
		InvalidRequest,
		UnauthorizedClient,
		AccessDenied,
		UnsupportedResponseType,
		InvalidScope,
		ServerError,
		TemporarilyUnavailable,
	}
}
