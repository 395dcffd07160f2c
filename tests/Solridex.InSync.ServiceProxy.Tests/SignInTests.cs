using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;
using Solridex.InSync.ServiceProxy.Channels;
using Xunit;
using static Solridex.InSync.ServiceProxy.Tests.ServerFixture;

namespace Solridex.InSync.ServiceProxy.Tests
{
	/// <summary>
	/// Change Password and the web sign-in form, each against a stand-in of its own.
	/// </summary>
	public class SignInTests
	{
		static readonly Uri Redirect = new Uri("com.example.insync6://app/shadowsync/logincompleted");

		/// <summary>
		/// Change Password signs in with the current password and the new one, as the program's
		/// ProcessChangePasswordAsync does; afterwards only the new one signs in.
		/// </summary>
		[Fact]
		public async Task AChangedPasswordSignsInAndTheOldOneIsRefused()
		{
			var ct = CancellationToken.None;
			var (server, baseUri) = await StartServerAsync(DataPath);
			using (server)
			using (var proxy = new ServiceProxy())
			{
				await proxy.InitializeAsync(baseUri);

				Assert.NotNull(await proxy.LoginAsync("NORTHWIND", "jdoe", Secure("Dictate2024"), Secure("Dictate2025"), "InSync", AppVersion, Workstation, ct));

				Assert.NotNull(await proxy.LoginAsync("NORTHWIND", "jdoe", Secure("Dictate2025"), null, "InSync", AppVersion, Workstation, ct));
				var refused = await Assert.ThrowsAsync<LoginException>(() => proxy.LoginAsync("NORTHWIND", "jdoe", Secure("Dictate2024"), null, "InSync", AppVersion, Workstation, ct));
				Assert.Equal(LoginExceptionType.InvalidCredentials, refused.LoginExceptionType);
			}
		}

		/// <summary>
		/// Plays the browser: keeps the sign-in form, then signs in with the user name it shows.
		/// </summary>
		class FormWorker : IAuthorizeChannelWorker
		{
			public string Form;

			public async Task<Uri> AuthorizeAsync(Uri authorizeUri, string authorizationId, CancellationToken cancellationToken)
			{
				using (var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
				{
					Form = await browser.GetStringAsync(authorizeUri);
					var response = await browser.PostAsync(authorizeUri, new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = "jdoe", ["password"] = "Dictate2024" }));
					Assert.Equal(HttpStatusCode.Found, response.StatusCode);
					return response.Headers.Location;
				}
			}
		}

		/// <summary>
		/// The program's login hint is base64url(user)|base64url(client); the form shows the user.
		/// </summary>
		[Fact]
		public async Task TheSignInFormShowsTheUserNameOfTheHint()
		{
			var (server, baseUri) = await StartServerAsync(DataPath);
			using (server)
			using (var proxy = new ServiceProxy())
			{
				await proxy.InitializeAsync(baseUri);
				var worker = new FormWorker();

				await proxy.OAuthLoginAsync(ClientId, Redirect, AppVersion, Workstation, Base64UrlEncoder.Encode("jdoe") + "|" + Base64UrlEncoder.Encode("NORTHWIND"), worker, CancellationToken.None);

				Assert.Contains("name=\"username\" value=\"jdoe\"", worker.Form);
			}
		}
	}
}
