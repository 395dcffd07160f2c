/*
 * Declares the dependencies that upload management reads from its host: upload and temp folder
 * paths, the preferences, service proxy, archive, cache, Windows hook, analytics and network
 * subsystems, a UI Dispatcher, an encryption sink and a hash algorithm. It has only getters and no
 * callbacks.
 */
using System.Security.Cryptography;
using System.Windows.Threading;
using Solridex.InSync.Subsystems.Analytics;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.Network;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.WindowsHook;

namespace Solridex.InSync.Subsystems.UploadManagement
{
    public interface IUploadManagementSink
    {
        string UploadFolderPath { get; }

        string TempFolderPath { get; }

        PreferencesSubsystem PreferencesSubsystem { get; }

        ServiceProxy.ServiceProxy ServiceProxy { get; }

        ArchiveManagementSubsystem ArchiveManagement { get; }

        CacheManagementSubsystem CacheManagementSubsystem { get; }

        WindowsHookSubsystem WindowsHookSubsystem { get; }

        Dispatcher Dispatcher { get; }

        IEncryptionSinkWithoutSalt DeviceUploadEncryptionSink { get; }

        /// <summary>
        /// A HashAlgorithm instance is not safe to use from several threads at once, so concurrent
        /// uploads must not hash through it in parallel.
        /// </summary>
        HashAlgorithm HashAlgorithm { get; }

        AnalyticsSubsystem AnalyticsSubsystem { get; }
        
        NetworkSubsystem NetworkSubsystem { get; }

    }
}
