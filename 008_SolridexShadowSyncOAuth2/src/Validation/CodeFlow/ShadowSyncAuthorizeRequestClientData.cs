/*
 * Holds the client facts that the library's authorization-request validation reads: authentication
 * and confidentiality flags, credentials, registered redirect URIs, scopes and allowed
 * code-challenge methods, all as plain settable properties.
 */
using Solridex.OAuth2.Validation;
using Solridex.ShadowSync.OAuth2;
using System;
using System.Collections.Generic;

namespace Solridex.ShadowSync.OAuth2.Validation.CodeFlow
{
    public class ShadowSyncAuthorizeRequestClientData : IAuthorizationRequestClientData
    {
        public bool IsAuthenticated { get; set; }
        public bool IsConfidential { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public List<Uri> Redirects { get; set; }
        public List<string> Scopes { get; set; }
        public List<string> CodeChallengeMethods { get; set; }
    }
}
