/*
 * ArchiveManagementSubsystem is built here as the application builds it. The sink borrows folder
 * paths from SubsystemsCacheTests.Sink and holds a CacheManagementSubsystem set to encrypt, which
 * the constructor initializes before creating the archive, temp and Dictations folders and only
 * then the subsystem. The purge test lays out dated folders and archived-dictation records both
 * older and newer than the retention. It then checks that the folders on disk and the records in
 * the cache are purged together.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Solridex.Encryption;
using Solridex.InSync.Packages;
using Solridex.InSync.Subsystems.Analytics;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.ShadowSync.Model;
using Xunit;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// The ArchiveManagementSubsystem as App builds it: App is its sink, handing it the folders,
	/// the cache, the device-upload encryption and the hash App creates.
	/// </summary>
	public class SubsystemsArchiveTests : IDisposable
	{
		class Sink : IArchiveManagementSink
		{
			/// <summary>
			/// CacheSink supplies the archive and temp paths, and the Dictations folder sits under
			/// its Folder.
			/// </summary>
			public SubsystemsCacheTests.Sink CacheSink;
			public CacheManagementSubsystem Cache;

			public string ArchiveFolderPath => CacheSink.ArchiveFolderPath;
			public string DictationsFolderPath => Path.Combine(CacheSink.Folder, "Dictations");
			public string TempFolderPath => CacheSink.TempFolderPath;
			public PreferencesSubsystem PreferencesSubsystem => null;
			public CacheManagementSubsystem CacheManagementSubsystem => Cache;
			public ServiceProxy.ServiceProxy ServiceProxy => null;
			public AnalyticsSubsystem AnalyticsSubsystem { get; } = new AnalyticsSubsystem();
			public IEncryptionSinkWithoutSalt DeviceUploadEncryptionSink { get; } = new EncryptionSinkWithoutSalt(new byte[16], new byte[16]);
			public HashAlgorithm HashAlgorithm { get; } = HashProvider.Create(true);
		}

		private readonly Sink sink;
		private readonly ArchiveManagementSubsystem archive;

		public SubsystemsArchiveTests()
		{
			// Each test instance gets its own root folder under the temp path, with cache
			// encryption on.
			var cacheSink = new SubsystemsCacheTests.Sink { Folder = Path.Combine(Path.GetTempPath(), "t1archive_" + Guid.NewGuid().ToString("N")), Encrypt = true };
			sink = new Sink { CacheSink = cacheSink, Cache = new CacheManagementSubsystem(cacheSink) };
			// The cache is made ready synchronously before the archive subsystem, which receives
			// it through the sink.
			sink.Cache.InitializeAsync().GetAwaiter().GetResult();
			Directory.CreateDirectory(sink.ArchiveFolderPath);
			Directory.CreateDirectory(sink.TempFolderPath);
			Directory.CreateDirectory(sink.DictationsFolderPath);
			archive = new ArchiveManagementSubsystem(sink);
		}

		public void Dispose()
		{
			// Deletes the cache sink's root folder recursively, taking the Dictations folder under
			// it along.
			Directory.Delete(sink.CacheSink.Folder, true);
		}

		[Fact]
		public async Task PurgeRemovesOnlyWhatIsOlderThanItsRetention()
		{
			// Thirty days back, well past the seven-day retention passed to the purge below.
			var old = DateTime.Today.AddDays(-30);
			foreach (var folder in new[] { sink.ArchiveFolderPath, sink.DictationsFolderPath })
			{
				// Each folder gets two subfolders named by day in yyyy-MM-dd form, one 30 days old
				// and one from today.
				Directory.CreateDirectory(Path.Combine(folder, old.ToString("yyyy-MM-dd")));
				Directory.CreateDirectory(Path.Combine(folder, DateTime.Today.ToString("yyyy-MM-dd")));
			}
			sink.Cache.SaveArchivedDictation(new InSyncDictationInfo { FilePath = "old.enc", DateSent = old });
			sink.Cache.SaveArchivedDictation(new InSyncDictationInfo { FilePath = "new.enc", DateSent = DateTimeOffset.Now });

			// All three retention values are 7 days, so the 30-day-old items exceed whichever of
			// them applies.
			await archive.PurgeArchiveAsync(7, 7, 7);

			foreach (var folder in new[] { sink.ArchiveFolderPath, sink.DictationsFolderPath })
			{
				// In both the archive and the Dictations folder, only today's folder is left.
				Assert.Equal(new[] { DateTime.Today.ToString("yyyy-MM-dd") }, Directory.GetDirectories(folder).Select(Path.GetFileName));
			}
			// The old record is gone from the cache, while the one sent today is kept.
			Assert.Null(sink.Cache.GetArchivedDictation("old.enc"));
			Assert.NotNull(sink.Cache.GetArchivedDictation("new.enc"));
		}
	}
}
