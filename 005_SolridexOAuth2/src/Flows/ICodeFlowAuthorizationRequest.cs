using System;
using System.Collections.Generic;

namespace Solridex.OAuth2.Flows
{
	/// <summary>
	/// From https://tools.ietf.org/html/rfc6749#section-4.1.1 with the PKCE challenge of RFC 7636.
	/// </summary>
	public interface ICodeFlowAuthorizationRequest
	{
		string ResponseType { get; }
		Uri Endpoint { get; }
		string ClientId { get; }
		Uri RedirectUri { get; }
		string State { get; }
		List<string> Scopes { get; }
		string CodeChallengeMethod { get; }
		string CodeChallenge { get; }
	}
}
