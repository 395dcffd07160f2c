/*
 * Client data returned by the code-grant callback, adding authorization-server ids to the
 * library's client fields; the validator passes it through unchanged.
 */
using Solridex.OAuth2.Validation;

namespace Solridex.ShadowSync.OAuth2.Validation.CodeFlow
{
    public class ShadowSyncTokenRequestClientData : Solridex.OAuth2.Validation.ITokenRequestClientData
    {
        public bool IsAuthenticated { get; set; }
        public bool IsConfidential { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public int AuthorizationServerID { get; set; }
        public int AuthorizationServerClientID { get; set; }
    }
}
