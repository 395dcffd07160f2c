/*
 * Maps each OpenID Connect token error value to the same wire codes and descriptions as the OAuth
 * token errors. It has a separate enum type but the identical six cases. For any other value,
 * GetErrorCode throws NotImplementedException and GetDescription throws InvalidOperationException.
 * A change to the codes or texts here should match OAuthTokenErrorExtensions, or the two endpoints
 * will report the same error differently.
 */
using System;

namespace Solridex.OAuth2.Errors
{
	public static class OpenIdTokenErrorExtensions
	{
		/// <summary>
		/// The six codes are word for word those of OAuthTokenErrorExtensions.GetErrorCode.
		/// </summary>
		public static string GetErrorCode(this OpenIdTokenError error)
		{
			switch (error)
			{
				case OpenIdTokenError.InvalidRequest:
					return "invalid_request";

				case OpenIdTokenError.InvalidClient:
					return "invalid_client";

				case OpenIdTokenError.InvalidGrant:
					return "invalid_grant";

				case OpenIdTokenError.UnauthorizedClient:
					return "unauthorized_client";

				case OpenIdTokenError.UnsupportedGrantType:
					return "unsupported_grant_type";

				case OpenIdTokenError.InvalidScope:
					return "invalid_scope";

				default:
					throw new NotImplementedException($"There is no defined error code for {nameof(OpenIdTokenError)}.{error}");
			}
		}

		/// <summary>
		/// Returns only text. Any HTTP 401 or WWW-Authenticate handling the InvalidClient text
		/// mentions is left to the caller.
		/// </summary>
		public static string GetDescription(this OpenIdTokenError error)
		{
			//https://tools.ietf.org/html/rfc6749#section-5.2
			switch (error)
			{
				case OpenIdTokenError.InvalidRequest:
					return "The request is missing a required parameter, includes an unsupported parameter value(other than grant type), repeats a parameter, includes multiple credentials, utilizes more than one mechanism for authenticating the client, or is otherwise malformed.";

				case OpenIdTokenError.InvalidClient:
					return "Client authentication failed (e.g., unknown client, no client authentication included, or unsupported authentication method).  The authorization server MAY return an HTTP 401 (Unauthorized) status code to indicate which HTTP authentication schemes are supported.If the client attempted to authenticate via the \"Authorization\" request header field, the authorization server MUST respond with an HTTP 401 (Unauthorized) status code and include the \"WWW-Authenticate\" response header field matching the authentication scheme used by the client.";

				case OpenIdTokenError.InvalidGrant:
					return "The provided authorization grant (e.g., authorization code, resource owner credentials) or refresh token is invalid, expired, revoked, does not match the redirection URI used in the authorization request, or was issued to another client.";

				case OpenIdTokenError.UnauthorizedClient:
					return "The authenticated client is not authorized to use this authorization grant type.";

				case OpenIdTokenError.UnsupportedGrantType:
					return "The authorization grant type is not supported by the authorization server.";

				case OpenIdTokenError.InvalidScope:
					return "The requested scope is invalid, unknown, malformed, or exceeds the scope granted by the resource owner.";

				// An unlisted value throws instead of returning an empty description.
				default:
					throw new InvalidOperationException($"Invalid Token Error {error}");
			}
		}
	}
}
