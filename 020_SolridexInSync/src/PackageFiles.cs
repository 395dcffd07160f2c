/*
 * Reads and writes dictation packages and dictation files, choosing encryption by file extension.
 * ".enc" paths go through a CryptoProvider's decrypting or encrypting stream, while ".zip" paths
 * are read or written as they are. CryptoProviders come from CreateCryptoProvider, which salts the
 * sink's password with the file's base name. Files are also copied and moved with hash checks that
 * delete a bad target. A whole folder of packages can be loaded into the cache subsystem and saved
 * to disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Solridex.Encryption;
using Solridex.InSync.Packages;
using Solridex.InSync.Subsystems.CacheManagement;

namespace Solridex.InSync
{
    internal static class PackageFiles
    {
        public const string UnencryptedPackageExtension = ".zip";
        /// <summary>
        /// Encrypted packages and encrypted dictations share one extension, so the extension alone
        /// can't tell them apart. Which meaning applies depends on the method doing the check.
        /// </summary>
        public const string EncryptedPackageExtension = ".enc";
        public const string EncryptedDictationExtension = ".enc";
        public const string LockPackageExtension = ".lock";

        /// <summary>
        /// Matches case-insensitively: "a.ZIP" and "a.Enc" give true, while "a.wav" or a name with
        /// no extension gives false.
        /// </summary>
        public static bool HasValidFileExtensionForPackage(this string packageFilePath)
        {
            string extension = Path.GetExtension(packageFilePath).ToLower();
            switch (extension)
            {
                case EncryptedPackageExtension:
                case UnencryptedPackageExtension:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Unlike the check above, any extension other than the two package ones throws
        /// InvalidOperationException. The load and save methods below therefore refuse unknown
        /// files instead of treating them as unencrypted.
        /// </summary>
        public static bool HasFileExtensionForEncryptedPackage(string packageFilePath)
        {
            string extension = Path.GetExtension(packageFilePath).ToLower();
            switch (extension)
            {
                case EncryptedPackageExtension:
                    return true;

                case UnencryptedPackageExtension:
                    return false;

                default:
                    throw new InvalidOperationException("Invalid Package File");
            }
        }

        /// <summary>
        /// Any extension other than .enc, including none, counts as unencrypted, so
        /// SaveDictationAsync writes plain data for every other name.
        /// </summary>
        public static bool HasFileExtensionForEncryptedDictation(string dictationFilePath)
        {
            string extension = Path.GetExtension(dictationFilePath).ToLower();
            switch (extension)
            {
                case EncryptedDictationExtension:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Hashes the source, optionally compares that hash with verifyChecksum, and copies the
        /// file. It then hashes the target from disk and compares again. The target is created or
        /// overwritten and locked against other access while it is written. The same hashAlg
        /// instance computes both hashes one after another, so one instance should not serve
        /// concurrent copies.
        /// </summary>
        public static async Task CopyFileWithChecksumAsync(
            string sourceFilePath,
            string targetFilePath,
            HashAlgorithm hashAlg,
            byte[] verifyChecksum = null)
        {
            try
            {
                byte[] sourceFileChecksum;
                using (var sourceFileStream = File.OpenRead(sourceFilePath))
                using (var targetFileStream = new FileStream(
                           targetFilePath,
                           FileMode.Create,
                           FileAccess.Write,
                           FileShare.None))
                {
                    sourceFileChecksum = hashAlg.ComputeHash(sourceFileStream);
                    HashProvider.ThrowIfHashIsInvalid(sourceFileChecksum);

                    if (verifyChecksum != null && !verifyChecksum.SequenceEqual(sourceFileChecksum))
                    {
                        throw new InvalidOperationException($"Checksum for source file did not match the verify checksum: {sourceFileChecksum}");
                    }

                    // ComputeHash has read the source to its end, so the stream is rewound before
                    // copying. Without this the target would be empty and fail the final
                    // comparison.
                    sourceFileStream.Seek(0, SeekOrigin.Begin);
                    await sourceFileStream.CopyToAsync(targetFileStream);
                    await targetFileStream.FlushAsync();
                }

                // The target is reopened only after both streams were closed, so this hash covers
                // the bytes that actually reached the file.
                byte[] targetFileChecksum;
                using (var targetFileStream = File.OpenRead(targetFilePath))
                {
                    targetFileChecksum = hashAlg.ComputeHash(targetFileStream);
                    HashProvider.ThrowIfHashIsInvalid(targetFileChecksum);

                    if (!sourceFileChecksum.SequenceEqual(targetFileChecksum))
                    {
                        throw new InvalidOperationException($"Checksum for the target file did not match the source checksum: {targetFilePath}");
                    }
                }
            }
            catch
            {
                // On any failure, mismatches included, an existing target is deleted so no partial
                // or unverified copy stays behind. The original exception is then rethrown.
                if (File.Exists(targetFilePath))
                {
                    File.Delete(targetFilePath);
                }

                throw;
            }
        }

        /// <summary>
        /// A move is a verified copy followed by deleting the source. Because a failed copy throws
        /// before the delete, the source survives any failure.
        /// </summary>
        public static async Task MoveFileWithChecksumAsync(
            this string sourceFilePath,
            string targetFilePath,
            HashAlgorithm hashAlgorithm,
            byte[] checksum = null)
        {
            await CopyFileWithChecksumAsync(sourceFilePath, targetFilePath, hashAlgorithm, checksum);
            File.Delete(sourceFilePath);
        }

        [Obsolete("It should not be necessary to create a copy of a file in order to safely read from it")]
        public static async Task<string> MakeTemporaryCopyAsync(
            this string filePath,
            string targetDirectoryPath,
            HashAlgorithm hashAlgorithm,
            byte[] verifyChecksum = null)
        {
            // The copy gets a random name in targetDirectoryPath but keeps the original extension,
            // so the extension checks in this class still classify it the same way. The returned
            // path is the caller's to delete.
            var destinationFilePath = Path.Combine(
             targetDirectoryPath,
             FileOperations.GetRandomFileName(Path.GetExtension(filePath)));

            await CopyFileWithChecksumAsync(filePath, destinationFilePath, hashAlgorithm, verifyChecksum);
            return destinationFilePath;
        }

        public static CryptoProvider CreateCryptoProvider(
            this IEncryptionSinkWithoutSalt sink,
            string fileNameForSalting)
        {
            // The salt depends only on the file's base name, lowercased and trimmed: "Dir/Abc
            // .ENC" and "abc.zip" both give the UTF-8 bytes of "abc". Password and IV come from
            // the sink, so providers for different files differ only by this salt.
            var cleansedFileName = Path.GetFileNameWithoutExtension(fileNameForSalting).ToLower().Trim();
            var saltBytes = Encoding.UTF8.GetBytes(cleansedFileName);
            return new CryptoProvider(sink.Password, saltBytes, sink.IV, true);
        }

        public static async Task<CachePackage> LoadCachePackageAsync(
            string packageFilePath,
            CryptoProvider crypto)
        {
            return await LoadPackageAsync(
                packageFilePath,
                crypto,
                stream => CacheZipArchive.LoadAsync(stream));
        }

        public static async Task<DeviceUploadPackage> LoadDeviceUploadPackageAsync(
            string packageFilePath,
            CryptoProvider crypto)
        {
            // Reads only the package metadata; the dictation audio is fetched separately through
            // LoadDictationStreamAsync.
            return await LoadPackageAsync(packageFilePath, crypto, DeviceUploadZipArchive.LoadMetadataAsync);
        }

        /// <summary>
        /// Hands the dictation stream inside a package to action, decrypting first for .enc
        /// packages. All streams are disposed once action's task completes, so action has to finish
        /// with the stream before then. An extension other than .zip or .enc throws.
        /// </summary>
        public static async Task LoadDictationStreamAsync(
          string packageFilePath,
          CryptoProvider crypto,
          Func<Stream, Task> action)
        {
            using (var fileStream = new FileStream(
                packageFilePath,
                FileMode.Open,
                FileAccess.Read,
                FileShare.Read))
            {
                if (HasFileExtensionForEncryptedPackage(packageFilePath))
                {
                    using (var decryptor = crypto.CreateDecryptor())
                    using (var cryptoStream = decryptor.GetDecryptingStream(fileStream).Wrap())
                    using (var dictationStream = await DeviceUploadZipArchive.LoadDictationStreamAsync(cryptoStream))
                    {
                        await action(dictationStream);
                    }
                }
                else
                {
                    using (var cryptoStream = await DeviceUploadZipArchive.LoadDictationStreamAsync(fileStream))
                    {
                        await action(cryptoStream);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the package read-only while letting others read it, decrypts for .enc, and lets
        /// loaderAsync build the result. The streams close as soon as the loader's task completes,
        /// so the loader must read everything it needs before then.
        /// </summary>
        private static async Task<T> LoadPackageAsync<T>(
            string packageFilePath,
            CryptoProvider crypto,
            Func<Stream, Task<T>> loaderAsync)
        {
            using (var fileStream = new FileStream(
                packageFilePath,
                FileMode.Open,
                FileAccess.Read,
                FileShare.Read))
            {
                if (HasFileExtensionForEncryptedPackage(packageFilePath))
                {
                    using (var decryptor = crypto.CreateDecryptor())
                    using (var cryptoStream = decryptor.GetDecryptingStream(fileStream).Wrap())
                    {
                        return await loaderAsync(cryptoStream);
                    }
                }
                else
                {
                    return await loaderAsync(fileStream);
                }
            }
        }

        public static async Task SaveCachePackageAsync(
            CachePackage model,
            string packageFilePath,
            CryptoProvider crypto)
        {
            await SavePackageAsync(
                packageFilePath,
                model,
                crypto,
                (stream, package) => CacheZipArchive.SaveAsync(stream, package));
        }

        /// <summary>
        /// A recording package needs only a device identifier; ValidateUploadPackage below also
        /// requires dictation info.
        /// </summary>
        public static void ValidateRecordingPackage(DeviceUploadPackage package)
        {
            if (package.DeviceIdentifier == null)
            {
                throw new InvalidOperationException("No Device Identifier");
            }
        }

        public static void ValidateUploadPackage(DeviceUploadPackage savePackage)
        {
            if (savePackage.DeviceIdentifier == null)
            {
                throw new InvalidOperationException("No Device Identifier");
            }

            if (savePackage.DictationInfo == null)
            {
                throw new InvalidOperationException("Dictation information is empty");
            }
        }

        public static async Task SaveDeviceUploadPackageAsync(
            DeviceUploadPackage model,
            Stream dictationStream,
            string packageFilePath,
            CryptoProvider crypto)
        {
            // DeviceUploadZipArchive.SaveAsync writes the metadata model and the dictation stream
            // into the one package file.
            await SavePackageAsync(
                packageFilePath,
                model,
                dictationStream,
                crypto,
                (stream1, stream2, package) => DeviceUploadZipArchive.SaveAsync(
                    stream1,
                    stream2,
                    package));
        }

        /// <summary>
        /// Creates or overwrites the package file with exclusive access and lets saverAsync write
        /// the model, through an encrypting stream for .enc paths. The crypto stream is flushed
        /// before the file stream so its buffered output is pushed into the file first.
        /// </summary>
        private static async Task SavePackageAsync<T>(
            string packageFilePath,
            T model,
            CryptoProvider crypto,
            Func<Stream, T, Task> saverAsync)
        {
            using (var fileStream = new FileStream(
                packageFilePath,
                FileMode.Create,
                FileAccess.Write,
                FileShare.None))
            {
                if (HasFileExtensionForEncryptedPackage(packageFilePath))
                {
                    using (var encryptor = crypto.CreateEncryptor())
                    using (var cryptoStream = encryptor.GetEncryptingStream(fileStream).Wrap())
                    {
                        await saverAsync(cryptoStream, model);
                        await cryptoStream.FlushAsync();
                        await fileStream.FlushAsync();
                    }
                }
                else
                {
                    await saverAsync(fileStream, model);
                    await fileStream.FlushAsync();
                }
            }
        }

        /// <summary>
        /// Same as the overload above, with the dictation stream passed through to saverAsync along
        /// with the model.
        /// </summary>
        private static async Task SavePackageAsync<T>(
            string packageFilePath,
            T model,
            Stream dictationStream,
            CryptoProvider crypto,
            Func<Stream, Stream, T, Task> saverAsync)
        {
            using (var fileStream = new FileStream(
             packageFilePath,
             FileMode.Create,
             FileAccess.Write,
             FileShare.None))
            {
                if (HasFileExtensionForEncryptedPackage(packageFilePath))
                {
                    using (var encryptor = crypto.CreateEncryptor())
                    using (var cryptoStream = encryptor.GetEncryptingStream(fileStream).Wrap())
                    {
                        await saverAsync(cryptoStream, dictationStream, model);
                        await cryptoStream.FlushAsync();
                        await fileStream.FlushAsync();
                    }
                }
                else
                {
                    await saverAsync(fileStream, dictationStream, model);
                    await fileStream.FlushAsync();
                }
            }
        }

        /// <summary>
        /// Copies dictationStream from its current position to its end into a new or overwritten
        /// file. The data is encrypted only when the target name ends in .enc.
        /// </summary>
        public static async Task SaveDictationAsync(
        Stream dictationStream,
        string saveFilePath,
        CryptoProvider crypto)
        {
            using (var fileStream = new FileStream(
                saveFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                if (HasFileExtensionForEncryptedDictation(saveFilePath))
                {
                    using (var encryptor = crypto.CreateEncryptor())
                    using (var cryptoStream = encryptor.GetEncryptingStream(fileStream).Wrap())
                    {
                        await dictationStream.CopyToAsync(cryptoStream);
                        await cryptoStream.FlushAsync();
                        await fileStream.FlushAsync();
                    }
                }
                else
                {
                    await dictationStream.CopyToAsync(fileStream);
                    await fileStream.FlushAsync();
                }
            }
        }

        /// <summary>
        /// Returns the hash of the whole file. Unlike CopyFileWithChecksumAsync, it does not pass
        /// the result to HashProvider for validation.
        /// </summary>
        public static byte[] ComputeFileHash(this string targetFilePath, HashAlgorithm hashAlgorithm)
        {
            using (var fileStream = new FileStream(
                targetFilePath,
                FileMode.Open,
                FileAccess.Read,
                FileShare.Read))
            {
                return hashAlgorithm.ComputeHash(fileStream);
            }
        }

        [Obsolete("Making temporary copies of Streams is a bad practice.")]
        public static async Task<MemoryStream> ToMemoryStreamAsync(this Stream sourceStream)
        {
            MemoryStream memStream;
            try
            {
                // Presizes the buffer from Length. Two cases fall back to a growable stream: a
                // stream that throws on Length, and a length whose int cast comes out negative,
                // which makes the constructor throw.
                memStream = new MemoryStream((int)sourceStream.Length);
            }
            catch
            {
                memStream = new MemoryStream();
            }

            await sourceStream.CopyToAsync(memStream);
            // Copying starts at the source's current position, and the result is rewound so the
            // caller reads it from the start.
            memStream.Seek(0, SeekOrigin.Begin);

            return memStream;
        }

        /// <summary>
        /// Walks folder and all its subfolders and skips files that are not .zip or .enc. Each
        /// package's metadata is loaded with a provider salted from that file's name. It is then
        /// recorded in the cache's uploading or recording set, with the package file path as
        /// FilePath and PatientUri as PatientID.
        /// </summary>
        public static async Task AddPackagesToCacheAsync(
            this CacheManagementSubsystem cache,
            string folder,
            IEncryptionSinkWithoutSalt encryptionSink,
            CacheTypes cacheType)
        {
            var files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
            foreach (var filePath in files)
            {
                if (!HasValidFileExtensionForPackage(filePath))
                {
                    continue;
                }

                DeviceUploadPackage package;

                // The provider is disposed right after loading, since only the metadata is read
                // here.
                using (var crypto = CreateCryptoProvider(encryptionSink, filePath))
                {
                    package = await LoadDeviceUploadPackageAsync(filePath, crypto);
                }

                var basicDictationInfo = ModelFactory.Create(package.DictationInfo);
                basicDictationInfo.FilePath = filePath;
                basicDictationInfo.PatientID = package.PatientUri;
                // Every cacheType other than UploadingDictations goes into the recording set.
                if (cacheType == CacheTypes.UploadingDictations)
                {
                    cache.SaveUploadingDictation(basicDictationInfo);
                }
                else
                {
                    cache.SaveRecordingDictation(basicDictationInfo);
                }
            }

            // The cache is written to disk once, after the loop. An exception on any package
            // leaves the loop before this point, so nothing is saved.
            await cache.SaveToDiskAsync(cacheType);
        }
    }
}
