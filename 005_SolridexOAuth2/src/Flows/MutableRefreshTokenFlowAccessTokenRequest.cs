/*
 * Refresh token request; the constructor presets GrantType to refresh_token, which
 * ClientRefreshTokenFlow requires, and Scopes is sent as one space-delimited scope value.
 */
namespace Solridex.OAuth2.Flows
{
    using System;
    using System.Collections.Generic;

    public class MutableRefreshTokenFlowAccessTokenRequest : MutableAccessTokenRequest,
        IRefreshTokenFlowAccessTokenRequest
    {
        public MutableRefreshTokenFlowAccessTokenRequest()
        {
            this.GrantType = "refresh_token";
        }

        public Uri Endpoint { get; set; }

        public string RefreshToken { get; set; }

        public List<string> Scopes { get; set; }
    }
}
