/*
 * Checks token-endpoint requests for the authorization-code and refresh-token grants before any
 * token is issued. Both public methods follow the same order: null arguments throw, the callback
 * supplies client data, and its client id is matched against the request. AssertClientAuth and
 * AssertGrantType then run, after which grant-specific checks look up and test the stored grant.
 * The first failing check returns an Error result carrying an OAuth error code and description,
 * and only a request that passes every check returns Success with the client and grant data. The
 * two Assert helpers take a createError delegate so each caller gets errors in its own result
 * type, and they return null when the check passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Solridex.Core;
using Solridex.OAuth2.CodeChallenges;
using Solridex.OAuth2.Flows;

namespace Solridex.OAuth2.Validation
{
    public static class TokenRequestValidator
    {
        /// <summary>
        /// After the client checks, a code and redirect_uri must be present, the callback must find
        /// a grant for them, and the grant must be unexpired. Its stored redirect_uri must also
        /// equal the request's, and the PKCE rules below must hold.
        /// </summary>
        public static async Task<TokenRequestValidationResult<TClientData, TGrantData>> ValidateCodeGrantAsync<
            TRequest, TClientData, TGrantData>(TRequest tokenRequest,
            ICodeGrantTokenRequestValidatorCallback<TClientData, TGrantData> callback)
            where TRequest : ICodeFlowAccessTokenRequest
            where TClientData : ITokenRequestClientData
            where TGrantData : ICodeGrantData
        {
            if (tokenRequest == null) throw new ArgumentNullException(nameof(tokenRequest));
            if (callback == null) throw new ArgumentNullException(nameof(callback));

            // May be null; the callback is still asked, and the match check below is then skipped,
            // so the client id comes only from the callback.
            var tokenRequestClientId = tokenRequest.ClientId;

            if (await callback.GetClientAsync(tokenRequestClientId) is TClientData clientData)
            {
                if (clientData.ClientId is string clientId)
                {
                    // String.Equals without a comparison argument is ordinal and case-sensitive,
                    // so "App" and "app" count as different clients.
                    if (tokenRequestClientId != null && !String.Equals(tokenRequestClientId, clientId))
                        return new TokenRequestValidationResult<TClientData, TGrantData>.Error(
                            "invalid_request",
                            "Client id from the token request does not match the returned value");
                }
                else
                {
                    return new TokenRequestValidationResult<TClientData, TGrantData>.Error("invalid_request",
                        "Callback failed to provide client id");
                }
            }
            else
            {
                return new TokenRequestValidationResult<TClientData, TGrantData>.Error("invalid_request",
                    "Callback failed to provide client data");
            }

            // Client authentication is checked before the grant type or code is looked at, so a
            // bad secret is reported even if other fields are also wrong.
            if (AssertClientAuth(tokenRequest, clientData,
                (error, description) =>
                    new TokenRequestValidationResult<TClientData, TGrantData>.Error(error, description))
                is var clientAuthError && clientAuthError != null)
                return clientAuthError;

            if (AssertGrantType(tokenRequest, "authorization_code",
                (error, description) =>
                    new TokenRequestValidationResult<TClientData, TGrantData>.Error(error, description))
                is var grantTypeError && grantTypeError != null)
                return grantTypeError;

            if (tokenRequest.Code is string code)
            {
            }
            else
                return new TokenRequestValidationResult<TClientData, TGrantData>.Error("invalid_request",
                    "Must provide code for the requested token exchange.");


            // redirect_uri is required on every code exchange here, and it is passed to the
            // callback together with the code to find the grant.
            if (tokenRequest.RedirectUri is Uri redirectUri)
            {
            }
            else
                return new TokenRequestValidationResult<TClientData, TGrantData>.Error("invalid_request",
                    "Must provide redirect_uri for the requested token exchange.");


            // The grant is looked up by client, redirect_uri and code together; a null result
            // means no matching grant and gives invalid_grant.
            if (await callback.GetCodeGrantAsync(clientData, redirectUri, code) is var grantData && grantData != null)
            {
            }
            else
                return new TokenRequestValidationResult<TClientData, TGrantData>.Error(
                    "invalid_grant", "Could not find grant record");

            // Expiry is checked against the current time; a grant whose ExpirationDate equals the
            // current instant still passes.
            if (grantData.ExpirationDate < DateTimeOffset.Now)
                return new TokenRequestValidationResult<TClientData, TGrantData>.Error(
                    "invalid_grant", "Grant expired");


            if (grantData.OriginalRedirectUri is Uri originalRedirectUri)
            {
            }
            else
                return new TokenRequestValidationResult<TClientData, TGrantData>.Error(
                    "invalid_request",
                    "Callback must provide original redirect_uri from the authorization request.");

            if (!string.Equals(redirectUri.ToString(), originalRedirectUri.ToString()))
                return new TokenRequestValidationResult<TClientData, TGrantData>.Error(
                    "invalid_request",
                    $"The redirect_uri from the grant did not match the original redirect_uri from the authorization request. Original: {originalRedirectUri}, Grant: {redirectUri}");

            // A grant with a stored code challenge requires PKCE whatever the client type; a grant
            // without one is accepted only for confidential clients.
            if (grantData.CodeChallenge != null)
            {
                if (tokenRequest.CodeVerifier is string codeVerifier)
                {
                }
                else
                    return new TokenRequestValidationResult<TClientData, TGrantData>.Error(
                        "invalid_request",
                        "Client did not provide a code_verifier verifier");

                // A grant without a stored method is treated as "plain".
                var codeChallengeMethod = grantData.CodeChallengeMethod ?? "plain";

                // If the factory gives back no generator for the method name, the request fails
                // with an unsupported-method error.
                if (CodeChallengeFactory.CreateCodeChallengeGenerator(codeChallengeMethod) is ICodeChallengeGenerator codeChallengeGenerator)
                {
                }
                else
                    return new TokenRequestValidationResult<TClientData, TGrantData>.Error(
                        "invalid_request",
                        $"Unsupported code_challenge_method: {codeChallengeMethod}");

                // The verifier is transformed by the grant's method and compared with the stored
                // challenge, ignoring case.
                if (!string.Equals(codeChallengeGenerator.GenerateCodeChallenge(codeVerifier),
                    grantData.CodeChallenge, StringComparison.OrdinalIgnoreCase))
                    return new TokenRequestValidationResult<TClientData, TGrantData>.Error(
                        "invalid_request", $"Invalid code_challenge");
            }
            else if (!clientData.IsConfidential)
                return new TokenRequestValidationResult<TClientData, TGrantData>.Error(
                    "invalid_request", "PKCE is required for non-authenticated clients");

            return new TokenRequestValidationResult<TClientData, TGrantData>.Success(clientData, grantData);
        }

        /// <summary>
        /// Refresh-token counterpart of ValidateCodeGrantAsync. After the shared client checks it
        /// requires a refresh_token and looks up its grant through the callback. It then rejects
        /// expired grants and grants without scopes, and settles which scopes the new token may
        /// carry.
        /// </summary>
        public static async
            Task<RefreshTokenRequestValidationResult<TClientData, TRefreshTokenGrantData, RefreshTokenValidatedData>>
            ValidateRefreshTokenGrantAsync<TRequest, TClientData, TRefreshTokenGrantData>(TRequest tokenRequest,
                IRefreshTokenRequestValidatorCallback<TClientData, TRefreshTokenGrantData> callback)
            where TRequest : IRefreshTokenFlowAccessTokenRequest
            where TClientData : ITokenRequestClientData
            where TRefreshTokenGrantData : IRefreshTokenGrantData
        {
            if (tokenRequest == null) throw new ArgumentNullException(nameof(tokenRequest));
            if (callback == null) throw new ArgumentNullException(nameof(callback));

            var tokenRequestClientId = tokenRequest.ClientId;

            if (await callback.GetClientAsync(tokenRequestClientId) is TClientData clientData)
            {
                if (clientData.ClientId is string clientId)
                {
                    // Unlike the code-grant path, this comparison names Ordinal explicitly; both
                    // comparisons are case-sensitive.
                    if (tokenRequestClientId != null && !String.Equals(tokenRequestClientId, clientId,
                        StringComparison.Ordinal))
                        return new RefreshTokenRequestValidationResult<TClientData, TRefreshTokenGrantData, RefreshTokenValidatedData
                        >.Error("invalid_request",
                            "client_id from the token request does not match the returned value");
                }
                else
                {
                    return new RefreshTokenRequestValidationResult<TClientData, TRefreshTokenGrantData,
                        RefreshTokenValidatedData>.Error("invalid_request",
                        "Callback failed to provide client id");
                }
            }
            else
            {
                return new RefreshTokenRequestValidationResult<TClientData, TRefreshTokenGrantData,
                    RefreshTokenValidatedData>.Error("invalid_request",
                    "Callback failed to provide client data");
            }

            if (AssertClientAuth(tokenRequest, clientData,
                (error, description) => new RefreshTokenRequestValidationResult<TClientData, TRefreshTokenGrantData,
                    RefreshTokenValidatedData>.Error(error, description)) is var clientAuthError && clientAuthError != null)
                return clientAuthError;

            if (AssertGrantType(tokenRequest, "refresh_token",
                (error, description) => new RefreshTokenRequestValidationResult<TClientData, TRefreshTokenGrantData,
                    RefreshTokenValidatedData>.Error(error, description)) is var grantTypeError && grantTypeError != null)
                return grantTypeError;

            if (tokenRequest.RefreshToken is string refreshTokenString)
            {
            }
            else
                return new RefreshTokenRequestValidationResult<TClientData, TRefreshTokenGrantData,
                    RefreshTokenValidatedData>.Error("invalid_request",
                    "Must provide refresh_token for the requested token exchange.");

            // A null result fails the type pattern and is reported as invalid_grant.
            if (await callback.GetRefreshTokenGrantAsync(clientData, refreshTokenString) is TRefreshTokenGrantData
                refreshTokenGrant)
            {
            }
            else
                return new RefreshTokenRequestValidationResult<TClientData, TRefreshTokenGrantData,
                    RefreshTokenValidatedData>.Error(
                    "invalid_grant", "Could not find the refresh token grant record");


            var expirationDate = refreshTokenGrant.ExpirationDate;

            // Same expiry rule as the code grant: a grant expiring exactly now is still accepted.
            if (expirationDate < DateTimeOffset.Now)
                return new RefreshTokenRequestValidationResult<TClientData, TRefreshTokenGrantData,
                    RefreshTokenValidatedData>.Error(
                    "invalid_grant", "Refresh token grant is expired");

            var originalScopes = refreshTokenGrant.Scopes;
            // A grant with no scopes is rejected, because requested scopes are checked as a subset
            // of these and the fallback below reuses them.
            if (originalScopes == null || originalScopes.Count == 0)
                return new RefreshTokenRequestValidationResult<TClientData, TRefreshTokenGrantData,
                    RefreshTokenValidatedData>.Error(
                    "invalid_scope", "No initial scopes");

            List<string> requestedScopes;
            // Requested scopes must be a subset of the original ones, matched case-sensitively.
            // With originals "openid profile", requesting "profile" narrows to that one scope,
            // requesting "email" fails and lists both sets, and omitting scopes keeps the
            // originals. An empty requested list passes the All check and yields an empty scope
            // set.
            if (tokenRequest.Scopes is List<string> tokenRequestScopes)
            {
                if (tokenRequestScopes.All(i => originalScopes.Contains(i)))
                    requestedScopes = tokenRequestScopes;
                else
                    return new RefreshTokenRequestValidationResult<TClientData, TRefreshTokenGrantData,
                        RefreshTokenValidatedData>.Error(
                        "invalid_scope",
                        $"The following scopes were requested: {((IInjection<List<string>, string>)SpaceDelimitedStringInjection.Instance).Apply(tokenRequestScopes)}\n" +
                        $"Permitted scopes: {((IInjection<List<string>, string>)SpaceDelimitedStringInjection.Instance).Apply(originalScopes)}");
            }
            else
                requestedScopes = originalScopes;


            // The settled scopes travel in RefreshTokenValidatedData alongside the client and
            // grant.
            return new
                    RefreshTokenRequestValidationResult<TClientData, TRefreshTokenGrantData, RefreshTokenValidatedData>.
                Success(clientData,
                    refreshTokenGrant, new RefreshTokenValidatedData(requestedScopes));
        }

        /// <summary>
        /// Returns null when the client is acceptable; otherwise it returns createError's result
        /// with invalid_request.
        /// </summary>
        public static TError AssertClientAuth<TRequest, TClientData, TError>(TRequest tokenRequest,
            TClientData clientData,
            Func<string /*error*/, string /*error_description*/, TError> createError)
            where TRequest : IAccessTokenRequest
            where TClientData : ITokenRequestClientData
            where TError : class
        {
            // A client the callback already marks as authenticated must not also send
            // client_secret; if it sends none, it passes.
            if (clientData.IsAuthenticated)
            {
                if (tokenRequest.ClientSecret != null)
                    return createError("invalid_request",
                        "Cannot use multiple forms of client authentication");
            }
            else
            {
                // Only unauthenticated confidential clients have their secret checked; an
                // unauthenticated public client passes, and any secret it sent is not examined.
                if (clientData.IsConfidential)
                {
                    // otherwise expect a secret to have been sent with the request
                    if (tokenRequest.ClientSecret is string clientSecret
                    )
                    {
                    }
                    else
                        return createError("invalid_request",
                            "Confidential client did not authenticate");

                    // The registered secret must exist; a confidential client with none registered
                    // can never pass this check.
                    if (clientData.ClientSecret is string actualClientSecret
                    )
                    {
                    }
                    else
                        return createError("invalid_request",
                            "Client does not have a registered secret");

                    // Secrets are compared with an ordinal, case-sensitive match.
                    if (!string.Equals(clientSecret, actualClientSecret, StringComparison.Ordinal))
                        return
                            createError("invalid_request",
                                "Client secret did not match");
                }
            }

            return default;
        }

        /// <summary>
        /// Returns null when grant_type equals expectedGrantType exactly. A missing grant type
        /// gives invalid_request and a different one gives unsupported_grant_type, so
        /// "Authorization_Code" fails the code grant.
        /// </summary>
        public static TError AssertGrantType<TRequest, TError>(TRequest tokenRequest, string expectedGrantType,
            Func<string /*error*/, string /*error_description*/, TError> createError)
            where TRequest : IAccessTokenRequest
            where TError : class
        {
            if (tokenRequest.GrantType is string grantType)
            {
            }
            else
                return createError("invalid_request",
                    "Must provide grant_type for the requested token exchange.");


            if (grantType != expectedGrantType)
                return createError("unsupported_grant_type",
                    $"Invalid grant_type for the requested token exchange: {grantType}");

            return default;
        }
    }
}
