/*
 * Shapes a user-session token request by combining the base token request with application and
 * workstation details, an endpoint, a string session key and the requested scopes.
 */
using Solridex.OAuth2;
using System;
using System.Collections.Generic;

namespace Solridex.ShadowSync.OAuth2.Flows.UserSession
{
    public interface IUserSessionAccessTokenRequest
        : IAccessTokenRequest, IShadowSyncTokenParameters, IShadowSyncApplicationParameters
    {
        Uri Endpoint { get; }
        string SessionKey { get; }
        List<string> Scopes { get; }
    }
}
