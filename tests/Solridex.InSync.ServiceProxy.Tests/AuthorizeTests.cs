/*
 * Tests the authorization-code step of sign-in without a browser: ShadowSyncClientCodeFlow builds
 * the authorize request, AuthorizeChannel hands its address to a worker, and the worker's redirect
 * is parsed back into a code and state. RecordingWorker captures what the channel passes and
 * replies with a fixed redirect. The theory checks how ServiceProxy takes the authorization id
 * from a redirect's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Solridex.InSync.ServiceProxy.Channels;
using Solridex.OAuth2;
using Solridex.OAuth2.Flows;
using Solridex.ShadowSync.OAuth2.Flows.CodeFlow;
using Xunit;

namespace Solridex.InSync.ServiceProxy.Tests
{
	public class AuthorizeTests
	{
		static readonly Uri Redirect = new Uri("com.example.insync6://app/shadowsync/logincompleted");

		/// <summary>
		/// Plays the browser: keeps the address it is sent to and answers with a fixed redirect.
		/// </summary>
		class RecordingWorker : IAuthorizeChannelWorker
		{
			/// <summary>
			/// Filled in on the call; null until the channel has driven the worker.
			/// </summary>
			public Uri AuthorizeUri;
			public string AuthorizationId;
			public Uri Reply;

			public Task<Uri> AuthorizeAsync(Uri authorizeUri, string authorizationId, CancellationToken cancellationToken)
			{
				AuthorizeUri = authorizeUri;
				AuthorizationId = authorizationId;
				return Task.FromResult(Reply);
			}
		}

		/// <summary>
		/// Asserts the URI has a query, then maps each parameter name to its value; Single fails if
		/// a name carries zero or several values, and ToDictionary fails on a repeated name, so
		/// every parameter must appear exactly once.
		/// </summary>
		static Dictionary<string, string> QueryOf(Uri uri)
		{
			Assert.True(uri.TrySplitQuery(out _, out var query, out _));
			return query.ToDictionary(i => i.Key, i => i.Value.Single());
		}

		[Fact]
		public async Task AuthorizeUriCarriesEveryValueAndTheReplyIsReadBack()
		{
			var flow = ShadowSyncClientCodeFlow.Create();
			var request = await flow.GetAuthorizationRequestAsync(new ShadowSyncCodeFlowAuthorizationRequest
			{
				Endpoint = new Uri("http://127.0.0.1:8085/ShadowSync/OAuth/authorize"),
				ClientId = "insync",
				RedirectUri = Redirect,
				State = "id-1",
				Scopes = new List<string> { "shadowsync" },
				CodeChallengeMethod = "S256",
				CodeChallenge = "E9Melhoa2OwvFrEMTJguCHaoeK1t8URWbuGJSstw-cM",
				LoginHint = "dr+smith@example.com|a=b&c d",
				Platform = "Windows",
				Application = "InSync",
				ApplicationVersion = "6.1.0",
				Workstation = null,
			});
			// The reply escapes the plus in the code as %2B, which must decode to "c+1"; a bare
			// '+' in a query could instead be read as a space.
			var worker = new RecordingWorker { Reply = new Uri(Redirect + "?code=c%2B1&state=id-1") };
			// The id given to the channel is what the worker receives as authorizationId, and it
			// matches the request's state.
			var channel = new AuthorizeChannel(worker, "id-1", CancellationToken.None);

			// Sending through the channel and then receiving drives the worker; the flow turns the
			// received redirect into a response.
			await channel.SendAsync(request);
			var response = await flow.GetAuthorizationResponseAsync(await channel.ReceiveAsync());

			Assert.Equal("id-1", worker.AuthorizationId);
			Assert.Equal("/ShadowSync/OAuth/authorize", worker.AuthorizeUri.AbsolutePath);
			Assert.Equal(new Dictionary<string, string>
			{
				["response_type"] = "code",
				["client_id"] = "insync",
				["redirect_uri"] = Redirect.ToString(),
				["state"] = "id-1",
				["scope"] = "shadowsync",
				["code_challenge_method"] = "S256",
				["code_challenge"] = "E9Melhoa2OwvFrEMTJguCHaoeK1t8URWbuGJSstw-cM",
				["login_hint"] = "dr+smith@example.com|a=b&c d",
				["platform"] = "Windows",
				["application"] = "InSync",
				["application_version"] = "6.1.0",
			}, QueryOf(worker.AuthorizeUri));
			// IsType requires exactly the Success case, not a subclass, and returns it for reading
			// the code and state.
			var success = Assert.IsType<ChannelRequestResult<ICodeFlowAuthorizationResponse>.Success>(response);
			Assert.Equal("c+1", success.Request.Code);
			Assert.Equal("id-1", success.Request.State);
		}

		[Fact]
		public async Task AuthorizeChannelRefusesAFormRequest()
		{
			// An authorize channel takes no form post: sending one must throw
			// InvalidOperationException.
			var channel = new AuthorizeChannel(new RecordingWorker(), "id-1", CancellationToken.None);

			await Assert.ThrowsAsync<InvalidOperationException>(() =>
				channel.SendAsync(ChannelRequestFactory.Form(new Uri("http://127.0.0.1/authorize"), null, ChannelParameters.Empty)));
		}

		[Theory]
		[InlineData("com.example.insync6://app/shadowsync/logincompleted?code=abc&state=Xy-_9", true, "Xy-_9")]
		[InlineData("com.example.insync6://app/shadowsync/logincompleted?error=access_denied&state=s1", true, "s1")]
		[InlineData("com.example.insync6://app/shadowsync/logincompleted?code=abc", false, null)]
		[InlineData("com.example.insync6://app/shadowsync/logincompleted?code=abc&state=", false, null)]
		[InlineData("com.example.insync6://app/shadowsync/logincompleted?state=a&state=b", false, null)]
		public void AuthorizationIdIsTheStateOfTheRedirect(string redirect, bool parsed, string authorizationId)
		{
			// An error reply still parses when it carries a state; a missing, empty or repeated
			// state fails and leaves the id null, so "state=a&state=b" gives false.
			Assert.Equal(parsed, ServiceProxy.TryParseAuthorizationResponseUri(new Uri(redirect), out var id));
			Assert.Equal(authorizationId, id);
		}
	}
}
