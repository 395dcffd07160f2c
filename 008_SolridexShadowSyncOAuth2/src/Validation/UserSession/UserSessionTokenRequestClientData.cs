/*
 * Client data for user-session validation. The validator requires a non-null ClientId and a
 * non-empty Scopes list, which it intersects with the requested scopes; all members are plain
 * settable properties.
 */
using Solridex.OAuth2.Validation;
using Solridex.ShadowSync.OAuth2;
using Solridex.ShadowSync.OAuth2.Validation.UserSession;
using System.Collections.Generic;

namespace Solridex.ShadowSync.OAuth2.Validation.UserSession
{
    public class UserSessionTokenRequestClientData : IUserSessionTokenRequestClientData, ITokenRequestClientData
    {
        public bool IsAuthenticated { get; set; }
        public bool IsConfidential { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public int AuthorizationServerID { get; set; }
        public int AuthorizationServerClientID { get; set; }
        public List<string> Scopes { get; set; }
    }
}
