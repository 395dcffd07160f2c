using System;

namespace Solridex.OAuth2.Flows
{
	/// <summary>
	/// From https://tools.ietf.org/html/rfc6749#section-4.1.3 with the PKCE verifier of RFC 7636.
	/// </summary>
	public interface ICodeFlowAccessTokenRequest : IAccessTokenRequest
	{
		Uri Endpoint { get; }
		Uri RedirectUri { get; }
		string Code { get; }
		string CodeVerifier { get; }
	}
}
