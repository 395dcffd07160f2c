/*
 * A marker type for OpenID code-flow token requests; it adds no members.
 */
using Solridex.OAuth2.Flows;

namespace Solridex.OAuth2.OpenId
{
	public interface IOpenIdCodeFlowAccessTokenRequest : ICodeFlowAccessTokenRequest
	{
	}
}
