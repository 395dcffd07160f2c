/*
 * Maps the one user-info error value, InvalidToken, to "invalid_token" and an expiry description.
 * Every other value throws: NotImplementedException for the code, InvalidOperationException for
 * the description.
 */
using System;

namespace Solridex.OAuth2.Errors
{
	public static class OpenIdUserInfoErrorExtensions
	{
		public static string GetErrorCode(this OpenIdUserInfoError error)
		{
			switch (error)
			{
				case OpenIdUserInfoError.InvalidToken:
					return "invalid_token";

				default:
					throw new NotImplementedException($"There is no defined error code for {nameof(OpenIdUserInfoError)}.{error}");
			}
		}

		public static string GetDescription(this OpenIdUserInfoError error)
		{
			//https://openid.net/specs/openid-connect-core-1_0.html#UserInfoError
			//https://tools.ietf.org/html/rfc6750#section-3.1
			switch (error)
			{
				case OpenIdUserInfoError.InvalidToken:
					return "The Access Token expired";

				default:
					throw new InvalidOperationException($"Invalid User Info Error: {error}");
			}
		}
	}
}
