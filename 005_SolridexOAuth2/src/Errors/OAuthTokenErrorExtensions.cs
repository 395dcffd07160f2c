using System;

namespace Solridex.OAuth2.Errors
{
	public static class OAuthTokenErrorExtensions
	{
		/// <summary>
		/// The error codes match those of OAuthAuthorizationErrorExtensions where the two sets
		/// overlap, for example invalid_request and unauthorized_client.
		/// </summary>
		public static string GetErrorCode(this OAuthTokenError error)
		{
			switch(error)
			{
				case OAuthTokenError.InvalidRequest:
					return "invalid_request";

				case OAuthTokenError.InvalidClient:
					return "invalid_client";

				case OAuthTokenError.InvalidGrant:
					return "invalid_grant";

				case OAuthTokenError.UnauthorizedClient:
					return "unauthorized_client";

				case OAuthTokenError.UnsupportedGrantType:
					return "unsupported_grant_type";

				case OAuthTokenError.InvalidScope:
					return "invalid_scope";

				default:
					throw new NotImplementedException($"There is no defined error code for {nameof(OAuthTokenError)}.{error}");
			}
		}

		/// <summary>
		/// Only text is returned. No HTTP status or header is set here.
		/// </summary>
		public static string GetDescription(this OAuthTokenError error)
		{
			//https://tools.ietf.org/html/rfc6749#section-5.2
			switch (error)
			{
				case OAuthTokenError.InvalidRequest:
					return "The request is missing a required parameter, includes an unsupported parameter value(other than grant type), repeats a parameter, includes multiple credentials, utilizes more than one mechanism for authenticating the client, or is otherwise malformed.";

				case OAuthTokenError.InvalidClient:
					// This text describes a 401 status and a WWW-Authenticate header. Producing
					// them is up to the caller that builds the HTTP response.
					return "Client authentication failed (e.g., unknown client, no client authentication included, or unsupported authentication method).  The authorization server MAY return an HTTP 401 (Unauthorized) status code to indicate which HTTP authentication schemes are supported.If the client attempted to authenticate via the \"Authorization\" request header field, the authorization server MUST respond with an HTTP 401 (Unauthorized) status code and include the \"WWW-Authenticate\" response header field matching the authentication scheme used by the client.";

				case OAuthTokenError.InvalidGrant:
					return "The provided authorization grant (e.g., authorization code, resource owner credentials) or refresh token is invalid, expired, revoked, does not match the redirection URI used in the authorization request, or was issued to another client.";

				case OAuthTokenError.UnauthorizedClient:
					return "The authenticated client is not authorized to use this authorization grant type.";

				case OAuthTokenError.UnsupportedGrantType:
					return "The authorization grant type is not supported by the authorization server.";

				case OAuthTokenError.InvalidScope:
					return "The requested scope is invalid, unknown, malformed, or exceeds the scope granted by the resource owner.";

				default:
					throw new InvalidOperationException($"Invalid Token Error {error}");
			}
		}
	}
}
