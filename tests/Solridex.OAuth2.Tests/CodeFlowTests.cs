/*
 * Runs the PKCE authorization code flow in one process, with the client flow talking directly to
 * the server flow and validators. AuthorizationRequest builds the same S256 request from whatever
 * verifier a test supplies. The full test has the server parse the client's authorize request and
 * validate it through Callback. It stores the resulting grant on Callback, returns the code
 * through the client, and redeems it over a LoopbackTokenChannel whose handler parses and
 * validates the token request on the server side. Callback.Grant must be set before the token
 * step, because the code lookup returns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Solridex.OAuth2.CodeChallenges;
using Solridex.OAuth2.Flows;
using Solridex.OAuth2.Validation;
using Solridex.ShadowSync.OAuth2;
using Solridex.ShadowSync.OAuth2.Flows.CodeFlow;
using Solridex.ShadowSync.OAuth2.Validation.CodeFlow;
using Xunit;

namespace Solridex.OAuth2.Tests
{
	public class CodeFlowTests
	{
		static readonly Uri AuthorizeEndpoint = new Uri("https://auth.example/oauth/authorize?tenant=t1");
		static readonly Uri TokenEndpoint = new Uri("https://auth.example/oauth/token");
		static readonly Uri Redirect = new Uri("http://127.0.0.1:8123/done");

		/// <summary>
		/// The challenge is derived here from the given verifier, so a later token request that
		/// presents a different verifier no longer matches.
		/// </summary>
		static ShadowSyncCodeFlowAuthorizationRequest AuthorizationRequest(string codeVerifier)
		{
			var generator = CodeChallengeFactory.CreateCodeChallengeGenerator("S256");
			return new ShadowSyncCodeFlowAuthorizationRequest
			{
				Endpoint = AuthorizeEndpoint,
				ClientId = "insync",
				RedirectUri = Redirect,
				State = "s1",
				Scopes = new List<string> { "shadowsync", "admin" },
				CodeChallengeMethod = generator.CodeChallengeMethod,
				CodeChallenge = generator.GenerateCodeChallenge(codeVerifier),
				LoginHint = "doc@example",
				Platform = "Windows",
			};
		}

		[Fact]
		public async Task ClientBuildsAuthorizeRequestWithS256Challenge()
		{
			var verifier = CodeChallengeFactory.GenerateCodeVerifier(RandomNumberGenerator.Create(), 64);

			var request = await ShadowSyncClientCodeFlow.Create().GetAuthorizationRequestAsync(AuthorizationRequest(verifier));

			string challenge;
			using (var sha256 = SHA256.Create())
			{
				// Computes the S256 challenge independently: base64url of the SHA-256 of the ASCII
				// verifier, with the padding trimmed and + and / replaced by - and _.
				challenge = Convert.ToBase64String(sha256.ComputeHash(Encoding.ASCII.GetBytes(verifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
			}
			Assert.Equal(64, verifier.Length);
			Assert.Equal(new Uri("https://auth.example/oauth/authorize"), request.Endpoint);
			// The endpoint loses its own query, and its tenant=t1 reappears among the request
			// parameters. The two scopes are joined with one space. ToDictionary throws on a
			// repeated key, so each parameter must also appear only once.
			Assert.Equal(new Dictionary<string, string>
			{
				["response_type"] = "code",
				["client_id"] = "insync",
				["redirect_uri"] = Redirect.ToString(),
				["state"] = "s1",
				["scope"] = "shadowsync admin",
				["code_challenge_method"] = "S256",
				["code_challenge"] = challenge,
				["tenant"] = "t1",
				["login_hint"] = "doc@example",
				["platform"] = "Windows",
			}, request.Query.Flatten().ToDictionary(i => i.Key, i => i.Value));
		}

		[Theory]
		[InlineData("?code=c1&state=s1", "c1|s1|")]
		[InlineData("?error=access_denied&error_description=no&state=s1", "|s1|access_denied")]
		[InlineData("?code=c1&code=c2&state=s1", null)]
		public async Task ClientReadsCallback(string query, string expected)
		{
			var result = await ShadowSyncClientCodeFlow.Create().GetAuthorizationResponseAsync(
				ChannelRequestFactory.Uri(new Uri(Redirect + query)));

			// A repeated code parameter yields Failure rather than a response, and the failure
			// reason names the parameter.
			if (expected == null)
			{
				Assert.Contains("code(Multiple values)", Assert.IsType<ChannelRequestResult<ICodeFlowAuthorizationResponse>.Failure>(result).Reason);
				return;
			}
			var response = Assert.IsType<ChannelRequestResult<ICodeFlowAuthorizationResponse>.Success>(result).Request;
			// Null parts print as empty, so success reads c1|s1| and the error callback reads
			// |s1|access_denied. error_description is not checked.
			Assert.Equal(expected, $"{response.Code}|{response.State}|{response.Error}");
		}

		/// <summary>
		/// Only the first case redeems. A verifier other than the one hashed into the challenge, or
		/// a redirect other than the authorized one, gives invalid_request. A grant that expired a
		/// minute ago gives invalid_grant.
		/// </summary>
		[Theory]
		[InlineData(null, null, 60, "at-1")]
		[InlineData("another-verifier-another-verifier-another-verifier", null, 60, "invalid_request")]
		[InlineData(null, "http://127.0.0.1:8123/other", 60, "invalid_request")]
		[InlineData(null, null, -60, "invalid_grant")]
		public async Task ServerValidatesAuthorizeAndTokenRequests(string otherVerifier, string otherRedirect, int codeLifetime, string expected)
		{
			var client = ShadowSyncClientCodeFlow.Create();
			var server = ServerCodeFlow.CreateAuthorizationFlow();
			var callback = new Callback();
			var verifier = CodeChallengeFactory.GenerateCodeVerifier(RandomNumberGenerator.Create(), 43);

			// authorize: the server reads and validates the client's redirect and answers with a code
			var parsed = Assert.IsType<ChannelRequestResult<ICodeFlowAuthorizationRequest>.Success>(
				await server.GetAuthorizationRequestAsync(await client.GetAuthorizationRequestAsync(AuthorizationRequest(verifier))));
			Assert.Equal(new[] { "doc@example" }, parsed.ExtensionParameters["login_hint"]);
			var validated = Assert.IsType<AuthorizationRequestValidationResult<ShadowSyncAuthorizeRequestClientData, ValidatedOAuth2RequestData>.Success>(
				await AuthorizationRequestValidator.OAuth2Async(parsed.Request, callback)).Data;
			// The request asked for shadowsync and admin while the client allows shadowsync and
			// openid, so only the common scope is kept.
			Assert.Equal(new[] { "shadowsync" }, validated.ValidScopes);

			// The grant is built from the validated request, so the token step compares its
			// redirect and verifier against what was authorized.
			callback.Grant = new ShadowSyncCodeGrantData
			{
				OriginalRedirectUri = validated.Redirect,
				ExpirationDate = DateTimeOffset.Now.AddSeconds(codeLifetime),
				CodeChallengeMethod = validated.CodeChallengeMethod,
				CodeChallenge = validated.CodeChallenge,
			};
			var redirect = await server.GetAuthorizationResponseAsync(new MutableCodeFlowAuthorizationResponse { Endpoint = validated.Redirect, Code = "code-1", State = parsed.Request.State });
			var code = Assert.IsType<ChannelRequestResult<ICodeFlowAuthorizationResponse>.Success>(await client.GetAuthorizationResponseAsync(redirect)).Request.Code;

			// token: the code and verifier go back over the back channel
			var backChannel = new LoopbackTokenChannel(async channelRequest =>
			{
				var tokenRequest = Assert.IsType<ChannelRequestResult<ICodeFlowAccessTokenRequest>.Success>(await server.GetTokenRequestAsync(channelRequest)).Request;
				var result = await TokenRequestValidator.ValidateCodeGrantAsync(tokenRequest, callback);
				// A validation error becomes an error token rather than a failed channel result,
				// so the client still sees Success. The test then reads Error instead of
				// AccessToken.
				return await server.GetTokenResponseAsync(result is TokenRequestValidationResult<ShadowSyncTokenRequestClientData, ShadowSyncCodeGrantData>.Error error
					? new MutableAccessToken { Error = error.ErrorCode, ErrorDescription = error.InternalMessage }
					: new MutableAccessToken { AccessToken = "at-1", TokenType = "Bearer", ExpiresIn = 3600 });
			});
			var token = Assert.IsType<AccessTokenResult<ShadowSyncAccessToken>.Success>(await client.GetAccessTokenAsync(new ShadowSyncCodeFlowTokenRequest
			{
				Endpoint = TokenEndpoint,
				ClientId = "insync",
				RedirectUri = otherRedirect == null ? Redirect : new Uri(otherRedirect),
				Code = code,
				CodeVerifier = otherVerifier ?? verifier,
			}, backChannel)).AccessToken;

			Assert.Equal(expected, token.AccessToken ?? token.Error);
		}

		class Callback : IAuthorizationRequestValidatorCallback<ShadowSyncAuthorizeRequestClientData>,
			ICodeGrantTokenRequestValidatorCallback<ShadowSyncTokenRequestClientData, ShadowSyncCodeGrantData>
		{
			public ShadowSyncCodeGrantData Grant;

			/// <summary>
			/// Unknown client ids get null, and insync may redirect only to Redirect.
			/// </summary>
			Task<ShadowSyncAuthorizeRequestClientData> IAuthorizationRequestValidatorCallback<ShadowSyncAuthorizeRequestClientData>.GetClientAsync(string clientId)
				=> Task.FromResult(clientId != "insync" ? null : new ShadowSyncAuthorizeRequestClientData
				{
					ClientId = "insync",
					Redirects = new List<Uri> { Redirect },
					Scopes = new List<string> { "shadowsync", "openid" },
				});

			Task<ShadowSyncTokenRequestClientData> ICodeGrantTokenRequestValidatorCallback<ShadowSyncTokenRequestClientData, ShadowSyncCodeGrantData>.GetClientAsync(string clientId)
				=> Task.FromResult(clientId != "insync" ? null : new ShadowSyncTokenRequestClientData { ClientId = "insync" });

			/// <summary>
			/// Ignores redirectUri, so a redirect mismatch is caught by the validator, not by this
			/// lookup. Any code other than code-1 finds no grant.
			/// </summary>
			public Task<ShadowSyncCodeGrantData> GetCodeGrantAsync(ShadowSyncTokenRequestClientData clientData, Uri redirectUri, string code)
				=> Task.FromResult(code == "code-1" ? Grant : null);
		}
	}
}
