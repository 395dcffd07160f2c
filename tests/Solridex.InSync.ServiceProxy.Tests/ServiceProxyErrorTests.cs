/*
 * Checks how ServiceProxy reports failures from the test server: refused logins as a typed
 * LoginException, expired tokens, missing resources and a server that has gone away. Most tests
 * share the class fixture's server, while the token and connection tests start their own with
 * StartServerAsync, so changing or stopping it leaves the shared one alone.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using static Solridex.InSync.ServiceProxy.Tests.ServerFixture;

namespace Solridex.InSync.ServiceProxy.Tests
{
	public class ServiceProxyErrorTests : IClassFixture<ServerFixture>
	{
		readonly ServerFixture fixture;

		public ServiceProxyErrorTests(ServerFixture fixture)
		{
			this.fixture = fixture;
		}

		[Theory]
		[InlineData("jdoe", "wrong", LoginExceptionType.InvalidCredentials)]
		[InlineData("bnolan", "Summer2024", LoginExceptionType.AccountLocked)]
		[InlineData("asmith", "Winter2023", LoginExceptionType.PasswordExpired)]
		public async Task RefusedLoginThrowsItsKind(string userName, string password, LoginExceptionType kind)
		{
			using (var proxy = new ServiceProxy())
			{
				await proxy.InitializeAsync(fixture.BaseUri);

				var exception = await Assert.ThrowsAsync<LoginException>(() => proxy.LoginAsync("NORTHWIND", userName, Secure(password), null, "InSync", AppVersion, Workstation, CancellationToken.None));

				Assert.Equal(kind, exception.LoginExceptionType);
				// The null-conditional gives null when no settings come back, so for every other
				// kind the expected value is null.
				Assert.Equal(kind == LoginExceptionType.PasswordExpired ? 8 : (int?)null, exception.PasswordComplexitySettings?.MinimumLength);
			}
		}

		[Fact]
		public async Task ExpiredTokensAreRefused()
		{
			var dataPath = Path.GetTempFileName();
			// Copies the data file with both token lifetimes cut to one second; if that attribute
			// text is not found exactly, Replace leaves the copy unchanged.
			File.WriteAllText(dataPath, File.ReadAllText(DataPath).Replace("AccessTokenLifetime=\"3600\" RefreshTokenLifetime=\"86400\"", "AccessTokenLifetime=\"1\" RefreshTokenLifetime=\"1\""));
			var (server, baseUri) = await StartServerAsync(dataPath);
			using (server)
			using (var proxy = new ServiceProxy())
			{
				await proxy.InitializeAsync(baseUri);
				var session = await proxy.LoginAsync("NORTHWIND", "jdoe", Secure("Dictate2024"), null, "InSync", AppVersion, Workstation, CancellationToken.None);
				var token = await proxy.UserSessionLoginAsync(ClientId, session, AppVersion, Workstation, CancellationToken.None);

				// Waiting 1500 ms outlasts the one-second lifetime of both tokens.
				await Task.Delay(1500);

				// The expired access token must be refused with a message containing Unauthorized,
				// and the refresh exchange with one containing invalid_grant.
				var refused = await Assert.ThrowsAsync<InvalidOperationException>(() => proxy.GetUserAsync(token, token.UserURL, CancellationToken.None));
				Assert.Contains("Unauthorized", refused.Message);
				var expired = await Assert.ThrowsAsync<InvalidOperationException>(() => proxy.ExchangeRefreshTokenAsync(ClientId, token.RefreshToken, AppVersion, Workstation, CancellationToken.None));
				Assert.Contains("invalid_grant", expired.Message);
			}
			File.Delete(dataPath);
		}

		[Fact]
		public async Task MissingResourcesAreNotFound()
		{
			using (var proxy = new ServiceProxy())
			{
				await proxy.InitializeAsync(fixture.BaseUri);
				var session = await proxy.LoginAsync("NORTHWIND", "jdoe", Secure("Dictate2024"), null, "InSync", AppVersion, Workstation, CancellationToken.None);

				// Missing resources show up three ways: a null transcription, a NotFound container
				// for the attachment, and an exception of any type for the contact update.
				Assert.Null(await proxy.GetTranscriptionAsync(session, fixture.Url("Transcriptions/999"), CancellationToken.None));
				Assert.Equal(ContainerStatus.NotFound, (await proxy.PostTicketAttachmentAsync(session, fixture.Url("Tickets/999/Attachments"), "trace.log", CancellationToken.None)).Status);
				await Assert.ThrowsAnyAsync<Exception>(() => proxy.UpdateContactInfoAsync(session, fixture.Url("Users/999/ContactInfo"), new Solridex.ShadowSync.Model.ClientUserContactInfo { Email = "nobody@northwind.example" }, CancellationToken.None));
			}
		}

		[Fact]
		public async Task RefusedConnectionIsAConnectionFailure()
		{
			var (server, baseUri) = await StartServerAsync(DataPath);
			using (var proxy = new ServiceProxy())
			{
				// The server is disposed right after initialization, so the next call finds
				// nothing listening.
				using (server)
				{
					await proxy.InitializeAsync(baseUri);
				}

				// A device lookup against the stopped server returns ConnectionFailure rather than
				// throwing, while a fresh proxy's InitializeAsync throws HttpRequestException.
				Assert.Equal(ContainerStatus.ConnectionFailure, (await proxy.GetDeviceAsync(1, "DS-9500 0043", false, false, CancellationToken.None)).Status);
				await Assert.ThrowsAnyAsync<HttpRequestException>(() => new ServiceProxy().InitializeAsync(baseUri));
			}
		}
	}
}
