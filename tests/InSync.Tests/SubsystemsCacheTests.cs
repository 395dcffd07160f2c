/*
 * Runs the cache subsystem against a temporary folder of its own. SaveAsync starts a subsystem,
 * saves a user session and an archived dictation, and writes them to disk. Each test then starts a
 * fresh subsystem over the same folder and checks what loads. The Sink supplies the folder paths
 * and the encryption switch, and it counts reported exceptions, so a test can tell a silent drop
 * from a reported failure. Dispose deletes the whole folder after each test.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Threading;
using Solridex.Encryption;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.ViewModels;
using Xunit;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// The CacheManagementSubsystem as App builds it: App is its sink (the cache folder and the
	/// encryption preference), and InitializeAsync loads what an earlier run saved.
	/// </summary>
	public class SubsystemsCacheTests : IDisposable
	{
		/// <summary>
		/// Every path is built from Folder, so a test's files stay inside its own folder.
		/// OnException only counts its calls, and OnCacheEncryptionUpdateFailed does nothing.
		/// </summary>
		internal class Sink : ICacheManagementSink
		{
			public string Folder;
			public bool Encrypt;
			public int Failures;

			public string ApplicationDataPath => Folder;
			public string RootApplicationDataPath => Folder;
			public string CacheFolderPath => Path.Combine(Folder, "Cache");
			public string RecordingFolderPath => Path.Combine(Folder, "Recording");
			public string UploadFolderPath => Path.Combine(Folder, "Upload");
			public string ArchiveFolderPath => Path.Combine(Folder, "Archive");
			public string TempFolderPath => Path.Combine(Folder, "Temp");
			public Uri DefaultLocationId => null;
			public bool UseEncryption => Encrypt;
			public Dispatcher Dispatcher => null;
			/// <summary>
			/// The expression body calls HashProvider.Create on every read of the property.
			/// </summary>
			public HashAlgorithm HashAlgorithm => HashProvider.Create(true);
			public void OnCacheEncryptionUpdateFailed() { }
			public void OnException(Exception ex) { Failures++; }
		}

		/// <summary>
		/// A GUID in the folder name keeps each test instance's files apart. Encryption stays on
		/// unless a test switches it off, as CacheIsSavedEncryptedAndLoadedBack does at its end.
		/// </summary>
		private readonly Sink sink = new Sink { Folder = Path.Combine(Path.GetTempPath(), "t1cache_" + Guid.NewGuid().ToString("N")), Encrypt = true };

		public void Dispose()
		{
			Directory.Delete(sink.Folder, true);
		}

		private async Task<CacheManagementSubsystem> StartAsync()
		{
			var cache = new CacheManagementSubsystem(sink);
			await cache.InitializeAsync();
			return cache;
		}

		private async Task SaveAsync()
		{
			var cache = await StartAsync();
			// The only client saved here is the one inside this session, and the load-back checks
			// expect to find it by its code.
			cache.Save(new UserSessionViewModel { User = new UserViewModel { Id = new Uri("urn:user:1"), UserName = "jdoe", Client = new ClientViewModel { Id = new Uri("urn:client:1"), Code = "CL1", Name = "Clinic" } } });
			// The file path and the receipt code are what the load-back checks look this dictation
			// up by, using a different letter case.
			cache.SaveArchivedDictation(new InSyncDictationInfo { FilePath = @"Archive\a.enc", User = new Uri("urn:user:1"), ReceiptCode = "36100", DateSent = DateTimeOffset.Now });
			await cache.SaveToDiskAsync();
		}

		[Fact]
		public async Task CacheIsSavedEncryptedAndLoadedBack()
		{
			await SaveAsync();

			// The Clients cache file is expected to carry the .enc extension.
			var clientsFile = CacheTypes.Clients.GetCacheFilePath(sink.CacheFolderPath, true);
			Assert.EndsWith(".enc", clientsFile);
			var bytes = File.ReadAllBytes(clientsFile);
			// A zip archive begins with the bytes 'P' 'K', so finding them here would mean the
			// cache was written without encryption.
			Assert.False(bytes[0] == (byte)'P' && bytes[1] == (byte)'K', "an encrypted cache is not a plain zip");
			// No lock file may remain once SaveToDiskAsync has finished, because the locked-file
			// test shows that a leftover one makes the next load drop that cache.
			Assert.Empty(Directory.GetFiles(sink.CacheFolderPath, "*.lock"));

			var cache = await StartAsync();
			Assert.Equal(0, sink.Failures);
			// The keys differ in case from what was saved (cl1 against CL1, an upper-case user
			// name, a lower-case path), so lookups must ignore case.
			Assert.Equal("Clinic", cache.GetClient("cl1").Name);
			Assert.Equal("jdoe", cache.GetUser("JDOE", new Uri("urn:client:1")).UserName);
			Assert.Equal("36100", cache.GetArchivedDictation(@"archive\A.ENC").ReceiptCode);

			// With encryption switched off, the encrypted Clients file written above does not
			// count, and Clients is reported as missing.
			sink.Encrypt = false;
			Assert.False((await StartAsync()).CacheExists(CacheTypes.Clients));
		}

		[Fact]
		public async Task LockedCacheFileIsDroppedAndTheOthersStillLoad()
		{
			await SaveAsync();
			var lockFile = CacheTypes.Clients.GetCacheLockFilePath(sink.CacheFolderPath);
			// A lock file next to the saved Clients cache must make the next load discard that
			// cache and delete the lock, while the archived-dictation cache still loads.
			File.WriteAllText(lockFile, "");

			var cache = await StartAsync();

			Assert.Null(cache.GetClient("CL1"));
			Assert.False(File.Exists(lockFile));
			// The Clients cache is gone from disk as well, not only from memory.
			Assert.False(cache.CacheExists(CacheTypes.Clients));
			Assert.NotNull(cache.GetArchivedDictation(@"Archive\a.enc"));
		}

		[Fact]
		public async Task UnreadableCacheFileIsReportedAndStartsEmpty()
		{
			await SaveAsync();
			// Overwriting the encrypted Clients file with 64 zero bytes leaves a file that cannot
			// be read.
			File.WriteAllBytes(CacheTypes.Clients.GetCacheFilePath(sink.CacheFolderPath, true), new byte[64]);

			var cache = await StartAsync();

			// The unreadable file is reported through OnException exactly once, Clients starts
			// empty, and the archive cache still loads.
			Assert.Equal(1, sink.Failures);
			Assert.Null(cache.GetClient("CL1"));
			Assert.NotNull(cache.GetArchivedDictation(@"Archive\a.enc"));
		}
	}
}
