/*
 * Fields of a token request that trades a refresh token for a new access token.
 */
using System;
using System.Collections.Generic;

namespace Solridex.OAuth2.Flows
{
	/// <summary>
	/// From https://tools.ietf.org/html/rfc6749#section-6
	/// </summary>
	public interface IRefreshTokenFlowAccessTokenRequest : IAccessTokenRequest
	{
		Uri Endpoint { get; }
		string RefreshToken { get; }
		List<string> Scopes { get; }
	}
}
