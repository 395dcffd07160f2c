/*
 * Sends the refresh_token and user_session grants from the client flow through a
 * LoopbackTokenChannel into the matching server flow and validator, all in one process. Each
 * loopback handler parses the token request, validates it with a local callback and answers
 * through Answer. Answer builds an error token when validation failed and a full token otherwise.
 * The client reports Success either way, so each test checks AccessToken or Error on the returned
 * token.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Solridex.OAuth2.Validation;
using Solridex.ShadowSync.OAuth2;
using Solridex.ShadowSync.OAuth2.Flows.RefreshToken;
using Solridex.ShadowSync.OAuth2.Flows.UserSession;
using Solridex.ShadowSync.OAuth2.Validation.RefreshToken;
using Solridex.ShadowSync.OAuth2.Validation.UserSession;
using Xunit;

namespace Solridex.OAuth2.Tests
{
	/// <summary>
	/// The refresh_token and user_session grants as the program sends them, answered by the server
	/// flows and validators of the same grant.
	/// </summary>
	public class ShadowSyncGrantTests
	{
		static readonly Uri TokenEndpoint = new Uri("https://auth.example/oauth/token");
		static readonly Uri UserEndpoint = new Uri("https://api.example/User/7");

		/// <summary>
		/// A null errorCode means validation passed. Only the success token carries RefreshToken
		/// and UserEndpoint, and the refresh test reads UserEndpoint back to see that it survives
		/// the response.
		/// </summary>
		static ShadowSyncAccessToken Answer(string errorCode, string message) => errorCode != null
			? new ShadowSyncAccessToken { Error = errorCode, ErrorDescription = message }
			: new ShadowSyncAccessToken { AccessToken = "at-2", TokenType = "Bearer", RefreshToken = "rt-2", ExpiresIn = 3600, UserEndpoint = UserEndpoint };

		/// <summary>
		/// A live grant for InSync succeeds and one that expired a minute ago gives invalid_grant.
		/// The application Notepad gives invalid_request even though the token and client match.
		/// </summary>
		[Theory]
		[InlineData("InSync", 60, "at-2")]
		[InlineData("InSync", -60, "invalid_grant")]
		[InlineData("Notepad", 60, "invalid_request")]
		public async Task RefreshTokenGrant(string application, int grantLifetime, string expected)
		{
			var server = ShadowSyncServerRefreshTokenFlow.Create();
			// The grant holds shadowsync and audio, while the request asks only for shadowsync, a
			// subset of them.
			var callback = new RefreshCallback
			{
				Grant = new RefreshTokenRequestRefreshTokenGrantData
				{
					RefreshToken = "rt-1",
					Subject = "user-7",
					ExpirationDate = DateTimeOffset.Now.AddSeconds(grantLifetime),
					Scopes = new List<string> { "shadowsync", "audio" },
				}
			};
			var backChannel = new LoopbackTokenChannel(async channelRequest =>
			{
				var tokenRequest = Assert.IsType<ChannelRequestResult<ShadowSyncRefreshTokenFlowTokenRequest>.Success>(await server.GetTokenRequestAsync(channelRequest)).Request;
				var result = await RefreshTokenRequestValidator.ValidateRefreshTokenGrantAsync(tokenRequest, callback);
				// The cast yields null on success, so Answer receives nulls and builds the success
				// token.
				var error = result as RefreshTokenRequestValidationResult<RefreshTokenRequestClientData, RefreshTokenRequestRefreshTokenGrantData, RefreshTokenValidatedData>.Error;
				return await server.GetTokenResponseAsync(Answer(error?.ErrorCode, error?.InternalMessage));
			});

			var result = await ShadowSyncClientRefreshTokenFlow.Create().GetAccessTokenAsync(new ShadowSyncRefreshTokenFlowTokenRequest
			{
				Endpoint = TokenEndpoint,
				ClientId = "insync",
				RefreshToken = "rt-1",
				GrantType = "refresh_token",
				Scopes = new List<string> { "shadowsync" },
				Platform = "Windows",
				Application = application,
				ApplicationVersion = "4.2",
				Workstation = "WS-1",
			}, backChannel);

			var token = Assert.IsType<AccessTokenResult<ShadowSyncAccessToken>.Success>(result).AccessToken;
			Assert.Equal(expected, token.AccessToken ?? token.Error);
			// UserEndpoint is expected only on success, since the error tokens from Answer carry
			// none.
			Assert.Equal(expected == "at-2" ? UserEndpoint : null, token.UserEndpoint);
		}

		/// <summary>
		/// Only a Windows request with the exact session key SessionCallback knows succeeds. An
		/// unknown key and the Linux platform both give invalid_request.
		/// </summary>
		[Theory]
		[InlineData("Windows", "SolridexSession 3f2c", "at-2")]
		[InlineData("Windows", "SolridexSession ffff", "invalid_request")]
		[InlineData("Linux", "SolridexSession 3f2c", "invalid_request")]
		public async Task UserSessionGrant(string platform, string sessionKey, string expected)
		{
			var server = ServerUserSessionFlow.Create();
			var backChannel = new LoopbackTokenChannel(async channelRequest =>
			{
				var tokenRequest = Assert.IsType<ChannelRequestResult<IUserSessionAccessTokenRequest>.Success>(await server.GetTokenRequestAsync(channelRequest)).Request;
				var result = await UserSessionTokenRequestValidator.ValidateTokenRequestAsync(tokenRequest, new SessionCallback());
				var error = result as UserSessionTokenRequestValidationResult<UserSessionTokenRequestClientData, UserSessionTokenRequestSessionData, UserSessionTokenRequestValidatedData>.Error;
				return await server.GetTokenResponseAsync(Answer(error?.ErrorCode, error?.InternalMessage));
			});

			var result = await ClientUserSessionFlow.Create().GetAccessTokenAsync(new MutableUserSessionAccessTokenRequest
			{
				Endpoint = TokenEndpoint,
				ClientId = "insync",
				SessionKey = sessionKey,
				Scopes = new List<string> { "shadowsync" },
				Platform = platform,
				Application = "InSync",
				ApplicationVersion = "4.2",
				Workstation = "WS-1",
			}, backChannel);

			var token = Assert.IsType<AccessTokenResult<ShadowSyncAccessToken>.Success>(result).AccessToken;
			Assert.Equal(expected, token.AccessToken ?? token.Error);
		}

		class RefreshCallback : IRefreshTokenRequestValidatorCallback<RefreshTokenRequestClientData, RefreshTokenRequestRefreshTokenGrantData>
		{
			public RefreshTokenRequestRefreshTokenGrantData Grant;

			public Task<RefreshTokenRequestClientData> GetClientAsync(string clientId)
				=> Task.FromResult(clientId != "insync" ? null : new RefreshTokenRequestClientData { ClientId = "insync" });

			/// <summary>
			/// Matches the stored token exactly, so any other refresh token finds no grant.
			/// </summary>
			public Task<RefreshTokenRequestRefreshTokenGrantData> GetRefreshTokenGrantAsync(RefreshTokenRequestClientData clientData, string refreshToken)
				=> Task.FromResult(refreshToken == Grant.RefreshToken ? Grant : null);
		}

		class SessionCallback : IUserSessionTokenRequestValidatorCallback<UserSessionTokenRequestClientData, UserSessionTokenRequestSessionData>
		{
			public Task<UserSessionTokenRequestClientData> GetClientAsync(string clientId)
				=> Task.FromResult(clientId != "insync" ? null : new UserSessionTokenRequestClientData { ClientId = "insync", Scopes = new List<string> { "shadowsync" } });

			/// <summary>
			/// The whole authorization string, scheme word included, must match. Each call makes a
			/// fresh SessionKey with user id 7.
			/// </summary>
			public Task<UserSessionTokenRequestSessionData> GetSessionAsync(string authorizationString)
				=> Task.FromResult(authorizationString != "SolridexSession 3f2c" ? null : new UserSessionTokenRequestSessionData { SessionKey = Guid.NewGuid(), UserId = 7 });
		}
	}
}
