/*
 * Session tokens pair a token string with its kind, and user tokens also carry a user URL.
 */
using System;

namespace Solridex.InSync.ServiceProxy.Data
{
    public interface ISessionToken
    {
        SessionTokenType TokenType { get; }

        string Token { get; }
    }

    public interface IUserSessionToken : ISessionToken
    {
        Uri UserURL { get; }
    }

    public enum SessionTokenType
    {
        Solridex,
        Bearer
    }
}
