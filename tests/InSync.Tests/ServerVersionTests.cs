/*
 * VersionSubsystem's validation steps are called one by one against the test server, not through
 * the full validation. Each Sink is both the version sink and the cache sink, and its constructor
 * builds and initializes a CacheManagementSubsystem over the test's folder, so version records can
 * be stored and read back. The online steps run in a fixed chain: GetProgramAsync yields the
 * latest version's URI and id for GetLatestProgramVersionAsync, and GetCurrentProgramVersionAsync
 * rates a running version string. The offline test depends on two sinks sharing one folder, so the
 * second finds what the first cached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Solridex.InSync.Common;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.Versions;
using Solridex.InSync.Windows.Versions.ViewModels;
using Xunit;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// VersionSubsystem against the stand-in's program 1 (versions 5.9.0, 6.0.0 and 6.1.0; those
	/// below 6.0.0 must upgrade). Validation as a whole reads HideAvailableUpgrades from the
	/// PreferencesSubsystem, which Mono can't load, so the version records it routes on are
	/// checked through its steps.
	/// </summary>
	public class ServerVersionTests : IClassFixture<ServerFixture>, IDisposable
	{
		readonly ServerFixture fixture;
		/// <summary>
		/// Only a path is built here, and nothing creates the folder itself, so Dispose checks that
		/// it exists before deleting it.
		/// </summary>
		readonly string folder = Path.Combine(Path.GetTempPath(), "t2ver_" + Guid.NewGuid().ToString("N"));

		public ServerVersionTests(ServerFixture fixture)
		{
			this.fixture = fixture;
		}

		public void Dispose()
		{
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
		}

		class Sink : IVersionSubsystemSink, ICacheManagementSink
		{
			/// <summary>
			/// The paths are set before the cache is created, because the cache reads them back
			/// through this sink. Blocking on InitializeAsync means the cache is ready before any
			/// version call reaches it.
			/// </summary>
			public Sink(ServiceProxy.ServiceProxy proxy, string folder)
			{
				serviceProxy = proxy;
				CacheFolderPath = folder;
				cache = new CacheManagementSubsystem(this);
				cache.InitializeAsync().GetAwaiter().GetResult();
			}

			public List<string> Events { get; } = new List<string>();

			public int Program => Programs.InSync;
			public string VersionNumber { get; set; }
			public ServiceProxy.ServiceProxy serviceProxy { get; }
			public PreferencesSubsystem preferences => null;
			public CacheManagementSubsystem cache { get; set; }
			public void OnInitializeFailed() => Events.Add("initialize failed");
			public void OnValidateApplicationFailed() => Events.Add("failed");
			public Task OnCurrentProgramVersionValidAsync(UpgradeProgramViewModel upgradeProgramViewModel) { Events.Add("valid"); return Task.CompletedTask; }
			public void OnCurrentProgramVersionUpgradeRequired(UpgradeProgramViewModel upgradeProgramViewModel) => Events.Add("required");
			public Task OnCurrentProgramVersionUpgradeAvailableAsync(UpgradeProgramViewModel upgradeProgramViewModel) { Events.Add("available"); return Task.CompletedTask; }
			public void OnException(Exception ex) => Events.Add("exception");

			/// <summary>
			/// Apart from CacheFolderPath, the cache is given no paths, no dispatcher and no hash
			/// algorithm, and UseEncryption is false.
			/// </summary>
			public string ApplicationDataPath => null;
			public string RootApplicationDataPath => null;
			public string CacheFolderPath { get; }
			public string RecordingFolderPath => null;
			public string UploadFolderPath => null;
			public string ArchiveFolderPath => null;
			public string TempFolderPath => null;
			public Uri DefaultLocationId => null;
			public bool UseEncryption => false;
			public Dispatcher Dispatcher => null;
			public void OnCacheEncryptionUpdateFailed() => Events.Add("encryption failed");
			public HashAlgorithm HashAlgorithm => null;
		}

		/// <summary>
		/// With 6.0.0 as the minimum and 6.1.0 as the latest: 5.9.0 is below the minimum, so an
		/// upgrade is both required and available. 6.0.0 meets the minimum but is older than 6.1.0,
		/// so an upgrade is only available. 6.1.0 is the latest, so neither flag is set.
		/// </summary>
		[Theory]
		[InlineData("5.9.0", true, true)]
		[InlineData("6.0.0", false, true)]
		[InlineData("6.1.0", false, false)]
		public async Task TheRunningVersionIsFlaggedFromTheServersVersions(string running, bool required, bool available)
		{
			var sink = new Sink(await fixture.ProxyAsync(), folder);
			var versions = new VersionSubsystem(sink);
			var ct = CancellationToken.None;

			// The program record has to be fetched first, since its LatestVersionUri and
			// LatestVersionId locate the latest version.
			var program = await versions.GetProgramAsync(sink.Program, ct);
			var latest = await versions.GetLatestProgramVersionAsync(sink.Program, program.LatestVersionUri, program.LatestVersionId, ct);
			var current = await versions.GetCurrentProgramVersionAsync(sink.Program, running, ct);

			Assert.Equal("6.1.0", latest.VersionNumber);
			Assert.Equal(fixture.Url("Downloads/InSync-6.1.0.exe"), latest.UpgradeUri);
			Assert.Equal(running, current.VersionNumber);
			Assert.Equal(required, current.IsUpgradeRequired);
			Assert.Equal(available, current.IsUpgradeAvailable);
		}

		/// <summary>
		/// The version InSync.exe is built with, as App.Version reads it from the file, is one the
		/// stand-in knows and needs no upgrade: validation routes it to valid and the start goes on.
		/// </summary>
		[Fact]
		public async Task TheBuiltVersionIsValid()
		{
			var file = FileVersionInfo.GetVersionInfo(typeof(VersionSubsystem).Assembly.Location);
			var running = $"{file.FileMajorPart}.{file.FileMinorPart}.{file.FileBuildPart}";

			var current = await new VersionSubsystem(new Sink(await fixture.ProxyAsync(), folder)).GetCurrentProgramVersionAsync(Programs.InSync, running, CancellationToken.None);

			Assert.Equal(running, current.VersionNumber);
			Assert.False(current.IsUpgradeRequired);
			Assert.False(current.IsUpgradeAvailable);
		}

		/// <summary>
		/// Offline, a version seen before comes from the cache on disk; one never seen is taken as
		/// unsupported: an upgrade required, with nowhere to get it.
		/// </summary>
		[Fact]
		public async Task OfflineTheCachedVersionIsUsedAndAnUnknownOneIsRequired()
		{
			var ct = CancellationToken.None;
			// This online call stores the record for 6.0.0 in the cache folder, which the offline
			// lookups below depend on.
			await new VersionSubsystem(new Sink(await fixture.ProxyAsync(), folder)).GetCurrentProgramVersionAsync(Programs.InSync, "6.0.0", ct);

			// Built on the same folder, so this subsystem shares the cache just filled, while its
			// proxy's server has already shut down.
			var offline = new VersionSubsystem(new Sink(await fixture.OfflineProxyAsync(), folder));
			var cached = await offline.GetCurrentProgramVersionAsync(Programs.InSync, "6.0.0", ct);
			var unknown = await offline.GetCurrentProgramVersionAsync(Programs.InSync, "7.0.0", ct);

			// The cached record keeps the flags it had online for 6.0.0: an upgrade available but
			// not required.
			Assert.True(cached.IsUpgradeAvailable);
			Assert.False(cached.IsUpgradeRequired);
			// 7.0.0 was never cached, so offline it is rated as needing an upgrade, with no
			// UpgradeUri to download from.
			Assert.True(unknown.IsUpgradeRequired);
			Assert.Null(unknown.UpgradeUri);
		}
	}
}
