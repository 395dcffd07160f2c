/*
 * Mutable request for the user_session grant. It holds the endpoint, session key, scopes and
 * ShadowSync client descriptors, and its constructor presets GrantType to user_session, so both
 * user-session flows accept a freshly built instance without setting it.
 */
namespace Solridex.ShadowSync.OAuth2.Flows.UserSession
{
    using System;
    using System.Collections.Generic;
    using Solridex.Core;
    using Solridex.OAuth2;

#pragma warning disable CS0649
    public class MutableUserSessionAccessTokenRequest : MutableAccessTokenRequest, IUserSessionAccessTokenRequest
    {
        public MutableUserSessionAccessTokenRequest()
        {
            GrantType = "user_session";
        }

        public Uri Endpoint { get; set; }

        public string SessionKey { get; set; }

        public List<string> Scopes { get; set; }

        public string Platform { get; set; }

        public string Application { get; set; }

        public string ApplicationVersion { get; set; }

        public string Workstation { get; set; }

        public string WorkstationParameters { get; set; }
    }
#pragma warning restore CS0649
}
