/*
 * Holds one saved login as plain settable properties: user and client identity, remember flags,
 * the last login time, a refresh token, and a password kept in a SecureString.
 */
using System;
using System.Security;
using Solridex.Encryption;

namespace Solridex.InSync.Subsystems.Preferences
{
    public class Login
    {
        #region Properties

        public Uri UserId { get; set; }
        
        public string UserName { get; set; }

        public SecureString Password { get; set; }

        public string ClientName { get; set; }

        public bool RememberUserName { get; set; }

        public bool RememberPassword { get; set; }

        public DateTime LastLogin { get; set; }

        public string RefreshToken { get; set; }

        #endregion Properties
    }
}
