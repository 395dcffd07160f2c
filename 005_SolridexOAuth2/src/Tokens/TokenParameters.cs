/*
 * Input for TokenFactory.GenerateToken; every value except NotBeforeTime, Nonce and CustomClaims
 * must be set, or token generation throws.
 */
using System;
using System.Collections.Generic;

namespace Solridex.OAuth2.Tokens
{
    public class TokenParameters
    {
        /// <summary>
        /// Starts empty and cannot be replaced, so callers add entries to it.
        /// </summary>
        public Dictionary<string, string> CustomClaims { get; private set; } = new Dictionary<string, string>();
        public string Issuer { get; set; }
        public string Subject { get; set; }
        public string Audience { get; set; }
        public DateTimeOffset? ExpirationTime { get; set; }
        public DateTimeOffset? AuthenticationTime { get; set; }
        public DateTimeOffset? NotBeforeTime { get; set; }
        public string Nonce { get; set; }
    }
}
