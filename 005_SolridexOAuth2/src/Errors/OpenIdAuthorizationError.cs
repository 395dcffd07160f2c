/*
 * Authorization error codes for OpenID Connect requests; the first seven match
 * OAuthAuthorizationError in name and order.
 */
namespace Solridex.OAuth2.Errors
{
	/// <summary>
	/// https://openid.net/specs/openid-connect-core-1_0.html#AuthError
	/// </summary>
	public enum OpenIdAuthorizationError
	{
		InvalidRequest,
		UnauthorizedClient,
		AccessDenied,
		UnsupportedResponseType,
		InvalidScope,
		ServerError,
		TemporarilyUnavailable,
		/// <summary>
		/// The codes from here on have no counterpart in the OAuth enum.
		/// </summary>
		InteractionRequired,
		LoginRequired,
		AccountSelectionRequired,
		ConsentRequired,
		InvalidRequestUri,
		InvalidRequestObject,
		RequestNotSupported,
		RequestUriNotSupported,
		RegistrationNotSupported,
	}
}
