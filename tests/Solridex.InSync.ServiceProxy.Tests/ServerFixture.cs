/*
 * Starts the test server in this process on a loopback port chosen at startup, loading the data
 * file found beside the test binaries, and shares its base address with a test class through
 * IClassFixture. The static helpers let tests start extra servers with other data and build
 * SecureString passwords.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Threading.Tasks;
using ShadowSyncServer;

namespace Solridex.InSync.ServiceProxy.Tests
{
	/// <summary>
	/// The ShadowSync stand-in, started in this process on a free loopback port with the data file
	/// it comes with.
	/// </summary>
	public class ServerFixture : IDisposable
	{
		/// <summary>
		/// Client id the tests pass to token requests.
		/// </summary>
		public const string ClientId = "YOUR_OAUTH_CLIENT_ID";
		public const string AppVersion = "6.0.0";
		public const string Workstation = "WS-TEST";

		public static readonly string DataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ShadowSyncData.xml");

		private readonly Server server;

		/// <summary>
		/// A constructor cannot await, so it blocks until the server has started.
		/// </summary>
		public ServerFixture()
		{
			(server, BaseUri) = StartServerAsync(DataPath).GetAwaiter().GetResult();
		}

		public Uri BaseUri { get; }

		/// <summary>
		/// BaseUri ends in a slash, so "Clients/1" resolves beneath ShadowSync/ rather than
		/// replacing its last segment.
		/// </summary>
		public Uri Url(string relative) => new Uri(BaseUri, relative);

		public static async Task<(Server Server, Uri BaseUri)> StartServerAsync(string dataPath)
		{
			var baseUri = new Uri($"http://127.0.0.1:{FreePort()}/ShadowSync/");
			return (await Server.StartAsync(baseUri.ToString(), dataPath), baseUri);
		}

		/// <summary>
		/// Binding to port 0 lets the system pick a free port; stopping the listener releases it
		/// for the server to take.
		/// </summary>
		public static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// Copies each character into a new SecureString for login calls that take one; empty text
		/// gives an empty SecureString.
		/// </summary>
		public static SecureString Secure(string text)
		{
			var secure = new SecureString();
			foreach (var c in text)
			{
				secure.AppendChar(c);
			}
			return secure;
		}

		/// <summary>
		/// Stops the shared server once, after the class's tests have run.
		/// </summary>
		public void Dispose()
		{
			server.Dispose();
		}
	}
}
