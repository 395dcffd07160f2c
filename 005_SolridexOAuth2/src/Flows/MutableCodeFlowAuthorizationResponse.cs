/*
 * Settable result of parsing the authorization redirect; ClientCodeFlow fills Endpoint from the
 * request and the other fields from its query.
 */
using System;

namespace Solridex.OAuth2.Flows
{
    public class MutableCodeFlowAuthorizationResponse : ICodeFlowAuthorizationResponse
    {
        public Uri Endpoint { get; set; }

        public string Code { get; set; }

        public string State { get; set; }

        public string Error { get; set; }

        public string ErrorDescription { get; set; }
    }
}
