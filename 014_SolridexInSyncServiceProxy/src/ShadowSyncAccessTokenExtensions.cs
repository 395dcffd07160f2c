/*
 * Converts a ShadowSync access token into an OAuthSessionToken. It throws
 * InvalidOperationException when the token, its access token or its user endpoint is null.
 */
using Solridex.InSync.ServiceProxy.Data;
using Solridex.ShadowSync.OAuth2;
using System;

namespace Solridex.InSync.ServiceProxy
{
	internal static class ShadowSyncAccessTokenExtensions
	{
		internal static OAuthSessionToken ToOAuthSessionToken(this ShadowSyncAccessToken token)
		{
			if (token is null)
				throw new InvalidOperationException($"{nameof(token)} was null");

			var accessToken = token.AccessToken;
			if (accessToken is null)
				throw new InvalidOperationException($"Access Token was null");

			var userEndpoint = token.UserEndpoint;

			if (userEndpoint is null)
				throw new InvalidOperationException($"User Endpoint was null");

			var refreshToken = token.RefreshToken;

			// With a refresh token, the session gets an absolute expiry computed from the local
			// clock. Without one, the two-argument constructor is used and no expiry is passed.
			if (refreshToken != null)
			{
				DateTimeOffset expiration;

				if (token.ExpiresIn.HasValue)
				{
					// ExpiresIn counts seconds from now: 3600 read at 10:00 gives 11:00.
					expiration = DateTimeOffset.Now.AddSeconds(token.ExpiresIn.Value);
                }
				else
				{
					// With no ExpiresIn, the session is given one hour.
					expiration = DateTimeOffset.Now.AddHours(1);
				}

				return new OAuthSessionToken(accessToken, userEndpoint, refreshToken, expiration);
			}
			else
				return new OAuthSessionToken(accessToken, userEndpoint);
		}
	}
}
