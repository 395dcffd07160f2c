/*
 * Validation contracts in which a callback asynchronously fetches client data by client id and
 * session data by authorization string, each as a type the caller chooses.
 */
using Solridex.OAuth2.Validation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solridex.ShadowSync.OAuth2.Validation.UserSession
{
    public interface IUserSessionTokenRequestClientData
        : ITokenRequestClientData
    {
        List<string> Scopes { get; }
    }

    public interface IUserSessionTokenRequestSessionData
    {
        /// <summary>
        /// Typed as a Guid, whereas IUserSessionAccessTokenRequest exposes the session key as a
        /// string.
        /// </summary>
        Guid SessionKey { get; }
    }

    public interface IUserSessionTokenRequestValidatorCallback<TClientData, TSessionData>
    {
        Task<TClientData> GetClientAsync(string tokenRequestClientId);
        Task<TSessionData> GetSessionAsync(string authorizationString);
    }
}
