/*
 * Authorization request for the OpenID code flow, adding settable login hint, nonce and prompt
 * values to the base request.
 */
using Solridex.OAuth2.Flows;

namespace Solridex.OAuth2.OpenId
{
    public class MutableOpenIdCodeFlowAuthorizationRequest : MutableCodeFlowAuthorizationRequest,
        IOpenIdCodeFlowAuthorizationRequest
    {
        public string LoginHint { get; set; }
        public string Nonce { get; set; }
        public string Prompt { get; set; }
    }
}
