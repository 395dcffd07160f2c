/*
 * Gives the archive subsystem everything it needs as read-only properties: its folder paths, the
 * preferences, cache and analytics subsystems, the service proxy, a device-upload encryption
 * source and a hash algorithm.
 */
using Solridex.InSync.Subsystems.Analytics;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.ServiceProxy;
using System.Security.Cryptography;

namespace Solridex.InSync.Subsystems.Archive
{
    public interface IArchiveManagementSink
    {
        string ArchiveFolderPath { get; }
        string DictationsFolderPath { get; }
        string TempFolderPath { get; }

        PreferencesSubsystem PreferencesSubsystem { get; }
        CacheManagementSubsystem CacheManagementSubsystem { get; }
        ServiceProxy.ServiceProxy ServiceProxy { get; }
        AnalyticsSubsystem AnalyticsSubsystem { get; }
        IEncryptionSinkWithoutSalt DeviceUploadEncryptionSink { get; }
        HashAlgorithm HashAlgorithm { get; }
    }
}
