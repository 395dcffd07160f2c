/*
 * Holds the scopes that user-session validation accepted.
 */
using System.Collections.Generic;

namespace Solridex.ShadowSync.OAuth2.Validation.UserSession
{
    public class UserSessionTokenRequestValidatedData
    {
        public List<string> ValidScopes { get; set; }
    }
}
