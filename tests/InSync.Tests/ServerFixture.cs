using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Threading.Tasks;
using ShadowSyncServer;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// The ShadowSync stand-in, started in this process on a free loopback port with the data file
	/// it comes with (a minimal copy of the service-proxy tests' fixture).
	/// </summary>
	public class ServerFixture : IDisposable
	{
		public const string ClientId = "YOUR_OAUTH_CLIENT_ID";
		public const string AppVersion = "6.0.0";
		public const string Workstation = "WS-TEST";

		public static readonly string DataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ShadowSyncData.xml");

		private readonly Server server;

		public ServerFixture()
		{
			BaseUri = new Uri($"http://127.0.0.1:{FreePort()}/ShadowSync/");
			server = Server.StartAsync(BaseUri.ToString(), DataPath).GetAwaiter().GetResult();
		}

		public Uri BaseUri { get; }

		public Uri Url(string relative) => new Uri(BaseUri, relative);

		/// <summary>
		/// A service proxy set up against the stand-in, as App's CreateSubsystemsAsync does.
		/// </summary>
		public async Task<ServiceProxy.ServiceProxy> ProxyAsync(Uri baseUri = null)
		{
			var proxy = new ServiceProxy.ServiceProxy();
			await proxy.InitializeAsync(baseUri ?? BaseUri);
			return proxy;
		}

		/// <summary>
		/// A service proxy whose server went away after it was set up.
		/// </summary>
		public async Task<ServiceProxy.ServiceProxy> OfflineProxyAsync()
		{
			var baseUri = new Uri($"http://127.0.0.1:{FreePort()}/ShadowSync/");
			using (await Server.StartAsync(baseUri.ToString(), DataPath))
			{
				return await ProxyAsync(baseUri);
			}
		}

		public static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public static SecureString Secure(string text)
		{
			var secure = new SecureString();
			foreach (var c in text)
			{
				secure.AppendChar(c);
			}
			return secure;
		}

		public void Dispose()
		{
			server.Dispose();
		}
	}
}
