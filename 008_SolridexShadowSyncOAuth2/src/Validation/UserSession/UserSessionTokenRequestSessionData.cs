/*
 * Session record returned by GetSessionAsync and passed back unchanged in a successful
 * user-session result.
 */
using System;

namespace Solridex.ShadowSync.OAuth2.Validation.UserSession
{
    public class UserSessionTokenRequestSessionData : IUserSessionTokenRequestSessionData
    {
        public Guid SessionKey { get; set; }
        public int? ClientId { get; set; }
        public int? UserId { get; set; }
    }
}
