using System;
using System.IO;
using System.Threading.Tasks;

using Solridex.Encryption;
using Solridex.InSync.Packages;
using Solridex.Veracode.Cleansers;

namespace Solridex.InSync
{
    static public class FileOperations
    {
        /// <summary>
        /// The extension replaces any extension Path.GetRandomFileName produced, so the result is
        /// name plus the given extension.
        /// </summary>
        static public string GetRandomFileName(string extension)
        {
            // We want to cleanse only the filename, not the path; because on Windows anywhere in the path could be a separator
            return Path.ChangeExtension(FilePathCleanser.AssertNuanceSafe(Path.GetRandomFileName()), extension);
        }

        // The package helpers below are the ones in PackageFiles, under the name the archive code calls.

        static public CryptoProvider CreateCryptoProvider(IEncryptionSinkWithoutSalt sink, string fileNameForSalting)
        {
            return PackageFiles.CreateCryptoProvider(sink, fileNameForSalting);
        }

        static public Task<DeviceUploadPackage> LoadDeviceUploadPackageAsync(string packageFilePath, CryptoProvider crypto)
        {
            return PackageFiles.LoadDeviceUploadPackageAsync(packageFilePath, crypto);
        }

        static public Task LoadDictationStreamAsync(string packageFilePath, CryptoProvider crypto, Func<Stream, Task> action)
        {
            return PackageFiles.LoadDictationStreamAsync(packageFilePath, crypto, action);
        }

        static public void ValidateUploadPackage(DeviceUploadPackage savePackage)
        {
            PackageFiles.ValidateUploadPackage(savePackage);
        }

        static public Task SaveDeviceUploadPackageAsync(DeviceUploadPackage model, Stream dictationStream, string packageFilePath, CryptoProvider crypto)
        {
            return PackageFiles.SaveDeviceUploadPackageAsync(model, dictationStream, packageFilePath, crypto);
        }

        static public Task SaveDictationAsync(Stream dictationStream, string saveFilePath, CryptoProvider crypto)
        {
            return PackageFiles.SaveDictationAsync(dictationStream, saveFilePath, crypto);
        }
    }
}
