/*
 * Writes one encrypted device upload package into the upload folder and scans that folder into the
 * UploadingDictations cache. A freshly started cache subsystem must then find the package. The
 * test borrows the Sink from SubsystemsCacheTests for its folder paths and its encryption switch.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Solridex.Encryption;
using Solridex.InSync.Packages;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.ShadowSync.Model;
using Xunit;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// The upload folder's packages scanned into the cache, as UploadManagementSubsystem does on
	/// its first start.
	/// </summary>
	public class SubsystemsUploadCacheTests : IDisposable
	{
		private readonly SubsystemsCacheTests.Sink sink = new SubsystemsCacheTests.Sink { Folder = Path.Combine(Path.GetTempPath(), "t1upload_" + Guid.NewGuid().ToString("N")), Encrypt = true };

		public void Dispose()
		{
			Directory.Delete(sink.Folder, true);
		}

		[Fact]
		public async Task ScannedUploadPackageIsListedAsUploading()
		{
			var encryption = new EncryptionSinkWithoutSalt(new byte[16], new byte[16]);
			var package = Path.Combine(Directory.CreateDirectory(sink.UploadFolderPath).FullName, "rec1.enc");
			// The package is encrypted with a provider created for its own path and disposed once
			// the package is written. The same encryption sink is then passed to the scan.
			using (var crypto = encryption.CreateCryptoProvider(package))
			{
				var model = new DeviceUploadPackage { DeviceIdentifier = "WS-TEST", DictationAudioType = "audio/wav", DictationInfo = new DictationInfo { ReceiptCode = "36100" } };
				// Only the receipt code in DictationInfo is checked later; the audio bytes are
				// not.
				await PackageFiles.SaveDeviceUploadPackageAsync(model, new MemoryStream(new byte[] { 82, 73, 70, 70 }), package, crypto);
			}
			var cache = new CacheManagementSubsystem(sink);
			await cache.InitializeAsync();

			// This test never calls SaveToDiskAsync, so the reload below finds the package only if
			// the scan itself writes the cache.
			await cache.AddPackagesToCacheAsync(sink.UploadFolderPath, encryption, CacheTypes.UploadingDictations);

			var reloaded = new CacheManagementSubsystem(sink);
			await reloaded.InitializeAsync();
			// The dictation is found under the package's full path and only under uploading, so
			// recording dictations stay empty.
			Assert.Equal("36100", reloaded.GetUploadingDictation(package).ReceiptCode);
			Assert.Empty(reloaded.FindRecordingDictations(null, false));
		}
	}
}
