/*
 * Handles the answer to a prompt for where a downloaded dictation should go. A true answer clears
 * the chosen location. Any other answer makes sure a location ends up chosen, first running an Add
 * User operation when no locations are known.
 */
namespace Solridex.InSync {
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Xml.Serialization;
    
    public partial class App : System.Windows.Application, Solridex.InSync.Subsystems.Archive.IArchiveManagementSink, Solridex.InSync.Subsystems.CacheManagement.ICacheManagementSink, Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink, Solridex.InSync.Subsystems.AudioPlayer.IAudioPlayerSubsystemListenerSink, Solridex.InSync.Subsystems.FootPedals.IFootPedalSubsystemSink, Solridex.InSync.Windows.Home.Sinks.IHomeControllerSink, Solridex.InSync.Subsystems.Job.IJobSubsystemListener, Solridex.InSync.Subsystems.Network.INetworkSubsystemListener, Solridex.InSync.Subsystems.Operation.IOperationSubsystemSink, Solridex.InSync.Subsystems.PACS.IPACSSubsystemListenerSink, Solridex.InSync.Subsystems.Preferences.IPreferencesListenerSink, Solridex.InSync.Subsystems.Session.ISessionListenerSink, Solridex.InSync.Subsystems.UploadManagement.IUploadListenerSink, Solridex.InSync.Subsystems.UploadManagement.IUploadManagementSink, Solridex.InSync.Subsystems.MicrophoneManagement.IMicrophoneManagementSubsystemListenerSink, Solridex.InSync.Subsystems.Preferences.IPreferencesSink, Solridex.InSync.Subsystems.SystemTrayManagement.ISystemTrayManagementSink, Solridex.InSync.Subsystems.Tickets.ITicketSubsystemSink, Solridex.InSync.Subsystems.Versions.IVersionSubsystemSink, Solridex.InSync.Subsystems.WindowsHook.IWindowsHookSink {
        
        /// <summary>
        /// value is a nullable bool, so both false and null take the else branch.
        /// </summary>
        private async void showLocationChooserAsync(Windows.DeviceDictation.ViewModels.PromptForLocationViewModel promptViewModel, bool? value) {
            if (value == true) {
                promptViewModel.SelectedLocation = null;
            }
            else {
                if ((promptViewModel.DownloadProgress.AvailableLocations.Count() < 1)) {
                    // With no available locations, an Add User operation with ShouldWaitWhenBusy
                    // set is run through the operation subsystem. Whatever its outcome, including
                    // an exception, the location check below still runs.
                    Subsystems.Operation.Operation operation = new Subsystems.Operation.Operation() {
                        Description = "Add User",
                        ShouldWaitWhenBusy = true,
                    };
                    try {
                        await this.operationSubsystem.ExecuteAsync(operation, (async (op) => {
                                await this.AddDownloadDictationUserAsync(promptViewModel, op);
                            }));
                    }
                    catch {
                    }
                }
                // This branch runs only when no location has been chosen. The first available
                // location is taken, checked again after the Add User step; if there are still
                // none, UseDefaultValue is set instead so the prompt is not left without a choice.
                if ((promptViewModel.SelectedLocation == null)) {
                    if ((promptViewModel.DownloadProgress.AvailableLocations.Count != 0)) {
                        promptViewModel.SelectedLocation = promptViewModel.DownloadProgress.AvailableLocations.First();
                    }
                    else {
                        promptViewModel.UseDefaultValue = true;
                    }
                }
            }
        }
    }
}
