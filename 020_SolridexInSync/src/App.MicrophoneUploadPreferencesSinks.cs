using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Solridex.Encryption;
using Solridex.InSync.Subsystems.Analytics;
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
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.InSync.Windows.Recording.ViewModels;
using Solridex.InSync.Wpf.Controls;

namespace Solridex.InSync
{
    /// <summary>
    /// The application.
    /// </summary>
    public partial class App :
        Application,
        IArchiveManagementSink,
        ICacheManagementSink,
        IDeviceManagementSink,
        IAudioPlayerSubsystemListenerSink,
        IFootPedalSubsystemSink,
        IHomeControllerSink,
        IJobSubsystemListener,
        INetworkSubsystemListener,
        IPACSSubsystemListenerSink,
        IOperationSubsystemSink,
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
        #region IUploadListenerSink Methods

        /// <summary>
        /// This method is invoked when an upload is finished.
        /// </summary>
        /// <remarks>
        /// If a dictation is finished, <paramref name="trackDictation"/> provides the source of the dictation.<br />
        /// Values include: AdHoc, Scheduled, PACS, Recorder, and Folder.<br />
        /// </remarks>
        /// <param name="trackDictation">The source of the dictation.</param>
        /// <returns>The task.</returns>
        Task IUploadListenerSink.OnUploadCompletedAsync(string trackDictation)
        {
            AnalyticsLabels dictationSource;
            // Matching is exact and case-sensitive. Null, an unknown value or different casing is
            // counted as OtherSource.
            switch (trackDictation)
            {
                case "AdHoc":
                    dictationSource = AnalyticsLabels.AdHoc;
                    break;
                case "Scheduled":
                    dictationSource = AnalyticsLabels.Scheduled;
                    break;
                case "PACS":
                    dictationSource = AnalyticsLabels.PACS;
                    break;
                case "Recorder":
                    dictationSource = AnalyticsLabels.Recorder;
                    break;
                case "Folder":
                    dictationSource = AnalyticsLabels.Folder;
                    break;
                default:
                    dictationSource = AnalyticsLabels.OtherSource;
                    break;
            }

            // Exactly one Dictations event is tracked for each finished upload.
            analyticsSubsystem.TrackEvent(AnalyticsEvents.Dictations, AnalyticsPropertyKeys.DictationSource, dictationSource);
            // Completes synchronously. Nothing here needs to be awaited.
            return Task.FromResult(0);
        }

        /// <summary>
        /// This method is invoked when uploads have failed due to fatal errors.
        /// Specifically, this method is called when upload preparation failed.
        /// </summary>
        void IUploadListenerSink.OnUploadsFailed()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnUploadsFailed");
            // No catch here, so an exception from analytics or the tray propagates to the caller
            // after the stop event is traced.
            try
            {
                // Analytics
                analyticsSubsystem.TrackEvent(AnalyticsEvents.Operation, AnalyticsPropertyKeys.OperationFailed, AnalyticsLabels.UploadDictations);

                // Display a tray notification bubble
                string title = "Uploads Failed";
                string text = "InSync was unable to finish uploading dictations. It is now safe to disconnect your device.";
                const System.Windows.Forms.ToolTipIcon icon = System.Windows.Forms.ToolTipIcon.Error;
                UploadsFailedTrayNotificationSink notificationSink = new UploadsFailedTrayNotificationSink();
                // This notice uses the overload with a timeout and stays for 30 seconds. The
                // microphone notices use the overload without a timeout.
                systemTrayManagement.ShowNotification(notificationSink, title, text, TimeSpan.FromSeconds(30), icon);
                return;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// This method is invoked when Uploads are in progress.
        /// </summary>
        void IUploadListenerSink.OnUploadsInProgress()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnUploadsInProgress");
            try
            {
                // Display a tray notification bubble
                string title = "Upload Failed";
                string text =
                    "InSync could not start the upload because another upload operation is in progress. Please try again later. It is now safe to disconnect your device.";
                const System.Windows.Forms.ToolTipIcon icon = System.Windows.Forms.ToolTipIcon.Warning;
                // Reuses the failed-uploads sink, so clicking this notice is handled in the same
                // way as a failed upload.
                UploadsFailedTrayNotificationSink notificationSink = new UploadsFailedTrayNotificationSink();
                systemTrayManagement.ShowNotification(notificationSink, title, text, TimeSpan.FromSeconds(30), icon);
                return;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #endregion

        #region IUploadManagementSink Methods

        /// <summary>
        /// The default location to store a local copy of all dictations from the device when uploaded
        /// to the server.  This property is invoked if the preference value for UploadFolderPath is empty.
        /// </summary>
        string IUploadManagementSink.UploadFolderPath => this.UploadFolderPath;

        /// <summary>
        /// The location to store temporary files.
        /// </summary>
        string IUploadManagementSink.TempFolderPath => this.TempFolderPath;

        /// <summary>
        /// The preferences subsystem.
        /// </summary>
        PreferencesSubsystem IUploadManagementSink.PreferencesSubsystem => this.preferences;

        /// <summary>
        /// The archive management subsystem.
        /// </summary>
        ArchiveManagementSubsystem IUploadManagementSink.ArchiveManagement => this.archiveManagement;

        /// <summary>
        /// The service proxy to use for service operations.
        /// </summary>
        ServiceProxy.ServiceProxy IUploadManagementSink.ServiceProxy => this.serviceProxy;

        /// <summary>
        /// The cache management subsystem.
        /// </summary>
        CacheManagementSubsystem IUploadManagementSink.CacheManagementSubsystem => this.cacheManagement;

        /// <summary>
        /// The Windows hook subsystem.
        /// </summary>
        WindowsHookSubsystem IUploadManagementSink.WindowsHookSubsystem => this.WindowsHookSubsystem;

        /// <summary>
        /// The main thread dispatcher.
        /// </summary>
        Dispatcher IUploadManagementSink.Dispatcher => this.MainWindow.Dispatcher;

        /// <summary>
        /// The deviceUploadEncryptionSink
        /// </summary>
        IEncryptionSinkWithoutSalt IUploadManagementSink.DeviceUploadEncryptionSink => this.deviceUploadEncryptionSink;

        /// <summary>
        /// The hashingAlgorithm encryption sink
        /// </summary>
        HashAlgorithm IUploadManagementSink.HashAlgorithm => this.hashAlgorithm;

        /// <summary>
        /// The analytics subsystem
        /// </summary>
        AnalyticsSubsystem IUploadManagementSink.AnalyticsSubsystem => this.analyticsSubsystem;

        /// <summary>
        /// The subsystem that manages network connectivity.
        /// </summary>
        NetworkSubsystem IUploadManagementSink.NetworkSubsystem => this.networkSubsystem;

        #endregion

        /// <summary>
        /// This method is invoked when a microphone has been connected.
        /// </summary>
        /// <param name="device">The connected microphone.</param>
        async Task IMicrophoneManagementSubsystemListenerSink.OnMicrophoneConnectedAsync(Microphones.IMicrophone device)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnMicrophoneConnected");
            try
            {
                // The tray notification
                MicrophoneConnectedFailedNotificationSink microphoneConnectedFailedNotificationSink = new MicrophoneConnectedFailedNotificationSink();
                string title = "Microphone Connected";
                string text = "Microphone connected.";
                const System.Windows.Forms.ToolTipIcon icon = System.Windows.Forms.ToolTipIcon.Info;
                systemTrayManagement.ShowNotification(microphoneConnectedFailedNotificationSink, title, text, icon);

                // Notify the Options window
                OptionsViewModel options = this.optionsViewModel;
                // The Options window may not be open. In that case only the tray notice is shown.
                if (options != null)
                {
                    // We only want to connect configurable devices
                    if (device is Microphones.IConfigurableMicrophone configurableMicrophone)
                    {
                        switch (device.MicrophoneType)
                        {
                            case Microphones.MicrophoneType.SpeechMike:
                                if (options.SpeechMikeSettings != null)
                                {
                                    await this.OnMicrophoneConnectedAsync(options.SpeechMikeSettings);
                                }
                                break;
                            case Microphones.MicrophoneType.RecMic:
                                if (options.RecMicSettings != null)
                                {
                                    await this.OnMicrophoneConnectedAsync(options.RecMicSettings);
                                }
                                break;
                            default:
                                // Intentionally unhandled
                                break;
                        }
                    }
                }

                return;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", ex);
                analyticsSubsystem.TrackException(ex);
                DisplayMessage("An error occurred while displaying a notification", "Notification Error", MessageBoxImage.Error);
                return;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// This method is invoked when a microphone failed to connect.
        /// </summary>
        void IMicrophoneManagementSubsystemListenerSink.OnMicrophoneConnectedFailed()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnMicrophoneConnectedFailed");
            try
            {
                // Tray notification
                MicrophoneConnectedFailedNotificationSink microphoneConnectedFailedNotificationSink = new MicrophoneConnectedFailedNotificationSink();
                string title = "Microphone Connect Failed";
                string text = "An error occurred while connecting a microphone.";
                const System.Windows.Forms.ToolTipIcon icon = System.Windows.Forms.ToolTipIcon.Error;
                systemTrayManagement.ShowNotification(microphoneConnectedFailedNotificationSink, title, text, icon);
                return;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", ex);
                analyticsSubsystem.TrackException(ex);
                DisplayMessage("An error occurred while displaying a notification", "Notification Error", MessageBoxImage.Error);
                return;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// This method is invoked when a microphone was disconnected.
        /// </summary>
        async Task IMicrophoneManagementSubsystemListenerSink.OnMicrophoneDisconnectedAsync(Microphones.IMicrophone device)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnMicrophoneDisconnected");
            try
            {
                // Tray notification
                MicrophoneConnectedFailedNotificationSink microphoneConnectedFailedNotificationSink = new MicrophoneConnectedFailedNotificationSink();
                string title = "Microphone Disconnected";
                string text = "Microphone disconnected.";
                const System.Windows.Forms.ToolTipIcon icon = System.Windows.Forms.ToolTipIcon.Info;
                systemTrayManagement.ShowNotification(microphoneConnectedFailedNotificationSink, title, text, icon);

                // Notify Options window
                OptionsViewModel options = this.optionsViewModel;
                if (options != null)
                {
                    switch (device.MicrophoneType)
                    {
                        case Microphones.MicrophoneType.SpeechMike:
                            if (options.SpeechMikeSettings != null)
                            {
                                this.OnMicrophoneDisconnected(options.SpeechMikeSettings);
                            }
                            break;
                        case Microphones.MicrophoneType.RecMic:
                            if (options.RecMicSettings != null)
                            {
                                this.OnMicrophoneDisconnected(options.RecMicSettings);
                            }
                            break;
                        default:
                            // Intentionally unhandled
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", ex);
                analyticsSubsystem.TrackException(ex);
                DisplayMessage("An error occurred while displaying a notification", "Notification Error", MessageBoxImage.Error);
                return;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }

            // Gives the async method something to await. The work above runs synchronously.
            await Task.CompletedTask;
        }

        /// <summary>
        /// This method is invoked when a microphone failed to be disconnected.
        /// </summary>
        void IMicrophoneManagementSubsystemListenerSink.OnMicrophoneDisconnectedFailed()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnMicrophoneDisconnectedFailed");
            try
            {
                // Tray notification
                MicrophoneConnectedFailedNotificationSink microphoneConnectedFailedNotificationSink = new MicrophoneConnectedFailedNotificationSink();
                string title = "Microphone Disconnect Failed.";
                string text = "Microphone disconnect failed.";
                const System.Windows.Forms.ToolTipIcon icon = System.Windows.Forms.ToolTipIcon.Error;
                systemTrayManagement.ShowNotification(microphoneConnectedFailedNotificationSink, title, text, icon);
                return;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", ex);
                analyticsSubsystem.TrackException(ex);
                DisplayMessage("An error occurred while displaying a notification", "Notification Error", MessageBoxImage.Error);
                return;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Fires when the microphone button has been pressed.
        /// Executes the press function of the matching procedure, and repeats its
        /// release function while the button is held.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="button"></param>
        async Task IMicrophoneManagementSubsystemListenerSink.OnMicrophoneButtonPressedAsync(Microphones.IMicrophone device, MicrophoneButton button)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnMicrophoneButtonPressedAsync");
            try
            {
                OptionsViewModel options = this.optionsViewModel;
                // Buttons are ignored until the Options view model exists, because the procedures
                // are read from it.
                if (options == null)
                {
                    return;
                }

                string buttonName;
                switch (device.MicrophoneType)
                {
                    case Microphones.MicrophoneType.SpeechMike:
                        // An unknown button gives a name that matches no procedure, so the loop
                        // finds nothing and the press is ignored.
                        buttonName = MicrophoneProcedures.GetSpeechMikePressProcedure(button);
                        break;
                    case Microphones.MicrophoneType.RecMic:
                        buttonName = MicrophoneProcedures.GetRecMicPressProcedure(button);
                        break;
                    default:
                        // Intentionally unhandled
                        return;
                }

                // Does not matter which mic...we are just getting the procedure to execute here.
                var procedures = (options.SpeechMikeSettings?.Procedures ?? Enumerable.Empty<MicrophoneProcedure>())
                    .Concat(options.RecMicSettings?.Procedures ?? Enumerable.Empty<MicrophoneProcedure>());
                Trace.TraceInformation("buttonName: " + buttonName);
                foreach (MicrophoneProcedure item in procedures)
                {
                    if (item.Name != buttonName)
                    {
                        continue;
                    }

                    var recordingController = this.recordingControllerViewModel;

                    MicrophoneProcedureFunction pressFunction = item.Press;
                    if (pressFunction != null)
                    {
                        var pressRecordingFunction = pressFunction.RecordingFunction;
                        // Opening the recording window starts a new dictation and returns at once,
                        // so the release function of that procedure never runs or repeats.
                        if (pressRecordingFunction == RecordingFunction.RecordingWindow)
                        {
                            await StartDictationAsync(createNew: true);
                            return;
                        }
                        else if (recordingController != null)
                        {
                            ExecuteRecordingFunction(pressRecordingFunction, recordingController, pressFunction.RecordingFunctionParameter);
                        }
                    }

                    MicrophoneProcedureFunction releaseFunction = item.Release;
                    if (releaseFunction != null)
                    {
                        var recordingFunction = releaseFunction.RecordingFunction;
                        if (recordingController != null)
                        {
                            var cts = new CancellationTokenSource();
                            // The field keeps only the latest source, and the release handler
                            // cancels only that one.
                            microphoneHoldingCancellationTokenSource?.Cancel();
                            microphoneHoldingCancellationTokenSource = cts;
                            // A release function other than the press function, such as hold
                            // record's stop, runs once when the release handler cancels.
                            if (recordingFunction != pressFunction?.RecordingFunction)
                            {
                                cts.Token.Register(() => ExecuteRecordingFunction(recordingFunction, recordingController, releaseFunction.RecordingFunctionParameter));
                                return;
                            }
                            // Repeats the release function every 500 ms for as long as the button
                            // is held. The first repeat runs 500 ms after the press, so a quick
                            // press and release runs nothing here. The loop ends only when
                            // OnMicrophoneButtonReleasedAsync cancels the token stored in
                            // microphoneHoldingCancellationTokenSource.
                            Dispatcher.InvokeAsync(async() =>
                            {
                                while (!cts.IsCancellationRequested)
                                {
                                    await Task.Delay(500);
                                    // Cancellation can arrive during the delay, so it is checked
                                    // again to keep the function from running once more after the
                                    // button is released.
                                    if (cts.IsCancellationRequested)
                                    {
                                        break;
                                    }

                                    ExecuteRecordingFunction(recordingFunction, recordingController, releaseFunction.RecordingFunctionParameter);
                                }
                            });
                        }
                    }

                    return;
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(IMicrophoneManagementSubsystemListenerSink.OnMicrophoneButtonPressedAsync)}: {ex}");
                return;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Fires when the microphone button has been released.
        /// </summary>
        Task IMicrophoneManagementSubsystemListenerSink.OnMicrophoneButtonReleasedAsync(Microphones.IMicrophone device, MicrophoneButton button)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnMicrophoneButtonReleasedAsync");
            try
            {
                // Null when no press has started a hold loop. Cancelling a source that was already
                // cancelled has no further effect.
                microphoneHoldingCancellationTokenSource?.Cancel();
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(IMicrophoneManagementSubsystemListenerSink.OnMicrophoneButtonReleasedAsync)}: {ex}");
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Fires when a microphone scan starts.
        /// </summary>
        Task IMicrophoneManagementSubsystemListenerSink.OnMicrophoneScanStartedAsync(Microphones.IMicrophone device)
        {
            // Nothing is done when a scan starts. Only the completed scan is handled.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Gets the <see cref="TextBox"/> focused within the specified <paramref name="window"/>.
        /// </summary>
        /// <param name="window">The window to find.</param>
        /// <returns>The focused <see cref="TextBox"/> within <paramref name="window"/>, or null if none.</returns>
        private TextBox GetScanTarget(Window window)
        {
            // The cast gives null when the focused element is not a TextBox, for example a button
            // or a combo box.
            TextBox scanTarget = FocusManager.GetFocusedElement(window) as TextBox;
            if (scanTarget == null)
            {
                return null;
            }

            DependencyObject parent = VisualTreeHelper.GetParent(scanTarget);
            // Walks up to the root of the visual tree, so a text box nested at any depth inside a
            // DatePicker is rejected.
            while (parent != null)
            {
                // Text boxes inside a date picker are not valid scan targets.
                if (parent is DatePicker _)
                {
                    return null;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }

            return scanTarget;
        }

        /// <summary>
        /// Determines if the specified <paramref name="recordingController"/> has an active session,
        /// and the active window is the right window types.
        /// </summary>
        /// <param name="recordingController">The recording controller.</param>
        /// <param name="scanTarget">The target for scanning, if any.</param>
        /// <param name="performAutoSearch">Whether to perform a search automatically.</param>
        /// <returns>True if the controller is ready to accept scanned data; otherwise, false.</returns>
        private bool IsReadyForScan(RecordingControllerViewModel recordingController, out TextBox scanTarget, out bool performAutoSearch)
        {
            Window activeWindow = this.GetActiveWindow();
            bool isHomeWindow = activeWindow is Windows.Home.HomeWindow;
            bool isArtifactSearchWindow = activeWindow is Windows.ArtifactSearch.ArtifactSearchWindow;
            bool isRecordingWindow = activeWindow is Windows.Recording.RecordingCompactWindow;
            bool isRightWindow = isHomeWindow || isArtifactSearchWindow || isRecordingWindow;

            // A scan is accepted only while a session is active, a dictation is loaded and one of
            // the three listed windows is active. Otherwise both out values are cleared.
            if (recordingController?.CurrentSession == null ||
                !recordingController.IsDictationLoaded ||
                !isRightWindow)
            {
                scanTarget = null;
                performAutoSearch = false;
                return false;
            }

            // The scan replaces the prompt text and runs a search only in the home or compact
            // recording window, and only when the AutoSearchOnScan preference is set and the
            // prompt can be changed. In the artifact search window the scan always goes to the
            // focused text box.
            if ((isHomeWindow || isRecordingWindow) && this.preferences.PowerMicSettings.AutoSearchOnScan && recordingController.CanChangePromptText)
            {
                scanTarget = null;
                performAutoSearch = true;
                return true;
            }
                
            scanTarget = this.GetScanTarget(activeWindow);
            performAutoSearch = false;
            // Returns false when no plain text box has focus, so the scan is dropped with no
            // message.
            return scanTarget != null;
        }

        private string GetScannedText(string text, int? maxTextLength)
        {
            // A null or zero limit means no limit. WPF uses a TextBox.MaxLength of 0 to mean
            // unlimited. For example, a 12-character scan with a limit of 10 keeps the first 10
            // characters, and a scan of 8 characters is returned unchanged.
            if (maxTextLength.HasValue == false || maxTextLength.Value == 0 || text == null || text.Length <= maxTextLength.Value)
            {
                return text;
            }

            return text.Substring(0, maxTextLength.Value);
        }

        /// <summary>
        /// Invoked when scanning has been completed with <paramref name="scannedData"/>
        /// </summary>
        Task IMicrophoneManagementSubsystemListenerSink.OnMicrophoneScanCompletedAsync(Microphones.IMicrophone device, string scannedData)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnMicrophoneScanCompletedAsync");
            try
            {
                // Ignore null or empty scanned data.
                if (string.IsNullOrWhiteSpace(scannedData))
                {
                    return Task.CompletedTask;
                }

                RecordingControllerViewModel controller = this.recordingControllerViewModel;
                if (!this.IsReadyForScan(controller, out TextBox scanTarget, out bool performAutoSearch))
                {
                    return Task.CompletedTask;
                }

                if (performAutoSearch == true)
                {
                    // Perform an auto search with the scanned data.
                    controller.PromptText = this.GetScannedText(scannedData, controller.PromptTextLength);
                    // The prompt is set before the command runs so that the search uses the
                    // scanned value.
                    controller.ArtifactSearch.Execute(null);
                }
                else
                {
                    // Populate the currently focused TextBox.
                    scanTarget.Text = this.GetScannedText(scannedData, scanTarget.MaxLength);
                }
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(IMicrophoneManagementSubsystemListenerSink.OnMicrophoneScanCompletedAsync), ex);
                this.DisplayMessage("Unable to scan data.", "Scan Failed", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }

            return Task.CompletedTask;
        }

        #region IPreferencesSink Members

        /// <summary>
        /// The path to the preferences file.
        /// </summary>
        string IPreferencesSink.PreferencesFilePath
        {
            get
            {
                // ApplicationDataPath is read once so that the folder created is the one combined
                // with the file name.
                string path = this.ApplicationDataPath;
                // Called on every read so the folder exists before the file is opened.
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(path);

                return Path.Combine(path, PreferencesFile);
            }
        }

        /// <summary>
        /// The path to the audio cues folder.
        /// </summary>
        string IPreferencesSink.AudioCuesFolderPath => Path.Combine(this.ApplicationPath, AudioCuesFolder);

        /// <summary>
        /// Saves the run-at-startup setting to the registry.
        /// </summary>
        void IPreferencesSink.SavePreferencesToRegistry(bool runAtStartup)
        {
            IPreferencesSink preferencesSink = this;
            var location = Assembly.GetExecutingAssembly().Location;
            // GlobalRunOnStartup decides whether the value is written for all users or only for
            // the current user. Writing to LocalMachine needs administrative rights.
            var registry = new RegistryKey(preferencesSink.PreferencesRunAtStartupRegistryKeyType, preferencesSink.PreferencesRunOnStartupRegistryPath);
            if (runAtStartup)
            {
                // The value is the path of the executing assembly, so the entry follows wherever
                // this build is installed.
                registry.SetValue(preferencesSink.PreferencesRunOnStartupRegistryKey, location);
            }
            else
            {
                registry.DeleteValue(preferencesSink.PreferencesRunOnStartupRegistryKey);
            }
        }

        void IPreferencesSink.SetRunOnStartup(bool runOnStartup)
        {
            // Let the Executable handle updating the registry. 
            var location = Assembly.GetExecutingAssembly().Location;
            // The elevated copy of this executable writes the registry. The argument names the
            // desired state, so the same path both sets and clears run-at-startup.
            Common.StartupArguments arguments = runOnStartup ? Common.StartupArguments.RUNATSTARTUP : Common.StartupArguments.REMOVERUNATSTARTUP;
            // Elevation through runas may show a consent prompt. If the process has not exited
            // after 5 seconds, StartProcessAndWait throws and the setting is left to the child
            // process.
            int startProcessResult = StartProcessAndWait(location, arguments.ToString(), asAdmin: true, waitTime: 5 * 1000);
            // The exit code is mapped onto Common.ExitCodes by its numeric text. The elevated copy
            // exits with RunAtStartupCompleted; any other code ends in an exception, so callers
            // must handle failures.
            if(!Enum.TryParse(startProcessResult.ToString(), out Common.ExitCodes commandExitCode))
            {
                throw new ArgumentException("Invalid return code on registry update");
            }
            else if(commandExitCode != Common.ExitCodes.RunAtStartupCompleted)
            {
                throw new InvalidOperationException("Unable to update registry");
            }
        }

        /// <summary>
        /// The run-on-startup registry path
        /// </summary>
        string IPreferencesSink.PreferencesRunOnStartupRegistryPath => "Software\\Microsoft\\Windows\\CurrentVersion\\Run";

        /// <summary>
        /// The type of registry to save the "run on startup" key.
        /// If the value is "true", then we run at startup for all users on the system.
        /// If the value is "false", then we run at startup for just this user.
        /// </summary>
        RegistryKey.RegistryKeyType IPreferencesSink.PreferencesRunAtStartupRegistryKeyType =>
            Settings.Default.GlobalRunOnStartup?RegistryKey.RegistryKeyType.LocalMachine : RegistryKey.RegistryKeyType.CurrentUser;

        /// <summary>
        /// The run-on-startup registry key under "SOFTWARE\Microsoft\Windows\CurrentVersion\Run"
        /// </summary>
        string IPreferencesSink.PreferencesRunOnStartupRegistryKey => InSyncFolder;

        /// <summary>
        /// This method is invoked when loading preferences from disk has failed catastrophically.
        /// </summary>
        void IPreferencesSink.OnPreferencesDiskLoadFailed()
        {
            DisplayMessage("An error occurred while loading preferences.", "Load Error", MessageBoxImage.Error);
        }

        /// <summary>
        /// This method is invoked when a subsystem failed to initialize.
        /// </summary>
        void IPreferencesSink.OnInitializeFailed()
        {
            DisplayMessage("An error occurred while initializing the preferences subsystem.", "Initialization Error", MessageBoxImage.Error);
            // Throws after the message so that startup cannot continue without preferences.
            throw new InvalidOperationException("An error occurred while initializing the preferences subsystem.");
        }

        /// <summary>
        /// This method is invoked when the preferences subsystem requests the cache management subsystem
        /// </summary>
        CacheManagementSubsystem IPreferencesSink.CacheManagement => this.cacheManagement;

        /// <summary>
        /// Track an exception
        /// </summary>
        /// <param name="ex">the exception to track</param>
        void IPreferencesSink.OnException(Exception ex)
        {
            analyticsSubsystem.TrackException(ex);
        }

        /// <summary>
        /// Gets the main thread dispatcher.
        /// </summary>
        System.Windows.Threading.Dispatcher IPreferencesSink.Dispatcher => this.Dispatcher;

        CryptoProvider IPreferencesSink.AuthenticationEncryption => this.authenticationEncryption;

        #endregion

        /// <summary>
        /// Starts the process using the given filename and arguments.
        /// </summary>
        /// <param name="filename">The path to the file to execute.</param>
        /// <param name="arguments">The command line arguments used to launch the executable.</param>
        /// <param name="asAdmin">Gets or sets a boolean corresponding to whether to run the process as Administrator or not.</param>
        /// <returns>The started process.</returns>
        private Process StartProcess(string filename, string arguments, bool asAdmin)
        {
            var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = filename,
                    Arguments = arguments,
                    Verb = asAdmin?"runas":null //runas is the command to start a process as admin
                }
            };
            // Start returns false when no new process was started, for example when an existing
            // one was reused. That case is turned into an exception so that callers always get a
            // live process.
            if(!process.Start())
            {
                throw new InvalidOperationException("Process did not start.");
            }

            return process;
        }

        /// <summary>
        /// Starts the process with the given filename and arguments and waits for a specified amount of time.
        /// </summary>
        /// <param name="filename">The path to the file to execute.</param>
        /// <param name="arguments">The command line arguments used to launch the executable.</param>
        /// <param name="asAdmin">Gets or sets a boolean corresponding to whether to run the process as Administrator or not.</param>
        /// <param name="waitTime">The amount of time to wait for the process to exit, in milliseconds.</param>
        /// <returns>The exit code for the executable.</returns>
        private int StartProcessAndWait(string filename, string arguments, bool asAdmin, int waitTime)
        {
            var process = StartProcess(filename, arguments, asAdmin);
            // WaitForExit returns false on timeout. The child keeps running, and ExitCode cannot
            // be read until it exits.
            if(!process.WaitForExit(waitTime))
            {
                throw new InvalidOperationException("Process did not exit.");
            }

            return process.ExitCode;
        }

        /// <summary>
        /// Gets the number of processes with the given process name.
        /// </summary>
        /// <param name="processName">The name of the process to search for.</param>
        /// <param name="allUsers">A boolean to indicate whether to search all user sessions, or only the current user session.</param>
        /// <returns>The number of instances of process found.</returns>
        private int GetProcessCount(string processName, bool allUsers)
        {
            Process[] processes = Process.GetProcessesByName(processName);
            // With allUsers, every process with this name on the machine is counted, including
            // ones in other logon sessions.
            if (allUsers)
            {
                return processes.Count();
            }
            else
            {
                try
                {
                    Process currentProcess = Process.GetCurrentProcess();
                    // Counts only the processes in the same Terminal Services session as this one.
                    return processes.Count(i => i.SessionId == currentProcess.SessionId);
                }
                catch(Exception ex)
                {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "Unable to obtain session processes: {0}", ex);
                    return processes.Count();
                }
            }
        }

        private async Task<Windows.Recording.RecordingCommandResult> AskAboutUnfinishedRecordingAsync(
             RecordingControllerViewModel recordingControllerViewModel,
             RecordedDictationViewModel recordedDictation,
             string prompt,
             bool shouldDisplayCancelCommand,
             string cancelCommandTitle,
             string cancelCommandDescription,
             Subsystems.Operation.Operation operation)
        {
            var vm = new Windows.Recording.RecordingCommandsViewModel
            {
                RecordingPromptText = prompt,
                Result = global::Solridex.InSync.Windows.Recording.RecordingCommandResult.None,
                ShouldDisplayCancelCommand = shouldDisplayCancelCommand,
                CancelCommandTitle = cancelCommandTitle ?? "Cancel",
                CancelCommandDescription = cancelCommandDescription ?? "Cancel this dictation",
            };
            var window = new Windows.Recording.RecordingCommandsWindow
            {
                RecordingCommandsViewModel = vm,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Owner = GetRecordingWindowOwner(),
            };

            // The result is stored before the window closes so that ShowDialog returns with it
            // already set.
            void setResult(Windows.Recording.RecordingCommandResult result)
            {
                vm.Result = result;
                window.Close();
            }

            // Hold the recording
            vm.Hold = new ActionCommand(() =>
            {
                setResult(global::Solridex.InSync.Windows.Recording.RecordingCommandResult.Hold);
            });

            // Delete the recording
            vm.Delete = new ActionCommand(() =>
            {
                setResult(global::Solridex.InSync.Windows.Recording.RecordingCommandResult.Delete);
            });

            // Complete the recording
            vm.Complete = new ActionCommand(() =>
            {
                setResult(global::Solridex.InSync.Windows.Recording.RecordingCommandResult.Complete);
            });

            // Cancel the recording
            vm.Cancel = new ActionCommand(() =>
            {
                // The Cancel command leaves the result as None, as does closing the window from
                // its title bar, so no action is taken on the dictation.
                setResult(global::Solridex.InSync.Windows.Recording.RecordingCommandResult.None);
            });

            // A recording that is still new cannot be uploaded from this dialog, so the upload
            // link is hidden.
            if (recordedDictation.IsNew == true)
            {
                window.commandLinkUpload.Visibility = Visibility.Collapsed;
            }

            // Analytics - track
            analyticsSubsystem.TrackWindow(Subsystems.Analytics.AnalyticsPages.RecordingCommands, window);
            // Blocks here, keeping the UI responsive through the nested dispatcher loop, until one
            // of the commands or the title bar closes the window.
            window.ShowDialog();

            // Perform the command
            switch (vm.Result)
            {
                case global::Solridex.InSync.Windows.Recording.RecordingCommandResult.Delete:
                    await DeleteRecordedDictationAsync(recordingControllerViewModel, recordedDictation, operation);
                    break;
                case global::Solridex.InSync.Windows.Recording.RecordingCommandResult.Complete:
                    await CompleteRecordedDictationAsync(recordingControllerViewModel, recordedDictation, operation);
                    break;
                case global::Solridex.InSync.Windows.Recording.RecordingCommandResult.Hold:
                    await HoldRecordedDictationAsync(recordingControllerViewModel, recordedDictation, operation);
                    break;
                case global::Solridex.InSync.Windows.Recording.RecordingCommandResult.Cancel:
                    break;
            }

            // Returned so the caller can tell which choice was made. None means nothing was done.
            return vm.Result;
        }
    }
}
