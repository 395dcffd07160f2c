/*
 * Maps each OpenID Connect authorization error value to its wire code and a fixed English
 * description. It covers sixteen values. The first seven reuse the OAuth authorization codes and
 * texts unchanged. The other nine are OpenID Connect additions: four interaction errors tied to
 * prompt=none, and five about request objects, request URIs and registration. Unlike the OAuth
 * version, both methods throw InvalidOperationException for an unlisted value. Any change to the
 * shared seven should stay in step with OAuthAuthorizationErrorExtensions.
 */
using System;

namespace Solridex.OAuth2.Errors
{
	public static class OpenIdAuthorizationErrorExtensions
	{
		/// <summary>
		/// Every case returns a distinct snake_case code, so the mapping can be reversed by exact
		/// string match.
		/// </summary>
		public static string GetErrorCode(this OpenIdAuthorizationError error)
		{
			switch (error)
			{
				case OpenIdAuthorizationError.InvalidRequest:
					return "invalid_request";

				case OpenIdAuthorizationError.UnauthorizedClient:
					return "unauthorized_client";

				case OpenIdAuthorizationError.AccessDenied:
					return "access_denied";

				case OpenIdAuthorizationError.UnsupportedResponseType:
					return "unsupported_response_type";

				case OpenIdAuthorizationError.InvalidScope:
					return "invalid_scope";

				case OpenIdAuthorizationError.ServerError:
					return "server_error";

				case OpenIdAuthorizationError.TemporarilyUnavailable:
					return "temporarily_unavailable";

				// This case and the next three are the codes whose descriptions tie them to a
				// prompt value of none. Under that prompt, the request cannot finish without
				// showing a user interface.
				case OpenIdAuthorizationError.InteractionRequired:
					return "interaction_required";

				case OpenIdAuthorizationError.LoginRequired:
					return "login_required";

				case OpenIdAuthorizationError.AccountSelectionRequired:
					return "account_selection_required";

				case OpenIdAuthorizationError.ConsentRequired:
					return "consent_required";

				// This case and the next four concern the request and request_uri parameters and
				// registration. Their descriptions name the parameter involved.
				case OpenIdAuthorizationError.InvalidRequestUri:
					return "invalid_request_uri";

				case OpenIdAuthorizationError.InvalidRequestObject:
					return "invalid_request_object";

				case OpenIdAuthorizationError.RequestNotSupported:
					return "request_not_supported";

				case OpenIdAuthorizationError.RequestUriNotSupported:
					return "request_uri_not_supported";

				case OpenIdAuthorizationError.RegistrationNotSupported:
					return "registration_not_supported";

				// Throws the same exception type as GetDescription, unlike the OAuth and token
				// variants.
				default:
					throw new InvalidOperationException($"Invalid Authorization Error {error}");
			}
		}

		/// <summary>
		/// Returns the sentence for error_description. The text is the same for a given value
		/// whatever the request held.
		/// </summary>
		public static string GetDescription(this OpenIdAuthorizationError error)
		{
			//https://tools.ietf.org/html/rfc6749#section-4.1.2.1
			//https://openid.net/specs/openid-connect-core-1_0.html#AuthError
			switch (error)
			{
				case OpenIdAuthorizationError.InvalidRequest:
					return "The request is missing a required parameter, includes an invalid parameter value, includes a parameter more than once, or is otherwise malformed.";

				case OpenIdAuthorizationError.UnauthorizedClient:
					return "The client is not authorized to request an authorization code using this method.";

				case OpenIdAuthorizationError.AccessDenied:
					return "The resource owner or authorization server denied the request.";

				case OpenIdAuthorizationError.UnsupportedResponseType:
					return "The authorization server does not support obtaining an authorization code using this method.";

				case OpenIdAuthorizationError.InvalidScope:
					return "The requested scope is invalid, unknown, or malformed.";

				case OpenIdAuthorizationError.ServerError:
					return "The authorization server encountered an unexpected condition that prevented it from fulfilling the request.";

				case OpenIdAuthorizationError.TemporarilyUnavailable:
					return "The authorization server is currently unable to handle the request due to a temporary overloading or maintenance of the server.";

				// Interaction, login, account selection and consent texts each name the prompt
				// value none as the situation that may produce them.
				case OpenIdAuthorizationError.InteractionRequired:
					return "The Authorization Server requires End-User interaction of some form to proceed.This error MAY be returned when the prompt parameter value in the Authentication Request is none, but the Authentication Request cannot be completed without displaying a user interface for End-User interaction.";

				case OpenIdAuthorizationError.LoginRequired:
					return "The Authorization Server requires End-User authentication. This error MAY be returned when the prompt parameter value in the Authentication Request is none, but the Authentication Request cannot be completed without displaying a user interface for End-User authentication.";

				case OpenIdAuthorizationError.AccountSelectionRequired:
					return "The End-User is REQUIRED to select a session at the Authorization Server.The End-User MAY be authenticated at the Authorization Server with different associated accounts, but the End-User did not select a session. This error MAY be returned when the prompt parameter value in the Authentication Request is none, but the Authentication Request cannot be completed without displaying a user interface to prompt for a session to use.";

				case OpenIdAuthorizationError.ConsentRequired:
					return "The Authorization Server requires End-User consent. This error MAY be returned when the prompt parameter value in the Authentication Request is none, but the Authentication Request cannot be completed without displaying a user interface for End-User consent.";

				case OpenIdAuthorizationError.InvalidRequestUri:
					return "The request_uri in the Authorization Request returns an error or contains invalid data.";

				case OpenIdAuthorizationError.InvalidRequestObject:
					return "The request parameter contains an invalid Request Object.";

				case OpenIdAuthorizationError.RequestNotSupported:
					// The section numbers in these three texts refer to an outside specification,
					// not to anything in this codebase.
					return "The OP does not support use of the request parameter defined in Section 6.";

				case OpenIdAuthorizationError.RequestUriNotSupported:
					return "The OP does not support use of the request_uri parameter defined in Section 6.";

				case OpenIdAuthorizationError.RegistrationNotSupported:
					return "The OP does not support use of the registration parameter defined in Section 7.2.1.";

				// An unlisted value throws here instead of returning an empty description.
				default:
					throw new InvalidOperationException($"Invalid Authorization Error {error}");
			}
		}
	}
}
