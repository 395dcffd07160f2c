/*
 * Declares what preferences code needs from its host: file and folder paths, registry details for
 * run-at-startup, a WPF Dispatcher, the cache subsystem and an encryption provider, plus failure
 * and exception callbacks.
 */
using System;
using System.Windows.Threading;
using Solridex.Encryption;
using Solridex.InSync.Subsystems.CacheManagement;

namespace Solridex.InSync.Subsystems.Preferences
{
    public interface IPreferencesSink
    {
        string PreferencesFilePath { get; }
        string AudioCuesFolderPath { get; }

        RegistryKey.RegistryKeyType PreferencesRunAtStartupRegistryKeyType { get; }
        string PreferencesRunOnStartupRegistryPath { get; }
        string PreferencesRunOnStartupRegistryKey { get; }

        /// <summary>
        /// A WPF Dispatcher is tied to one thread, so work that must run on that thread is queued
        /// through it.
        /// </summary>
        Dispatcher Dispatcher { get; }

        void SavePreferencesToRegistry(bool runAtStartup);
        void SetRunOnStartup(bool runOnStartup);

        void OnPreferencesDiskLoadFailed();
        void OnInitializeFailed();

        CacheManagementSubsystem CacheManagement { get; }

        CryptoProvider AuthenticationEncryption { get; }

        void OnException(Exception ex);
    }
}
