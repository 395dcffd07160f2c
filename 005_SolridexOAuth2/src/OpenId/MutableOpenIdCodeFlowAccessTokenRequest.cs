/*
 * Authorization-code token request type for OpenID, adding nothing to the base request.
 */
using Solridex.OAuth2.Flows;

namespace Solridex.OAuth2.OpenId
{
    public class MutableOpenIdCodeFlowAccessTokenRequest : MutableCodeFlowAccessTokenRequest,
        IOpenIdCodeFlowAccessTokenRequest
    {
    }
}
