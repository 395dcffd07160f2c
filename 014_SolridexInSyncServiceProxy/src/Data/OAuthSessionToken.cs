using System;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// An OAuth access token, sent as a Bearer token. Only a token that came with a refresh token
    /// has an ExpirationDate; without one it stays null.
    /// </summary>
    public class OAuthSessionToken : IUserSessionToken
    {
        public OAuthSessionToken(string token, Uri userURL)
        {
            Token = token;
            UserURL = userURL;
        }

        public OAuthSessionToken(string token, Uri userURL, string refreshToken, DateTimeOffset expirationDate)
            : this(token, userURL)
        {
            RefreshToken = refreshToken;
            ExpirationDate = expirationDate;
        }

        public SessionTokenType TokenType => SessionTokenType.Bearer;

        public string Token { get; }

        public Uri UserURL { get; }

        public string RefreshToken { get; }

        public DateTimeOffset? ExpirationDate { get; }
    }
}
