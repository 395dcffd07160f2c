using System;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// The session of a user signed in with user name and password (the legacy login).
    /// </summary>
    public class SolridexUserSessionToken : IUserSessionToken
    {
        public SolridexUserSessionToken(string token, Uri userURL)
        {
            Token = token;
            UserURL = userURL;
        }

        public SessionTokenType TokenType => SessionTokenType.Solridex;

        public string Token { get; }

        public Uri UserURL { get; }
    }
}
