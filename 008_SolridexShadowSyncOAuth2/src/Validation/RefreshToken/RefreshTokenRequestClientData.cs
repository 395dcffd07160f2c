/*
 * Client data for refresh-token validation: the library's client fields plus authorization-server
 * ids and the client's scopes, returned through the callback and passed through unchanged.
 */
using Solridex.OAuth2.Validation;
using System.Collections.Generic;

namespace Solridex.ShadowSync.OAuth2.Validation.RefreshToken
{
    public class RefreshTokenRequestClientData : Solridex.OAuth2.Validation.ITokenRequestClientData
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
