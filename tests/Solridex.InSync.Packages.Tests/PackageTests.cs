/*
 * Round-trips three package formats: DeviceUploadZipArchive and CacheZipArchive save a model to a
 * stream and load it back, and LegacyDeviceUploadPackage writes bytes and reopens them. Each round
 * trip compares every field that was set with what comes back, and the audio or cache data byte
 * for byte. Saving a package that lacks its required data must throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Solridex.ShadowSync.Model;
using Xunit;

namespace Solridex.InSync.Packages.Tests
{
    public class PackageTests
    {
        /// <summary>
        /// Fixed bytes used as dictation audio; only their exact round trip is checked.
        /// </summary>
        private static readonly byte[] Audio = { 0x52, 0x49, 0x46, 0x46, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        /// <summary>
        /// DateTimeOffset equality compares the UTC instant, so a loaded date passes even if it
        /// came back with another offset.
        /// </summary>
        private static readonly DateTimeOffset Sent = new DateTimeOffset(2024, 5, 6, 7, 8, 9, TimeSpan.Zero);

        /// <summary>
        /// Copies from the stream's current position to its end, so callers must position the
        /// stream first; a stream already at its end gives an empty array.
        /// </summary>
        private static byte[] ReadAll(Stream stream)
        {
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }

        [Fact]
        public async Task DeviceUploadPackage_SavedAndLoadedBack()
        {
            var model = new DeviceUploadPackage
            {
                DeviceIdentifier = "DEV-1",
                ReceiptCode = "R-1",
                DateSent = Sent,
                PatientUri = new Uri("https://example.test/patients/7"),
                IsInternalRecording = true,
                DictationAudioType = "audio/x-ds2",
                DictationFileUri = new Uri("https://example.test/files/1"),
                TranscriptionUri = new Uri("https://example.test/transcriptions/2"),
                DictationUri = new Uri("https://example.test/dictations/3"),
                DictationInfo = new DictationInfo { AccountNumber = "A-1", Data = new UserFieldsConstruct { UserField1 = "u1" } },
                OrderInfo = new List<PatientOrder> { new PatientOrder { OrderNumber = "O-1", AccessionNumber = "AN-1" }, new PatientOrder { OrderNumber = "O-2" } }
            };
            var stream = new MemoryStream();

            // The audio goes in as its own stream beside the model; metadata and dictation are
            // then read back by separate loads.
            await DeviceUploadZipArchive.SaveAsync(stream, new MemoryStream(Audio), model);
            // Rewinds so the load reads the archive from its first byte, whatever position the
            // save left.
            stream.Position = 0;
            var loaded = await DeviceUploadZipArchive.LoadMetadataAsync(stream);

            Assert.Equal("DEV-1", loaded.DeviceIdentifier);
            Assert.Equal("R-1", loaded.ReceiptCode);
            Assert.Equal(Sent, loaded.DateSent);
            Assert.Equal(model.PatientUri, loaded.PatientUri);
            Assert.True(loaded.IsInternalRecording);
            Assert.Equal("audio/x-ds2", loaded.DictationAudioType);
            Assert.Equal(model.DictationFileUri, loaded.DictationFileUri);
            Assert.Equal(model.TranscriptionUri, loaded.TranscriptionUri);
            Assert.Equal(model.DictationUri, loaded.DictationUri);
            Assert.Equal("A-1", loaded.DictationInfo.AccountNumber);
            Assert.Equal("u1", loaded.DictationInfo.Data.UserField1);
            // ConvertAll keeps list order, so the orders must come back in the order they were
            // saved.
            Assert.Equal(new[] { "O-1", "O-2" }, loaded.OrderInfo.ConvertAll(o => o.OrderNumber));
            // Only the first order was given an accession number, so only it is checked.
            Assert.Equal("AN-1", loaded.OrderInfo[0].AccessionNumber);

            // Rewinds again because the metadata load has already read the stream.
            stream.Position = 0;
            using (var dictation = await DeviceUploadZipArchive.LoadDictationStreamAsync(stream))
            {
                // The dictation stream must report a Length of 14, the number of saved bytes.
                Assert.Equal(Audio.Length, dictation.Length);
                Assert.Equal(Audio, ReadAll(dictation));
            }
        }

        [Fact]
        public async Task CachePackage_SavedAndLoadedBack()
        {
            var stream = new MemoryStream();

            await CacheZipArchive.SaveAsync(stream, new CachePackage { LastUpdate = Sent, CacheData = new MemoryStream(Encoding.UTF8.GetBytes("<cache/>")) });
            stream.Position = 0;
            var loaded = await CacheZipArchive.LoadAsync(stream);

            Assert.Equal(Sent, loaded.LastUpdate);
            // ReadAll starts at the current position, so the loaded CacheData must be at its start
            // to yield the whole text.
            Assert.Equal("<cache/>", Encoding.UTF8.GetString(ReadAll(loaded.CacheData)));
        }

        [Fact]
        public async Task SaveAsync_RefusesAPackageWithoutItsRequiredPart()
        {
            // A device upload package holding only a receipt code, and a cache package with a date
            // but no CacheData, must each be refused.
            await Assert.ThrowsAsync<InvalidOperationException>(() => DeviceUploadZipArchive.SaveAsync(new MemoryStream(), new MemoryStream(Audio), new DeviceUploadPackage { ReceiptCode = "R-1" }));
            await Assert.ThrowsAsync<InvalidOperationException>(() => CacheZipArchive.SaveAsync(new MemoryStream(), new CachePackage { LastUpdate = Sent }));
        }

        [Fact]
        public async Task LegacyDeviceUploadPackage_WrittenAndReadBack()
        {
            byte[] bytes;
            // The first package is built in memory and turned into bytes inside its using block,
            // while it is still open.
            using (var package = new LegacyDeviceUploadPackage())
            {
                package.ReceiptCode = "R-1";
                package.DateSent = Sent;
                package.DeviceIdentifier = "DEV-1";
                package.DictationFileUri = new Uri("https://example.test/files/1");
                package.CreateDictationPart(new MemoryStream(Audio), "audio/x-ds2");
                await package.SetDictationInfoAsync(new DictationInfo { AccountNumber = "A-1" });
                bytes = package.GetPackageBytes();
            }

            using (var package = new LegacyDeviceUploadPackage())
            {
                package.Initialize(new MemoryStream(bytes), FileMode.Open);

                Assert.Equal("R-1", package.ReceiptCode);
                Assert.Equal(Sent, package.DateSent);
                Assert.Equal("DEV-1", package.DeviceIdentifier);
                Assert.Equal(new Uri("https://example.test/files/1"), package.DictationFileUri);
                // TranscriptionUri was never set, so it must come back null.
                Assert.Null(package.TranscriptionUri);
                Assert.Equal("audio/x-ds2", package.DictationAudioType);
                Assert.Equal("A-1", (await package.GetDictationInfoAsync()).AccountNumber);
                using (var dictation = package.DictationStream)
                {
                    Assert.Equal(Audio, ReadAll(dictation));
                }
            }
        }
    }
}
