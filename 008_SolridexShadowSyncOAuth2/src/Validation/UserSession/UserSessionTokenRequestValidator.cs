/*
 * Validates a user-session token exchange without running the library's full grant validation. It
 * looks up the client through the callback, checks the client id, client authentication and the
 * "user_session" grant type, and then looks up the session by its key. Requested scopes are
 * intersected with the client's registered scopes, the result must contain "shadowsync", and the
 * request's application parameters must pass. Each step returns an Error as soon as it fails, so
 * later callback lookups are skipped. On success the intersected scopes are returned with the
 * client and session data.
 */
using Solridex.Core;
using Solridex.OAuth2;
using Solridex.OAuth2.Errors;
using Solridex.OAuth2.Validation;
using Solridex.ShadowSync.OAuth2;
using Solridex.ShadowSync.OAuth2.Flows.UserSession;
using Solridex.ShadowSync.OAuth2.Validation.UserSession;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Solridex.ShadowSync.OAuth2.Validation.UserSession
{
    public static class UserSessionTokenRequestValidator
    {
        /// <summary>
        /// Generic over the request, client data and session data types so that callers supply
        /// their own implementations; the validated data is always
        /// UserSessionTokenRequestValidatedData.
        /// </summary>
        public static async Task<UserSessionTokenRequestValidationResult<TClientData,TSessionData,UserSessionTokenRequestValidatedData>> ValidateTokenRequestAsync<TRequest, TClientData, TSessionData>(
            TRequest tokenRequest,
            IUserSessionTokenRequestValidatorCallback<TClientData, TSessionData> callback)
        where TRequest : IUserSessionAccessTokenRequest
        where TClientData : IUserSessionTokenRequestClientData
        where TSessionData : IUserSessionTokenRequestSessionData
        {
            if (tokenRequest == null)
            {
                throw new ArgumentNullException("tokenRequest");
            }
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            var tokenRequestClientId = tokenRequest.ClientId;


            // The request's client id, which may be null, is passed as given; the callback decides
            // how to resolve it.
            var clientData = await callback.GetClientAsync(tokenRequestClientId);

            if (clientData == null)
            {
                return
                    new UserSessionTokenRequestValidationResult<TClientData, TSessionData, UserSessionTokenRequestValidatedData>.Error(
                        OAuthTokenError.InvalidRequest.GetErrorCode(), "Callback failed to provide client data");
            }

            // From here on, the id that identifies the client is the one from the callback, not
            // the one from the request.
            var clientId = clientData.ClientId;
            if (clientId == null)
            {
                return
                    new UserSessionTokenRequestValidationResult<TClientData, TSessionData, UserSessionTokenRequestValidatedData>.Error(
                        OAuthTokenError.InvalidRequest.GetErrorCode(), "Callback failed to provide client id");
            }
            // When the request carries no client id, the callback's id is accepted without
            // comparison; otherwise the two must match exactly, case included.
            if (tokenRequestClientId != null)
            {
                if (!string.Equals(tokenRequestClientId, clientId, StringComparison.Ordinal))
                {
                    return
                        new UserSessionTokenRequestValidationResult<TClientData, TSessionData, UserSessionTokenRequestValidatedData>.Error(
                            OAuthTokenError.InvalidRequest.GetErrorCode(), "Client id from the token request does not match the returned value");
                }
            }

            // A null result means client authentication passed; any other value is an Error
            // produced through the lambda and returned as is.
            var clientAuthResult = TokenRequestValidator.AssertClientAuth<TRequest, TClientData, UserSessionTokenRequestValidationResult<TClientData, TSessionData, UserSessionTokenRequestValidatedData>>(
                tokenRequest,
                clientData,
                (error, message) =>
                    new UserSessionTokenRequestValidationResult<TClientData, TSessionData, UserSessionTokenRequestValidatedData>.Error(
                        error,
                        message));

            if (clientAuthResult != null)
            {
                return clientAuthResult;
            }

            // Same null-means-pass pattern, this time requiring the grant type "user_session".
            var grantTypeResult = TokenRequestValidator.AssertGrantType<TRequest,UserSessionTokenRequestValidationResult<TClientData,TSessionData,UserSessionTokenRequestValidatedData>>(
                tokenRequest,
                "user_session",
                (error, message) =>
                    new UserSessionTokenRequestValidationResult<TClientData, TSessionData, UserSessionTokenRequestValidatedData>.Error(
                        error,
                        message));

            if (grantTypeResult != null)
            {
                return grantTypeResult;
            }

            // The session lookup runs only after the client and grant type are accepted, so an
            // unauthenticated request never reaches GetSessionAsync.
            var sessionKey = tokenRequest.SessionKey;
            if (sessionKey == null)
            {
                return
                    new UserSessionTokenRequestValidationResult<TClientData, TSessionData, UserSessionTokenRequestValidatedData>.Error(
                        OAuthTokenError.InvalidRequest.GetErrorCode(),
                        "Must provide session_token for the requested token exchange."
                    );
            }
            var grantData = await callback.GetSessionAsync(sessionKey);

            if (grantData == null)
            {
                return
                    new UserSessionTokenRequestValidationResult<TClientData, TSessionData, UserSessionTokenRequestValidatedData>.Error(
                        OAuthTokenError.InvalidRequest.GetErrorCode(),
                        "Could not find session");
            }

            // A scope is required; a null or empty request list is rejected before it is compared
            // with the client's registration.
            var requestedScopes = tokenRequest.Scopes;
            if (requestedScopes == null || requestedScopes.Count == 0)
            {
                return
                    new UserSessionTokenRequestValidationResult<TClientData, TSessionData, UserSessionTokenRequestValidatedData>.Error(
                        OAuthTokenError.InvalidRequest.GetErrorCode(),
                        "Must provide scope for the requested token exchange.");
            }

            var availableScopes = clientData.Scopes;
            if (availableScopes == null || availableScopes.Count == 0)
            {
                return
                    new UserSessionTokenRequestValidationResult<TClientData, TSessionData, UserSessionTokenRequestValidatedData>.Error(
                        OAuthTokenError.InvalidRequest.GetErrorCode(),
                        "Client does not have any registered scopes");
            }

            // Keeps only registered scopes that were also requested, in registration order with
            // duplicates removed; for example, registered [read, shadowsync, write] and requested
            // [shadowsync, admin] give [shadowsync].
            var scopes = availableScopes.Intersect(requestedScopes).ToList();
            if (scopes.Count == 0)
            {
                // The message lists the requested scopes, then a newline, then the permitted
                // scopes, with each list joined by SpaceDelimitedStringInjection.
                var message = "None of the requested scopes are available: " +
                               ((IInjection<List<string>, string>)SpaceDelimitedStringInjection.Instance).Apply(requestedScopes) +
                               "\n";

                message += "Permitted scopes: " +
                           ((IInjection<List<string>, string>)SpaceDelimitedStringInjection.Instance).Apply(availableScopes);

                return
                    new UserSessionTokenRequestValidationResult<TClientData, TSessionData, UserSessionTokenRequestValidatedData>.Error(
                        OAuthTokenError.InvalidRequest.GetErrorCode(),
                        message);
            }

            // "shadowsync" must be both requested and registered, since only the intersection is
            // checked; other matching scopes without it still fail.
            if (!scopes.Contains("shadowsync"))
            {
                return
                    new UserSessionTokenRequestValidationResult<TClientData, TSessionData, UserSessionTokenRequestValidatedData>.Error(
                        OAuthTokenError.InvalidScope.GetErrorCode(),
                        "ShadowSync Scope is missing"
                    );
            }

            string errorMessage;
            // The explicit cast is checked at run time, so a TRequest that does not also implement
            // IShadowSyncApplicationParameters throws InvalidCastException here instead of
            // returning an Error.
            if (!((IShadowSyncApplicationParameters)tokenRequest).IsApplicationValid(
                out errorMessage))
            {
                return
                    new UserSessionTokenRequestValidationResult<TClientData, TSessionData, UserSessionTokenRequestValidatedData>.Error(
                        OAuthTokenError.InvalidRequest.GetErrorCode(),
                        errorMessage
                    );
            }

            // Only the intersected scopes are reported, so requested scopes that the client lacks
            // are dropped without an error.
            var validatedData = new UserSessionTokenRequestValidatedData()
            {
                ValidScopes = scopes
            };
            return
                new UserSessionTokenRequestValidationResult<TClientData, TSessionData, UserSessionTokenRequestValidatedData>.Success(
                    clientData,
                    grantData,
                    validatedData);
        }
    }
}
