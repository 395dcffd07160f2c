/*
 * Token request for the authorization code flow; the constructor presets GrantType to
 * authorization_code, the only value ClientCodeFlow's GetAccessTokenAsync accepts.
 */
namespace Solridex.OAuth2.Flows
{
    using System;

    public class MutableCodeFlowAccessTokenRequest : MutableAccessTokenRequest, ICodeFlowAccessTokenRequest
    {
        public MutableCodeFlowAccessTokenRequest()
        {
            this.GrantType = "authorization_code";
        }

        public Uri Endpoint { get; set; }

        public Uri RedirectUri { get; set; }

        public string Code { get; set; }

        public string CodeVerifier { get; set; }
    }
}
