/*
 * Carries what the library's code-grant validation reads from a stored authorization code; the
 * ShadowSync validator also rejects a grant whose Subject is null.
 */
using Solridex.OAuth2.Validation;
using System;
using System.Collections.Generic;

namespace Solridex.ShadowSync.OAuth2.Validation.CodeFlow
{
    public class ShadowSyncCodeGrantData : ICodeGrantData
    {
        public Uri OriginalRedirectUri { get; set; }
        public DateTimeOffset ExpirationDate { get; set; }
        public string CodeChallengeMethod { get; set; }
        public string CodeChallenge { get; set; }
        public string Subject { get; set; }
        public List<string> Scopes { get; set; }
    }
}
