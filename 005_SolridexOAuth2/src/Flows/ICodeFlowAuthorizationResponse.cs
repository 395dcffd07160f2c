using System;

namespace Solridex.OAuth2.Flows
{
	/// <summary>
	/// From https://tools.ietf.org/html/rfc6749#section-4.1.2: code and state, or error and
	/// error_description.
	/// </summary>
	public interface ICodeFlowAuthorizationResponse
	{
		Uri Endpoint { get; }
		string Code { get; }
		string State { get; }
		string Error { get; }
		string ErrorDescription { get; }
	}
}
