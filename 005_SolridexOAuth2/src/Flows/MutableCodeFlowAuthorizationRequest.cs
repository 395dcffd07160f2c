/*
 * Settable authorization request that ClientCodeFlow reads to build the authorize query;
 * ResponseType is fixed to code, and null State or PKCE values are left out of the query.
 */
using System;
using System.Collections.Generic;

namespace Solridex.OAuth2.Flows
{
    public class MutableCodeFlowAuthorizationRequest : ICodeFlowAuthorizationRequest
    {
        public string ResponseType => "code";

        public Uri Endpoint { get; set; }

        public string ClientId { get; set; }

        public Uri RedirectUri { get; set; }

        public string State { get; set; }

        public List<string> Scopes { get; set; }

        public string CodeChallengeMethod { get; set; }

        public string CodeChallenge { get; set; }
    }
}
