/*
 * Holds an access-token response plus an ID token in settable properties, so a read-only token can
 * be copied and then edited.
 */
namespace Solridex.OAuth2.OpenId
{
    public class MutableOpenIdAccessToken : MutableAccessToken, IOpenIdAccessToken
    {
        public MutableOpenIdAccessToken()
        {
        }

        /// <summary>
        /// Copies each of the eight interface values listed below onto this instance.
        /// </summary>
        public MutableOpenIdAccessToken(IOpenIdAccessToken accessToken)
        {
            AccessToken = accessToken.AccessToken;
            Error = accessToken.Error;
            ErrorDescription = accessToken.ErrorDescription;
            ExpiresIn = accessToken.ExpiresIn;
            IdToken = accessToken.IdToken;
            RefreshToken = accessToken.RefreshToken;
            Scopes = accessToken.Scopes;
            TokenType = accessToken.TokenType;
        }

        public string IdToken { get; set; }
    }
}
