using Solridex.OAuth2.Flows;

namespace Solridex.OAuth2.OpenId
{
	/// <summary>
	/// Authentication request of the OpenID Connect code flow.
	/// </summary>
	public interface IOpenIdCodeFlowAuthorizationRequest : ICodeFlowAuthorizationRequest
	{
		string LoginHint { get; }
		string Nonce { get; }
		string Prompt { get; }
	}
}
