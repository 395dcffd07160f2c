/*
 * Validates a refresh-token request by running the library's standard refresh-token validation and
 * then adding ShadowSync rules. The validated scopes must include "shadowsync", the request's
 * application parameters must pass, and the grant must carry a subject. Library errors pass
 * through with their own code and message, and each added check fails with its own error, in that
 * order. Success returns the client, grant and validated data taken from the standard result.
 */
using Solridex.OAuth2.Errors;
using Solridex.OAuth2.Validation;
using Solridex.ShadowSync.OAuth2.Flows.RefreshToken;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Solridex.ShadowSync.OAuth2.Validation.RefreshToken
{
    public static class RefreshTokenRequestValidator
	{
		public static async Task<RefreshTokenRequestValidationResult<RefreshTokenRequestClientData, RefreshTokenRequestRefreshTokenGrantData, RefreshTokenValidatedData>> ValidateRefreshTokenGrantAsync(
			ShadowSyncRefreshTokenFlowTokenRequest tokenRequest,
			IRefreshTokenRequestValidatorCallback<RefreshTokenRequestClientData, RefreshTokenRequestRefreshTokenGrantData> callback)
		{
			if (tokenRequest == null)
			{
				throw new ArgumentNullException("tokenRequest");
			}

			if (callback == null)
			{
				throw new ArgumentNullException("callback");
			}

			var standardValidationResult = await TokenRequestValidator.ValidateRefreshTokenGrantAsync(
				tokenRequest,
				callback);

			RefreshTokenRequestClientData clientData;
			RefreshTokenRequestRefreshTokenGrantData grantData;
			RefreshTokenValidatedData validatedData;

			// Only Success lets the method continue; the three values it carries are the ones
			// returned at the end.
			switch (standardValidationResult)
			{
				case RefreshTokenRequestValidationResult<RefreshTokenRequestClientData,RefreshTokenRequestRefreshTokenGrantData,RefreshTokenValidatedData>.Success
					validatedResult:
					clientData = validatedResult.ClientData;
					grantData = validatedResult.RefreshTokenGrantData;
					validatedData = validatedResult.Data;
					break;
				case RefreshTokenRequestValidationResult<RefreshTokenRequestClientData,RefreshTokenRequestRefreshTokenGrantData,RefreshTokenValidatedData>.Error
					errorResult:
					return Error(errorResult.ErrorCode, errorResult.InternalMessage);
				default:
					return Error(
						Solridex.OAuth2.Errors.OAuthTokenError.InvalidRequest.GetErrorCode(),
						"Unknown Validation Result");
			}

			// Checks the scopes that the standard validation accepted, not the raw request. When
			// "shadowsync" is absent it fails with the library's invalid-scope code and
			// description; the match is exact and case-sensitive.
			if (!validatedData.ValidScopes.Contains("shadowsync"))
			{
				return
					Error(
						Solridex.OAuth2.Errors.OAuthTokenError.InvalidScope.GetErrorCode(),
						Solridex.OAuth2.Errors.OAuthTokenError.InvalidScope.GetDescription());
			}

			string errorMessage;
			if (!tokenRequest.IsApplicationValid(out errorMessage))
			{
				return
					Error(
						Solridex.OAuth2.Errors.OAuthTokenError.InvalidRequest.GetErrorCode(),
						errorMessage);
			}

			// A grant without a subject is rejected even though the token itself passed
			// validation.
			var subject = grantData.Subject;
			if (subject == null)
			{
				return
					Error(
						Solridex.OAuth2.Errors.OAuthTokenError.InvalidRequest.GetErrorCode(),
						"Invalid Subject");
			}

			return
				new RefreshTokenRequestValidationResult<RefreshTokenRequestClientData, RefreshTokenRequestRefreshTokenGrantData, RefreshTokenValidatedData>.Success(
					clientData,
					grantData,
					validatedData
				);
		}

		/// <summary>
		/// Builds the Error result returned by every failure path in this validator.
		/// </summary>
		internal static RefreshTokenRequestValidationResult<RefreshTokenRequestClientData, RefreshTokenRequestRefreshTokenGrantData, RefreshTokenValidatedData> Error(
			string error,
			string message)
		{
			return
				new RefreshTokenRequestValidationResult<RefreshTokenRequestClientData, RefreshTokenRequestRefreshTokenGrantData, RefreshTokenValidatedData>.Error(
					error,
					message
				);
		}
	}
}
