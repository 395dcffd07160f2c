/*
 * Wires event handlers onto the download dictation prompt view models so each prompt keeps its
 * default-versus-specific choice in step with its selection. The user prompt maps Done and Cancel
 * to IsApplied true or false, both setting IsDone, and runs AddDownloadDictationUserAsync on
 * Apply. The document type prompt, when switched away from the default, loads document types
 * through that same method inside an operation if none are known yet, then selects the first one
 * or falls back to the default. The location prompt only ties a null selection to the default.
 */
using Solridex.InSync.ViewModels;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.DeviceManagement;
using Solridex.InSync.Subsystems.FootPedals;
using Solridex.InSync.Subsystems.Job;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.Subsystems.Network;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.PACS;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.SystemTrayManagement;
using Solridex.InSync.Subsystems.Tickets;
using Solridex.InSync.Subsystems.UploadManagement;
using Solridex.InSync.Subsystems.Versions;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.Windows.DeviceDictation.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;
using System;
using System.Linq;
using System.Windows;

namespace Solridex.InSync
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, 
        IArchiveManagementSink,
        ICacheManagementSink,
        IDeviceManagementSink,
        IAudioPlayerSubsystemListenerSink, 
        IFootPedalSubsystemSink,
        IHomeControllerSink,
        IJobSubsystemListener,
        INetworkSubsystemListener,
        IOperationSubsystemSink,
        IPACSSubsystemListenerSink,
        IPreferencesListenerSink,
        IPreferencesSink,
        ISessionListenerSink,
        ISystemTrayManagementSink,
        ITicketSubsystemSink,
        IUploadListenerSink,
        IUploadManagementSink,
        IMicrophoneManagementSubsystemListenerSink,
        IVersionSubsystemSink,
        IWindowsHookSink
    {
        #region async tasks
        /// <summary>
        /// UseDefaultValueChanged passes a nullable value and null counts as false, so
        /// UseSpecificValue is its inverse: true gives false, while false or null gives true.
        /// </summary>
        private void AddDownloadDictationUser<T>(T downloadDictationPromptViewModel) where T : DownloadDictationPromptViewModel, new()
        {
            downloadDictationPromptViewModel.UseDefaultValueChanged += value =>
            {
                downloadDictationPromptViewModel.UseSpecificValue = !value.GetValueOrDefault();
            };

            downloadDictationPromptViewModel.DoneClick += _ => Done();

            // The operation passed by the event is forwarded unchanged to
            // AddDownloadDictationUserAsync.
            downloadDictationPromptViewModel.ApplyClick += async (_, op) =>
            {
                await AddDownloadDictationUserAsync(downloadDictationPromptViewModel, op);
            };

            downloadDictationPromptViewModel.CancelClick += () =>
            {
                // Cancel and Done both set IsDone; IsApplied tells the caller which of the two
                // ended the prompt.
                downloadDictationPromptViewModel.IsApplied = false;
                downloadDictationPromptViewModel.IsDone = true;
            };

            void Done()
            {
                downloadDictationPromptViewModel.IsApplied = true;
                downloadDictationPromptViewModel.IsDone = true;
            }
        }

        private void AddDownloadDictationDocType(PromptForDocumentTypeViewModel promptViewModel)
        {
            // Clearing the selection means the default value is used; choosing any type switches
            // to a specific value.
            promptViewModel.SelectedDocumentTypeChanged += docType =>
            {
                promptViewModel.UseDefaultValue = 
                    docType == null;
            };

            promptViewModel.UseDefaultValueChanged += async value =>
            {
                // Switching to the default clears any chosen type and stops here.
                if (value.GetValueOrDefault())
                {
                    promptViewModel.SelectedDocumentType = null;
                    return;
                }

                // With no document types known yet, they are fetched by running
                // AddDownloadDictationUserAsync inside an operation that waits if another
                // operation is busy.
                if (promptViewModel.DownloadProgress.AvailableDocumentTypes.Count() < 1)
                {
                    Operation op = new Operation()
                    {
                        Description = "Add User",
                        ShouldWaitWhenBusy = true
                    };

                    // Any failure while fetching is ignored, so the handler still reaches the
                    // fallback below.
                    try
                    {
                        await operationSubsystem.ExecuteAsync(op, async operation => await AddDownloadDictationUserAsync(promptViewModel, operation));
                    }
                    catch { }
                }
                // A specific value was requested but nothing is selected: take the first available
                // type, or revert to the default when the list is still empty.
                if (promptViewModel.SelectedDocumentType == null)
                {
                    if (promptViewModel.DownloadProgress.AvailableDocumentTypes.Count > 0)
                    {
                        promptViewModel.SelectedDocumentType = promptViewModel.DownloadProgress.AvailableDocumentTypes.First();
                    }
                    else
                    {
                        promptViewModel.UseDefaultValue = true;
                    }
                }
            };
        }

        private void AddDownloadDictationLocation(PromptForLocationViewModel promptViewModel)
        {
            // Same rule as for document types: a null location means the default is used.
            promptViewModel.SelectedLocationChanged += location =>
            {
                promptViewModel.UseDefaultValue =
                    location == null;
            };
        }
        #endregion
    }
}
