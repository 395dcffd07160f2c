/*
 * Contract between the device-management subsystem and its host. The host supplies paths, limits,
 * other subsystems, encryption and hashing, and keeps the ignore state. It also receives callbacks
 * for the device lifecycle, downloads, configuration and messages. Prompt callbacks return a Task
 * of the chosen value, so the subsystem can await the host's answer, and they take a token that
 * cancels the wait.
 */
using Solridex.InSync.Subsystems.Analytics;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.Database.Entities;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.ViewModels;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.Windows;
using Solridex.InSync.Windows.DeviceDictation;
using Solridex.InSync.Windows.DeviceDictation.ViewModels;
using Solridex.InSync.Wpf;
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Interop;

namespace Solridex.InSync.Subsystems.DeviceManagement
{
    public interface IDeviceManagementSink
    {
        /// <summary>
        /// An HwndSource wraps a Win32 window handle and lets code hook that window's messages.
        /// </summary>
        HwndSource HwndSource { get; }
        string DownloadFolderPath { get; }
        string TempFolderPath { get; }
        int UploadLimit { get; }
        bool RegisterDevicesOnStartup { get; }
        SessionSubsystem SessionSubsystem { get; }
        CacheManagementSubsystem CacheManagementSubsystem { get; }
        ArchiveManagementSubsystem ArchiveManagementSubsystem { get; }
        WindowsHookSubsystem WindowsHookSubSystem { get; }
        PreferencesSubsystem preferences { get; }
        ServiceProxy.ServiceProxy serviceProxy { get; }
        IEncryptionSinkWithoutSalt DeviceUploadEncryptionSink { get; }
        HashAlgorithm HashAlgorithm { get; }

		/// <summary>
		/// The host owns the ignore state. The subsystem queries it and asks for changes through
		/// these three members, each keyed by a device view model.
		/// </summary>
		bool IsDeviceIgnored(DeviceViewModel deviceViewModel);
        void IgnoreDevice(DeviceViewModel deviceViewModel);
        void UnignoreDevice(DeviceViewModel deviceViewModel);

        // lifecycle
        void OnInitializationFailed();
        /// <summary>
        /// This failure callback and its neighbours take no arguments.
        /// </summary>
        void OnInitializeDeviceFactoryFailed();
        /// <summary>
        /// Connect returns a Task so the host's handling can be awaited, while disconnect is
        /// synchronous. Both pass the subsystem as the sender.
        /// </summary>
        Task OnDeviceConnectedAsync(DeviceManagementSubsystem sender, DeviceViewModel device);
        void OnDeviceDisconnected(DeviceManagementSubsystem sender, DeviceViewModel device);

        // events
        void OnDictationReadFailed(Exception ex);
        /// <summary>
        /// The connect and disconnect failure callbacks carry no detail. The read-failure callback
        /// passes an exception, and the ignore-change failure callbacks pass the device.
        /// </summary>
        void OnDeviceConnectFailed();
        void OnDeviceDisconnectFailed();
        void OnDeviceIgnoreFailed(DeviceViewModel device);
        void OnDeviceUnignoreFailed(DeviceViewModel device);

        // downloads
        void OnDeviceDownloadsStarted(DownloadProgressViewModel downloadProgressViewModel);
        /// <summary>
        /// Each download callback takes a DownloadProgressViewModel, except the in-progress
        /// callback, which takes the device.
        /// </summary>
        void OnDeviceDownloadsCompleted(DownloadProgressViewModel downloadProgressViewModel);
        void OnDeviceDownloadsCancelled(DownloadProgressViewModel downloadProgressViewModel);
        void OnDeviceDownloadsFailed(DownloadProgressViewModel downloadProgressViewModel);
        void OnDeviceDownloadsInProgress(DeviceViewModel deviceViewModel);

        // configuration
        void OnUnconfiguredDeviceFound(DeviceViewModel deviceViewModel);

        // downloads prompts
        Task<ClientViewModel> OnDeviceDictationMissingClientAsync(DownloadProgressViewModel downloadProgressViewModel, System.Threading.CancellationToken cancellationToken);
        /// <summary>
        /// Like the missing-client prompt before it, each prompt returns the host's choice as a
        /// Task and takes a cancellation token to stop waiting.
        /// </summary>
        Task<UserViewModel> OnDeviceDictationMissingUserAsync(DownloadProgressViewModel downloadProgressViewModel, System.Threading.CancellationToken cancellationToken);
        Task<LocationViewModel> OnDeviceDictationMissingLocationAsync(DownloadProgressViewModel downloadProgressViewModel, System.Threading.CancellationToken cancellationToken);
        Task<DocumentTypeViewModel> OnDeviceDictationMissingDocumentTypeAsync(DownloadProgressViewModel downloadProgressViewModel, System.Threading.CancellationToken cancellationToken);
        /// <summary>
        /// Unlike the other prompts, this one yields a DictationDownloadAction rather than a view
        /// model.
        /// </summary>
        Task<DictationDownloadAction> OnDeviceDictationExceedsUploadLimitAsync(DownloadProgressViewModel downloadProgressViewModel, System.Threading.CancellationToken cancellationToken);

        // device configuration events
        Task OnDeviceConfigurationStartedAsync(Solridex.InSync.Windows.DeviceConfiguration.ViewModels.ConfigureDeviceViewModel configureDeviceViewModel);
        /// <summary>
        /// After the async start, configuration ends in complete, cancelled or failed for a device.
        /// The in-progress and add-user failure notices are separate callbacks.
        /// </summary>
        void OnDeviceConfigurationComplete(DeviceViewModel device);
        void OnDeviceConfigurationCancelled(DeviceViewModel device);
        void OnDeviceConfigurationFailed(DeviceViewModel device);
        void OnDeviceConfigurationInProgress();
        void OnDeviceConfigurationAddUserFailed(DeviceViewModel device);

        // device messaging events
        Task OnOpenFileMessageReceivedAsync();

        /// <summary>
        /// This callback accepts any exception.
        /// </summary>
        void OnException(Exception ex);
    }
}
