/*
 * Internal contract for the cache subsystem. It supplies folder paths, a default location id, an
 * encryption switch, a dispatcher and a hash algorithm, plus callbacks for an encryption update
 * failure and for general exceptions.
 */
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.Subsystems.Analytics;
using Solridex.InSync.Subsystems.WindowsHook;
using System;
using System.Security.Cryptography;
using System.Windows.Threading;

namespace Solridex.InSync.Subsystems.CacheManagement
{
    internal interface ICacheManagementSink
    {
        string ApplicationDataPath { get; }
        string RootApplicationDataPath { get; }
        string CacheFolderPath { get; }
        string RecordingFolderPath { get; }
        string UploadFolderPath { get; }
        string ArchiveFolderPath { get; }
        string TempFolderPath { get; }

        Uri DefaultLocationId { get; }
        bool UseEncryption { get; }

        /// <summary>
        /// A WPF Dispatcher runs queued work on the thread that owns it.
        /// </summary>
        Dispatcher Dispatcher { get; }

        void OnCacheEncryptionUpdateFailed();
        void OnException(Exception ex);
        HashAlgorithm HashAlgorithm { get; }
    }
}
