/*
 * Validates an authorization-code token request in two stages: first the library's standard
 * code-grant validation, driven by the caller's callback, then ShadowSync checks on the request's
 * application parameters and on the grant's subject. The standard result is unpacked into client
 * and grant data. Any library error is passed through with its own code and message, and the first
 * ShadowSync failure becomes an invalid-request error. A success is rebuilt from the same client
 * and grant data.
 */
using Solridex.OAuth2;
using Solridex.OAuth2.Errors;
using Solridex.OAuth2.Validation;
using Solridex.ShadowSync.OAuth2.Flows.CodeFlow;
using System;
using System.Threading.Tasks;

namespace Solridex.ShadowSync.OAuth2.Validation.CodeFlow
{
    public static class ShadowSyncCodeFlowTokenRequestValidator
    {
        public static async Task<TokenRequestValidationResult<ShadowSyncTokenRequestClientData, ShadowSyncCodeGrantData>> ValidateCodeGrantAsync(
            ShadowSyncCodeFlowTokenRequest tokenRequest, 
            ICodeGrantTokenRequestValidatorCallback<ShadowSyncTokenRequestClientData, ShadowSyncCodeGrantData> callback)
        {
            if (tokenRequest == null)
            {
                throw new ArgumentNullException("tokenRequest");
            }

            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            // Runs the library's standard code-grant validation with the caller's callback; the
            // checks below run only if it returns Success.
            var standardValidationResult =
                await TokenRequestValidator.ValidateCodeGrantAsync(
                    tokenRequest,
                    callback
                    );

            ShadowSyncTokenRequestClientData clientData;
            ShadowSyncCodeGrantData grantData;
            switch (standardValidationResult)
            {
                case TokenRequestValidationResult<ShadowSyncTokenRequestClientData, ShadowSyncCodeGrantData>.Success
                    validatedResult:
                    clientData = validatedResult.ClientData;
                    grantData = validatedResult.GrantData;
                    break;
                case TokenRequestValidationResult<ShadowSyncTokenRequestClientData, ShadowSyncCodeGrantData>.Error
                    errorResult:
                    return Error(errorResult.ErrorCode, errorResult.InternalMessage);
                // Any result type other than Success or Error is treated as an invalid request
                // instead of being passed on.
                default:
                    return Error(
                        OAuthTokenError.InvalidRequest.GetErrorCode(),
                        "Unknown Validation Result");
            }

            string errorMessage;
            // Application checks run after the standard validation, so a bad platform is reported
            // only for an otherwise valid code grant.
            if (!tokenRequest.IsApplicationValid(out errorMessage))
            {
                return
                    Error(
                        OAuthTokenError.InvalidRequest.GetErrorCode(),
                        errorMessage);
            }

            // A grant with a null subject is rejected even though the library accepted it.
            var subject = grantData.Subject;
            if (subject == null)
            {
                return
                    Error(
                        OAuthTokenError.InvalidRequest.GetErrorCode(),
                        "Invalid Subject");
            }

            return
                new TokenRequestValidationResult<ShadowSyncTokenRequestClientData, ShadowSyncCodeGrantData>.Success(
                    clientData,
                    grantData
                );
        }

        /// <summary>
        /// Wraps an error code and an internal message in the Error result that every failure path
        /// here returns.
        /// </summary>
        internal static TokenRequestValidationResult<ShadowSyncTokenRequestClientData, ShadowSyncCodeGrantData> Error(
            string error,
            string message)
        {
            return
                new TokenRequestValidationResult<ShadowSyncTokenRequestClientData, ShadowSyncCodeGrantData>.Error(
                    error,
                    message
                );
        }
    }
}
