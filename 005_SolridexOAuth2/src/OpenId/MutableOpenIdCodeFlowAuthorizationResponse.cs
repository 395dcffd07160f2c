/*
 * OpenID code-flow authorization response that only joins the base response to its interface.
 */
using Solridex.OAuth2.Flows;

namespace Solridex.OAuth2.OpenId
{
    public class MutableOpenIdCodeFlowAuthorizationResponse : MutableCodeFlowAuthorizationResponse,
        IOpenIdCodeFlowAuthorizationResponse
    {
    }
}
