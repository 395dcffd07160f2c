/*
 * Maps each OAuth authorization error value to the snake_case code sent in the error parameter and
 * to a fixed English description. Both methods switch over the same seven values. A value outside
 * them, such as a new enum member or a cast integer, throws instead of producing a string. Adding
 * a member therefore needs a case in both methods.
 */
using System;

namespace Solridex.OAuth2.Errors
{
	public static class OAuthAuthorizationErrorExtensions
	{
		/// <summary>
		/// The code is a fixed snake_case string, for example AccessDenied yields "access_denied".
		/// </summary>
		public static string GetErrorCode(this OAuthAuthorizationError error)
		{
			switch(error)
			{
				case OAuthAuthorizationError.InvalidRequest:
					return "invalid_request";

				case OAuthAuthorizationError.UnauthorizedClient:
					return "unauthorized_client";

				case OAuthAuthorizationError.AccessDenied:
					return "access_denied";

				case OAuthAuthorizationError.UnsupportedResponseType:
					return "unsupported_response_type";

				case OAuthAuthorizationError.InvalidScope:
					return "invalid_scope";

				case OAuthAuthorizationError.ServerError:
					return "server_error";

				case OAuthAuthorizationError.TemporarilyUnavailable:
					return "temporarily_unavailable";

				// Throws NotImplementedException, while GetDescription throws
				// InvalidOperationException for the same value. A caller catching only one
				// exception type will miss the other.
				default:
					throw new NotImplementedException($"There is no defined error code for {nameof(OAuthAuthorizationError)}.{error}");
			}
		}

		/// <summary>
		/// Returns the sentence meant for error_description. The texts match the codes from
		/// GetErrorCode case for case.
		/// </summary>
		public static string GetDescription(this OAuthAuthorizationError error)
		{
			//https://tools.ietf.org/html/rfc6749#section-4.1.2.1
			switch(error)
			{
				case OAuthAuthorizationError.InvalidRequest:
					return "The request is missing a required parameter, includes an invalid parameter value, includes a parameter more than once, or is otherwise malformed.";

				case OAuthAuthorizationError.UnauthorizedClient:
					return "The client is not authorized to request an authorization code using this method.";

				case OAuthAuthorizationError.AccessDenied:
					return "The resource owner or authorization server denied the request.";

				case OAuthAuthorizationError.UnsupportedResponseType:
					return "The authorization server does not support obtaining an authorization code using this method.";

				case OAuthAuthorizationError.InvalidScope:
					return "The requested scope is invalid, unknown, or malformed.";

				case OAuthAuthorizationError.ServerError:
					return "The authorization server encountered an unexpected condition that prevented it from fulfilling the request.";

				case OAuthAuthorizationError.TemporarilyUnavailable:
					return "The authorization server is currently unable to handle the request due to a temporary overloading or maintenance of the server.";

				default:
					throw new InvalidOperationException($"Invalid Authorization Error {error}");
			}
		}
	}
}
