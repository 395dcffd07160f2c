/*
 * TicketSubsystem is driven end to end against a test server in this process. Each test signs in
 * through the fixture's proxy, wraps the session token in a UserSessionViewModel, writes a small
 * dictation file into a folder of its own, and hands a Sink to the subsystem. The Sink turns each
 * callback into a string in call order, so a test can assert the whole event sequence at once. The
 * success test then reads the ticket and its attachment back over HTTP to check what the server
 * stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.Common;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.Tickets;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Tickets.ViewModels;
using Xunit;
using static Solridex.InSync.Tests.ServerFixture;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// TicketSubsystem sending a dictation to support through the stand-in, signed in as jdoe.
	/// </summary>
	public class ServerTicketTests : IClassFixture<ServerFixture>, IDisposable
	{
		static readonly byte[] Audio = { 1, 2, 3, 4, 5 };

		readonly ServerFixture fixture;
		/// <summary>
		/// xUnit builds a new instance of the class for each test, so each test gets its own
		/// freshly created folder, which Dispose removes with everything in it.
		/// </summary>
		readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "t2tic_" + Guid.NewGuid().ToString("N"))).FullName;

		public ServerTicketTests(ServerFixture fixture)
		{
			this.fixture = fixture;
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// Records every callback as a word in Events, in order. It also gives the subsystem the
		/// proxy and folder paths. No cache is supplied, since cacheManagement is null.
		/// </summary>
		class Sink : ITicketSubsystemSink
		{
			public List<string> Events { get; } = new List<string>();
			public ServiceProxy.ServiceProxy serviceProxy { get; set; }
			public CacheManagementSubsystem cacheManagement => null;
			public string ApplicationDataPath { get; set; }
			public string TempFolderPath { get; set; }
			public int ApplicationID => Programs.InSync;
			public void OnInitializeFailed() => Events.Add("initialize failed");
			public void OnException(Exception ex) => Events.Add("exception");
			public void OnSendDictationToSupportStarted() => Events.Add("started");
			public void OnSendDictationToSupportCompleted() => Events.Add("completed");
			public void OnSendDictationToSupportFailed() => Events.Add("failed");
		}

		/// <summary>
		/// Order matters: the login result feeds the user-session login, whose token gives the user
		/// URL, whose record gives the tickets URL. The returned session holds only the token and a
		/// user carrying just its Id, and the dictation file 0001.dss is written before any test
		/// runs the subsystem.
		/// </summary>
		async Task<(Sink Sink, UserSessionViewModel Session, Uri TicketsUrl)> SignInAsync()
		{
			var ct = CancellationToken.None;
			var proxy = await fixture.ProxyAsync();
			var login = await proxy.LoginAsync("NORTHWIND", "jdoe", Secure("Dictate2024"), null, "InSync", AppVersion, Workstation, ct);
			var token = await proxy.UserSessionLoginAsync(ClientId, login, AppVersion, Workstation, ct);
			var user = await proxy.GetUserAsync(token, token.UserURL, ct);
#pragma warning disable CS0618 // the ticket subsystem reads the session's User
			// CS0618 flags use of an obsolete member; it is silenced only around setting User,
			// which the subsystem still reads.
			var session = new UserSessionViewModel { SessionToken = token, User = new UserViewModel { Id = token.UserURL } };
#pragma warning restore CS0618
			File.WriteAllBytes(Path.Combine(folder, "0001.dss"), Audio);
			return (new Sink { serviceProxy = proxy, ApplicationDataPath = folder, TempFolderPath = folder }, session, user.TicketsURL);
		}

		/// <summary>
		/// The ticket carries the comment, and the dictation's file is its first attachment. The
		/// ticket is found as the one after a ticket posted just before.
		/// </summary>
		[Fact]
		public async Task TheDictationIsSentWithATicket()
		{
			var (sink, session, ticketsUrl) = await SignInAsync();
			var token = session.SessionToken;
			// The "before" ticket is posted directly, so its number marks where the sequence
			// stands.
			var before = await sink.serviceProxy.PostTicketAsync(token, ticketsUrl, Programs.InSync, session.UserId, null, null, "before", CancellationToken.None);
			// The number is the created URI's last segment plus one: a created URI ending in
			// "Tickets/41" gives 42, the ticket the subsystem is expected to create next.
			var number = int.Parse(before.Data.CreatedUri.Segments[before.Data.CreatedUri.Segments.Length - 1]) + 1;

			await new TicketSubsystem(sink).SendDictationToSupportAsync(session, Path.Combine(folder, "0001.dss"), new ContactViewModel { Email = "jdoe@northwind.example", Comment = "Pedal sticks" }, ticketsUrl);

			// Exactly these two events, in order: no exception and no failure was reported.
			Assert.Equal(new[] { "started", "completed" }, sink.Events);
			using (var client = new HttpClient())
			{
				// The ticket URLs are read with the session's token sent as a Bearer header.
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token.Token);
				Assert.Contains("Sending dictation to support: Pedal sticks", await client.GetStringAsync(fixture.Url("Tickets/" + number)));
				// The first attachment must hold the same bytes that were written to 0001.dss.
				Assert.Equal(Audio, await client.GetByteArrayAsync(fixture.Url("Tickets/" + number + "/Attachments/1")));
				Assert.Contains("0001.dss", await client.GetStringAsync(fixture.Url("Tickets/" + number + "/Attachments")));
			}
		}

		/// <summary>
		/// A ticket the server refuses, or a dictation file that is gone, ends in failure, never in
		/// completion.
		/// </summary>
		[Theory]
		[InlineData("Nowhere", "0001.dss")]
		[InlineData(null, "missing.dss")]
		public async Task AFailedStepReportsTheSendingFailed(string ticketsPath, string dictation)
		{
			var (sink, session, ticketsUrl) = await SignInAsync();

			// The first case posts to BaseUri plus "Nowhere", which the server does not serve as a
			// tickets URL. The second case uses the real tickets URL but names a file that was
			// never written. The contact is left empty in both cases.
			await new TicketSubsystem(sink).SendDictationToSupportAsync(session, Path.Combine(folder, dictation), new ContactViewModel(), ticketsPath == null ? ticketsUrl : fixture.Url(ticketsPath));

			// The exception is reported before the failure, and "completed" never appears.
			Assert.Equal(new[] { "started", "exception", "failed" }, sink.Events);
		}
	}
}
