/*
 * ConnectionSettingsSubsystem reads its server list and current server at start. Each test writes
 * or omits connectionsettings.xml in a temp folder of its own, and a "start" is just a new
 * subsystem constructed over that path and initialized. Configured servers are listed first and
 * saved ones after them, and a saved entry with a configured id is replaced by the configured one.
 * The second test's instances share the file, so what one saves is what the next one reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Solridex.InSync.Subsystems.Connections;
using Xunit;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// The region chosen at start: the endpoints of this test project's app.config ("local",
	/// "hidden") merged with the connectionsettings.xml in a temp folder.
	/// </summary>
	public class StartConnectionSettingsTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "t3-" + Guid.NewGuid().ToString("N"));
		private readonly string path;

		public StartConnectionSettingsTests()
		{
			Directory.CreateDirectory(folder);
			path = Path.Combine(folder, "connectionsettings.xml");
		}

		public void Dispose() => Directory.Delete(folder, true);

		private async Task<ConnectionSettingsSubsystem> StartAsync()
		{
			var subsystem = new ConnectionSettingsSubsystem(path);
			await subsystem.InitializeAsync();
			return subsystem;
		}

		[Fact]
		public async Task ConfiguredServersComeFirstAndWinOverSavedOnes()
		{
			// The saved "local" entry has a different name and address, but the configured "local"
			// wins. CurrentServerId names "saved", which exists only in the file.
			File.WriteAllText(path,
				"<ConnectionSettings><CurrentServerId>saved</CurrentServerId><Servers>" +
				"<Server><Id>local</Id><Name>Renamed</Name><Address>http://127.0.0.1:9/</Address></Server>" +
				"<Server><Id>saved</Id><Name>Saved</Name><Address>http://127.0.0.1:8087/ShadowSync/</Address></Server>" +
				"</Servers></ConnectionSettings>");

			var subsystem = await StartAsync();

			Assert.Equal(new[] { "local", "hidden", "saved" }, subsystem.Servers.Select(i => i.Id));
			Assert.Equal("Local server", subsystem.Servers[0].Name);
			// The configured local server is not hidden, while the configured hidden server and
			// the entry found only in the file both report true.
			Assert.Equal(new bool?[] { false, true, true }, subsystem.Servers.Select(i => i.IsHidden));
			Assert.Same(subsystem.Servers[2], subsystem.CurrentServer);
		}

		[Fact]
		public async Task ChosenRegionIsKeptAndAChangeTakesEffectAtTheNextStart()
		{
			// With no settings file there is no current server until one is chosen.
			var first = await StartAsync();
			Assert.Null(first.CurrentServer);

			// Choosing a server is written to the file, so a fresh start already returns it.
			await first.InitializeCurrentServerAsync("local");
			Assert.Equal("local", (await StartAsync()).CurrentServer.Id);

			// This only saves the change: the running instance keeps "local", and the next start
			// picks up "hidden", with the address from app.config. Only the two configured servers
			// are listed there, because nothing extra was saved.
			await first.SaveSettingsForServerChangeAsync("hidden");
			Assert.Equal("local", first.CurrentServer.Id);
			var next = await StartAsync();
			Assert.Equal("hidden", next.CurrentServer.Id);
			Assert.Equal(new Uri("http://127.0.0.1:8086/ShadowSync/"), next.CurrentServer.Address);
			Assert.Equal(2, next.Servers.Count);
		}
	}
}
