/*
 * Connects the application's subsystems and the home window back to the application by
 * implementing their callback interfaces. Each callback either forwards to an App method or
 * subsystem, updates the recording controller or home view models, or reports a failure through
 * the trace source, analytics and a message box. The job-listener and audio-player callbacks keep
 * recordingControllerViewModel in step with the active dictation and the player's state. Foot
 * pedal events are moved onto the dispatcher and looked up in the preference mappings. Each mapped
 * action then runs as a press, a repeat every 500 ms and a release. Two shared fields,
 * footPedalHoldingCancellationTokenSource and footPedalRepeated, link a press to its release.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Solridex.FootPedals;
using Solridex.InSync.Common;
using Solridex.InSync.Recording;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.FootPedals;
using Solridex.InSync.Subsystems.Home;
using Solridex.InSync.Subsystems.Job;
using Solridex.InSync.Subsystems.Network;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.PACS;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.SystemTrayManagement;
using Solridex.InSync.Subsystems.Tickets;
using Solridex.InSync.Subsystems.Versions;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.InSync.Windows.Messages;
using Solridex.InSync.Windows.Messages.ViewModels;
using Solridex.InSync.Windows.Tickets;
using Solridex.InSync.Windows.Tickets.ViewModels;
using Solridex.InSync.Windows.Versions;
using Solridex.InSync.Windows.Versions.ViewModels;
using ToolTipIcon = System.Windows.Forms.ToolTipIcon;

namespace Solridex.InSync
{
    /// <summary>
    /// The members the subsystems and the home window call on the application through their sinks.
    /// </summary>
    public partial class App
    {
        #region ISystemTrayManagementSink

        /// <summary>
        /// The tray is given the application's own session subsystem instance, not a separate one,
        /// so it works with the same sessions as the rest of the app.
        /// </summary>
        SessionSubsystem ISystemTrayManagementSink.SessionSubsystem => this.sessionSubsystem;

        /// <summary>
        /// Downloads can start when a connected device holds dictations.
        /// </summary>
        bool ISystemTrayManagementSink.DownloadsAvailable => this.ConnectedDevices.Any(i => i.HasDictations);

        /// <summary>
        /// Uploads can start when packages wait in the upload folder and none are being uploaded.
        /// </summary>
        bool ISystemTrayManagementSink.UploadsAvailable => this.uploadManagement.FilesWaitingToUpload > 0 && !this.uploadManagement.IsUploading;

        /// <summary>
        /// The tray menu opens only once the application has finished starting.
        /// </summary>
        bool ISystemTrayManagementSink.MenuEnabled => this.initializationComplete;

        /// <summary>
        /// The tray shows the same version string that the version subsystem receives as
        /// VersionNumber.
        /// </summary>
        string ISystemTrayManagementSink.Version => this.Version;

        Task ISystemTrayManagementSink.ShowHomeWindowAsync(HomeTabs tab)
        {
            // The requested tab is passed straight through, so the tray can open the home window
            // on any HomeTabs page.
            return this.DisplayHomeWindowAsync(tab);
        }

        Task ISystemTrayManagementSink.RecordNewDictationAsync()
        {
            // This is the same call the home window's record command makes, so a new dictation
            // started from the tray goes through the same login and readiness steps.
            return this.StartDictationAsync(createNew: true);
        }

        void ISystemTrayManagementSink.OnOpenWeb(string url)
        {
            // The session is read when the link is clicked, so the page opens for whoever is
            // logged in at that moment.
            this.OnOpenInQuiry(url, this.sessionSubsystem.GetCurrentSession());
        }

        Task ISystemTrayManagementSink.InitiateDownloadsAsync()
        {
            // Device downloads are started by the device management subsystem; the tray only
            // triggers them.
            return this.deviceManagement.InitiateDeviceDownloadsAsync();
        }

        void ISystemTrayManagementSink.InitiateUploads()
        {
            // Uploads are started by the upload management subsystem, which UploadsAvailable also
            // asks about waiting files and a running upload.
            this.uploadManagement.InitiateUploads();
        }

        Task ISystemTrayManagementSink.ExitAsync()
        {
            return this.ExitAppAsync();
        }

        async Task ISystemTrayManagementSink.OnLogoutAsync()
        {
            try
            {
                // ShouldWaitWhenBusy is set here, the same setting the sent-dictation purge uses
                // for its operation.
                var operation = new Operation { Description = "Logout", ShouldWaitWhenBusy = true };
                // The lambda calls App's own OnLogoutAsync overload that takes the running
                // operation, not this explicit interface member, so there is no recursion.
                await this.operationSubsystem.ExecuteAsync(operation, op => this.OnLogoutAsync(op));
            }
            catch (Exception ex)
            {
                // A logout failure is logged and reported as a window failure here. It is not
                // rethrown to the tray subsystem.
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while logging out: {0}", ex);
                this.OnUpdateWindowFailed();
            }
        }

        void ISystemTrayManagementSink.OnInitializationFailed()
        {
            // The message is shown before the throw, so the user sees it even though the exception
            // then ends initialization in the calling subsystem.
            this.DisplayMessage("An error occurred while initializing the system tray.", "Initialization Error", MessageBoxImage.Error);
            // Throwing makes the failure reach the subsystem's initializer instead of leaving the
            // tray half set up.
            throw new InvalidOperationException("An error occurred while initializing the system tray.");
        }

        /// <summary>
        /// Menu and notification failures only show a message box. Unlike initialization, nothing
        /// is thrown, so the tray keeps running.
        /// </summary>
        void ISystemTrayManagementSink.OnDisplayMenuFailed()
        {
            this.DisplayMessage("An error occurred while displaying the menu.", "Menu Error", MessageBoxImage.Error);
        }

        void ISystemTrayManagementSink.OnNavigateMenuFailed()
        {
            this.DisplayMessage("An error occurred while selecting a menu item.", "Menu Error", MessageBoxImage.Error);
        }

        void ISystemTrayManagementSink.OnDisplayNotificationFailed(ITrayNotificationSink sink)
        {
            this.DisplayMessage("An error occurred while displaying a notification.", "Notification Error", MessageBoxImage.Error);
        }

        void ISystemTrayManagementSink.OnCloseNotificationFailed(ITrayNotificationSink sink)
        {
            this.DisplayMessage("An error occurred while closing a notification.", "Notification Error", MessageBoxImage.Error);
        }

        void ISystemTrayManagementSink.OnNotificationClickFailed(ITrayNotificationSink sink)
        {
            this.DisplayMessage("An error occurred while opening a notification.", "Notification Error", MessageBoxImage.Error);
        }

        void ISystemTrayManagementSink.OnDisplayHomeWindowFailed()
        {
            this.DisplayMessage("An error occurred while displaying the Home Window.", "Display Error", MessageBoxImage.Error);
        }

        void ISystemTrayManagementSink.OnException(Exception ex)
        {
            // Other tray exceptions are only reported to analytics, with no message to the user.
            this.analyticsSubsystem.TrackException(ex);
        }

        #endregion

        #region IVersionSubsystemSink

        /// <summary>
        /// The version subsystem is told which program to check. The ticket subsystem gets the same
        /// Programs constant as its ApplicationID.
        /// </summary>
        int IVersionSubsystemSink.Program => Programs.InSync;

        string IVersionSubsystemSink.VersionNumber => this.Version;

        /// <summary>
        /// These lowercase members are named as the interface declares them, and each hands over
        /// the application's shared instance.
        /// </summary>
        ServiceProxy.ServiceProxy IVersionSubsystemSink.serviceProxy => this.serviceProxy;

        PreferencesSubsystem IVersionSubsystemSink.preferences => this.preferences;

        CacheManagementSubsystem IVersionSubsystemSink.cache => this.cacheManagement;

        void IVersionSubsystemSink.OnInitializeFailed()
        {
            // This follows the same show-then-throw pattern as the tray's initialization failure,
            // so startup stops at the version subsystem.
            this.DisplayMessage("An error occurred while initializing the version subsystem.", "Initialization Error", MessageBoxImage.Error);
            throw new InvalidOperationException("An error occurred while initializing the version subsystem.");
        }

        /// <summary>
        /// Without a checked version the application doesn't go on: the message ends it.
        /// </summary>
        void IVersionSubsystemSink.OnValidateApplicationFailed()
        {
            this.OnDisplayApplicationMessage(new ApplicationMessageViewModel
            {
                Title = "InSync",
                HeaderText = "Unable to verify this version of InSync",
                VersionNumber = this.Version,
                Message = "InSync could not verify this version with the server. Please check your connection and try again.",
                ButtonCaption = "Exit",
                ShutDown = true
            });
        }

        /// <summary>
        /// The version check ends here when no upgrade is needed; the application goes on.
        /// </summary>
        async Task IVersionSubsystemSink.OnCurrentProgramVersionValidAsync(UpgradeProgramViewModel upgradeProgramViewModel)
        {
            // This is the same completion step the available-upgrade path reaches when the user
            // keeps the current version.
            await this.OnValidateApplicationVersionCompleteAsync();
        }

        /// <summary>
        /// An available upgrade is offered unless the preferences hide it; the window's choice to
        /// hide them is kept in the preferences. Closing the window goes on with this version, and
        /// starting the upgrade ends the application.
        /// </summary>
        async Task IVersionSubsystemSink.OnCurrentProgramVersionUpgradeAvailableAsync(UpgradeProgramViewModel upgradeProgramViewModel)
        {
            // The check uses != true, so a null HideAvailableUpgrades still shows the window. For
            // example, null means the window is shown, and only true skips it.
            if (upgradeProgramViewModel.HideAvailableUpgrades != true)
            {
                var window = new UpgradeAvailableWindow
                {
                    UpgradeProgramViewModel = upgradeProgramViewModel,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                // isUpgrading is captured by the Upgrade handler, so the handler's result is still
                // visible here after the modal window returns.
                var isUpgrading = false;
                // The handler is attached before ShowDialog, so the window's upgrade command runs
                // OnUpgradeProgram. A failed start assigns false and leaves the window open for
                // another try.
                upgradeProgramViewModel.Upgrade = (sender, e) => isUpgrading = this.OnUpgradeProgram(upgradeProgramViewModel, window);
                // Tracking is registered before the modal loop starts, because ShowDialog blocks
                // until the window closes.
                this.analyticsSubsystem.TrackWindow(Subsystems.Analytics.AnalyticsPages.UpgradeAvailable, window);
                // ShowDialog returns either when the user closes the window or when
                // OnUpgradeProgram closes it after opening the download.
                window.ShowDialog();
                // The preference is written every time the window has been shown, and a null
                // choice is stored as false.
                this.preferences.HideAvailableUpgrades = upgradeProgramViewModel.HideAvailableUpgrades == true;
                if (isUpgrading)
                {
                    // The exit code tells whatever started the process that an upgrade is under
                    // way.
                    this.Shutdown((int)ExitCodes.DoUpgrade);
                    // The return skips the completion step, so startup doesn't go on while the
                    // application shuts down.
                    return;
                }
            }

            // This is reached when upgrades are hidden, or when the window was closed without
            // starting an upgrade.
            await this.OnValidateApplicationVersionCompleteAsync();
        }

        /// <summary>
        /// A required upgrade ends the application, whether or not the upgrade is started.
        /// </summary>
        void IVersionSubsystemSink.OnCurrentProgramVersionUpgradeRequired(UpgradeProgramViewModel upgradeProgramViewModel)
        {
            var window = new UpgradeRequiredWindow
            {
                UpgradeProgramViewModel = upgradeProgramViewModel,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            var isUpgrading = false;
            // The Upgrade handler works as in the available-upgrade path. Here only the exit code
            // depends on its result.
            upgradeProgramViewModel.Upgrade = (sender, e) => isUpgrading = this.OnUpgradeProgram(upgradeProgramViewModel, window);
            this.analyticsSubsystem.TrackWindow(Subsystems.Analytics.AnalyticsPages.UpgradeRequired, window);
            window.ShowDialog();
            // The exit code tells the two outcomes apart. DoUpgrade is used when the download was
            // opened, and UpgradeRequired when the window was closed without it.
            this.Shutdown((int)(isUpgrading ? ExitCodes.DoUpgrade : ExitCodes.UpgradeRequired));
        }

        void IVersionSubsystemSink.OnException(Exception ex)
        {
            this.analyticsSubsystem.TrackException(ex);
        }

        /// <summary>
        /// Opens the download of the latest version and closes the window; true when the
        /// download was opened, so the application can end and be replaced.
        /// </summary>
        private bool OnUpgradeProgram(UpgradeProgramViewModel upgradeProgramViewModel, Window window)
        {
            // The trace Start and the Stop in finally bracket every outcome, including the failure
            // path.
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(OnUpgradeProgram));
            try
            {
                // A missing LatestVersion or UpgradeUri throws into the catch below, so the user
                // sees the upgrade error and the result is false.
                var upgradeUri = upgradeProgramViewModel.LatestVersion?.UpgradeUri ?? throw new InvalidOperationException("No upgrade location");
                // The URI is handed to Process.Start as a string.
                Process.Start(upgradeUri.ToString());
                // The window is closed only after Process.Start returns. A failed start skips
                // this, so ShowDialog keeps the window open.
                window.Close();
                return true;
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while starting the upgrade: {0}", ex);
                this.analyticsSubsystem.TrackException(ex);
                this.DisplayMessage("An error occurred while starting the upgrade.", "Upgrade Error", MessageBoxImage.Error);
                // Returning false, rather than rethrowing, lets the caller's Upgrade lambda record
                // that no upgrade is under way.
                return false;
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #endregion

        #region ITicketSubsystemSink

        ServiceProxy.ServiceProxy ITicketSubsystemSink.serviceProxy => this.serviceProxy;

        CacheManagementSubsystem ITicketSubsystemSink.cacheManagement => this.cacheManagement;

        string ITicketSubsystemSink.ApplicationDataPath => this.ApplicationDataPath;

        /// <summary>
        /// This is the same program constant that the version subsystem gets as Program.
        /// </summary>
        int ITicketSubsystemSink.ApplicationID => Programs.InSync;

        void ITicketSubsystemSink.OnInitializeFailed()
        {
            // The ticket subsystem's initialization failure is shown and then thrown, like the
            // tray and version subsystems.
            this.DisplayMessage("An error occurred while initializing the ticket subsystem.", "Initialization Error", MessageBoxImage.Error);
            throw new InvalidOperationException("An error occurred while initializing the ticket subsystem.");
        }

        void ITicketSubsystemSink.OnException(Exception ex)
        {
            this.analyticsSubsystem.TrackException(ex);
        }

        void ITicketSubsystemSink.OnSendDictationToSupportStarted()
        {
            // Each notification gets a new SupportTicketTrayNotificationSink. The start and
            // completion notices use the Info icon.
            this.systemTrayManagement.ShowNotification(new SupportTicketTrayNotificationSink(), "Sending to support", "InSync is sending the dictation to support.", ToolTipIcon.Info);
        }

        void ITicketSubsystemSink.OnSendDictationToSupportCompleted()
        {
            this.systemTrayManagement.ShowNotification(new SupportTicketTrayNotificationSink(), "Sent to support", "InSync finished sending the dictation to support.", ToolTipIcon.Info);
        }

        void ITicketSubsystemSink.OnSendDictationToSupportFailed()
        {
            // The failure notice uses the Error icon. It goes to the tray instead of a message
            // box, so it doesn't block the user.
            this.systemTrayManagement.ShowNotification(new SupportTicketTrayNotificationSink(), "Send to support failed", "An error occurred while sending the dictation to support.", ToolTipIcon.Error);
        }

        #endregion

        #region IAudioPlayerSubsystemListenerSink

        /// <summary>
        /// The meter level is applied only while a recording controller view model exists.
        /// Otherwise the level is dropped.
        /// </summary>
        void IAudioPlayerSubsystemListenerSink.OnSignalStrengthChanged(float level)
        {
            var viewModel = this.recordingControllerViewModel;
            if (viewModel == null) { return; }
            viewModel.RecordingSignalStrength = level;
        }

        void IAudioPlayerSubsystemListenerSink.OnRewind()
        {
            // nothing yet
        }

        void IAudioPlayerSubsystemListenerSink.OnStartReached()
        {
            // nothing yet
        }

        void IAudioPlayerSubsystemListenerSink.OnRecordingStarted(Operation operation)
        {
            var viewModel = this.recordingControllerViewModel;
            if (viewModel == null) { return; }
            // The mode is set only if the view model exists, like the other player callbacks.
            viewModel.CurrentPlaybackMode = PlaybackMode.Record;
        }

        /// <summary>
        /// The new length goes onto the dictation, which now holds data.
        /// </summary>
        Task IAudioPlayerSubsystemListenerSink.OnRecordingStoppedAsync(WaveFile recordedFile, TimeSpan duration, Operation operation)
        {
            // Without a view model the stop is ignored, and the recorded length isn't stored
            // anywhere else here.
            var viewModel = this.recordingControllerViewModel;
            if (viewModel == null) { return Task.CompletedTask; }
            // The meter is reset to zero on stop, so it doesn't keep showing the last level.
            viewModel.CurrentPlaybackMode = PlaybackMode.PauseOrStop;
            viewModel.RecordingSignalStrength = 0;
            var dictation = viewModel.CurrentDictation;
            if (dictation != null)
            {
                // The duration comes from the player, so the dictation's length is the total
                // recorded so far.
                dictation.DictationLength = duration;
                // DateDictated is overwritten on every stop, so it holds the time of the most
                // recent stop.
                dictation.DateDictated = DateTimeOffset.Now;
                dictation.IsRecordingEmpty = false;
                // The change is passed on with the same operation the player reported, so later
                // steps run as part of it.
                this.OnRecordingDataChanged(viewModel, dictation, operation);
            }
            // The work is synchronous, so a completed task is returned.
            return Task.CompletedTask;
        }

        void IAudioPlayerSubsystemListenerSink.OnPlaybackStarted()
        {
            var viewModel = this.recordingControllerViewModel;
            if (viewModel == null) { return; }
            viewModel.CurrentPlaybackMode = PlaybackMode.Play;
        }

        void IAudioPlayerSubsystemListenerSink.OnPlaybackStopped(bool isStop)
        {
            var viewModel = this.recordingControllerViewModel;
            if (viewModel == null) { return; }
            // Pause and stop both end in PauseOrStop; isStop doesn't change the mode.
            viewModel.CurrentPlaybackMode = PlaybackMode.PauseOrStop;
        }

        void IAudioPlayerSubsystemListenerSink.OnRecordingFailed(Operation operation)
        {
            var viewModel = this.recordingControllerViewModel;
            if (viewModel != null)
            {
                viewModel.CurrentPlaybackMode = PlaybackMode.PauseOrStop;
                // HasAudioError is set only for recording failures. Playback failures below leave
                // it alone.
                viewModel.HasAudioError = true;
            }
            // The tray notification is shown even when no view model exists, so the failure is
            // always reported.
            this.systemTrayManagement.ShowNotification(new RecordingFailedTrayNotificationSink(), "Recording Failed", "An error occurred while recording. Please check your microphone.", ToolTipIcon.Error);
        }

        void IAudioPlayerSubsystemListenerSink.OnPlaybackFailed()
        {
            var viewModel = this.recordingControllerViewModel;
            if (viewModel != null)
            {
                viewModel.CurrentPlaybackMode = PlaybackMode.PauseOrStop;
            }
            // A playback failure shows a modal message box instead of a tray notification.
            this.DisplayMessage("An error occurred while playing the dictation.", "Playback Error", MessageBoxImage.Error);
        }

        #endregion

        #region IFootPedalSubsystemSink

        void IFootPedalSubsystemSink.DeviceConnected(Device device)
        {
            // Connections and disconnections are only traced; no pedal list is kept here.
            this.traceSource.TraceEvent(TraceEventType.Information, 0, "Foot pedal connected: {0}", device.Id);
        }

        void IFootPedalSubsystemSink.DeviceDisconnected(Device device)
        {
            this.traceSource.TraceEvent(TraceEventType.Information, 0, "Foot pedal disconnected: {0}", device.Id);
            // A held pedal of a removed device no longer repeats.
            this.footPedalHoldingCancellationTokenSource?.Cancel();
        }

        void IFootPedalSubsystemSink.DeviceEnumerationError(Exception exc)
        {
            this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while finding foot pedals: {0}", exc);
            this.analyticsSubsystem.TrackException(exc);
        }

        void IFootPedalSubsystemSink.DeviceError(Device device, Exception exc)
        {
            // device is read with ?. because an error may be reported without a device.
            this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred on foot pedal {0}: {1}", device?.Id, exc);
            this.analyticsSubsystem.TrackException(exc);
        }

        /// <summary>
        /// Pedal reports arrive on the device's reading thread, so they are handed to the
        /// dispatcher.
        /// </summary>
        void IFootPedalSubsystemSink.PressedButton(Device device, string button)
        {
            // InvokeAsync is not awaited. Because a press and its release are queued at the same
            // priority, the release is handled after its press.
            this.Dispatcher.InvokeAsync(() => this.OnFootPedalPressed(device.Id, button));
        }

        void IFootPedalSubsystemSink.ReleasedButton(Device device, string button)
        {
            this.Dispatcher.InvokeAsync(() => this.OnFootPedalReleased(device.Id, button));
        }

        /// <summary>
        /// The procedure each pedal action runs: its press, what repeats every 500 ms while the
        /// pedal is held, and its release.
        /// </summary>
        private static FootPedalProcedure GetFootPedalProcedure(FootPedalAction action)
        {
            // The arguments are press, repeat, release and whether a repeat cancels the release,
            // in the order OnFootPedalPressed and OnFootPedalReleased read them back. For example,
            // HoldPlay plays on press and pauses on release. Rewind rewinds on press and again
            // every 500 ms while the pedal is held.
            switch (action)
            {
                case FootPedalAction.HoldPlay: return new FootPedalProcedure(RecordingFunction.Play, null, RecordingFunction.Pause, false);
                case FootPedalAction.TogglePlay: return new FootPedalProcedure(RecordingFunction.TogglePlayback, null, null, false);
                case FootPedalAction.HoldRecord: return new FootPedalProcedure(RecordingFunction.Record, null, RecordingFunction.Pause, false);
                case FootPedalAction.ToggleRecord: return new FootPedalProcedure(RecordingFunction.ToggleRecording, null, null, false);
                case FootPedalAction.Rewind: return new FootPedalProcedure(RecordingFunction.Rewind, RecordingFunction.Rewind, null, false);
                case FootPedalAction.Forward: return new FootPedalProcedure(RecordingFunction.FastFoward, RecordingFunction.FastFoward, null, false);
                case FootPedalAction.ToggleStat: return new FootPedalProcedure(RecordingFunction.ToggleStat, null, null, false);
                case FootPedalAction.JumpToStart: return new FootPedalProcedure(RecordingFunction.JumpToStart, null, null, false);
                case FootPedalAction.JumpToEnd: return new FootPedalProcedure(RecordingFunction.JumpToEnd, null, null, false);
                case FootPedalAction.NewDictation: return new FootPedalProcedure(RecordingFunction.NewDictation, null, null, false);
                case FootPedalAction.CompleteDictation: return new FootPedalProcedure(RecordingFunction.Complete, null, null, false);
                case FootPedalAction.CompleteOrNewDictation: return new FootPedalProcedure(RecordingFunction.CompleteOrNewDictation, null, null, false);
                // A tap toggles playback; holding rewinds instead.
                case FootPedalAction.TogglePlayHoldRewind: return new FootPedalProcedure(null, RecordingFunction.Rewind, RecordingFunction.TogglePlayback, true);
                // An action without a case gets no procedure, so the press and release handlers do
                // nothing for it.
                default: return null;
            }
        }

        /// <summary>
        /// Reset on every press and set when the first repeat fires. The release handler reads it
        /// for TogglePlayHoldRewind. For a 300 ms tap no repeat fires, so the flag stays false and
        /// the release toggles playback. For a 1.2 s hold, repeats fire at about 500 and 1000 ms,
        /// so the flag is true and the release is skipped.
        /// </summary>
        private bool footPedalRepeated;

        private void OnFootPedalPressed(string deviceId, string buttonId)
        {
            // The trace Start and Stop wrap every path, including the early returns.
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(OnFootPedalPressed));
            try
            {
                // While the options are open, the pressed pedal is shown, and a pedal not yet
                // listed is added so it can be given an action.
                var pedals = this.optionsViewModel?.FootPedalSettings?.Pedals;
                if (pedals != null)
                {
                    // A pedal is identified by both its device id and its button id, so the same
                    // button on two devices appears as two pedals.
                    var pedal = pedals.FirstOrDefault(i => i.DeviceId == deviceId && i.ButtonId == buttonId);
                    if (pedal == null)
                    {
                        pedal = new FootPedalOperationViewModel
                        {
                            DeviceId = deviceId,
                            ButtonId = buttonId,
                            Label = (pedals.Count + 1).ToString(),
                            Choices = this.optionsViewModel.FootPedalChoices,
                            SetChanged = new ActionCommand(this.OnFootPedalOperationChanged)
                        };
                        // The ClearOperation lambda captures this copy, so clearing always acts on
                        // the pedal created here.
                        var newPedal = pedal;
                        pedal.ClearOperation = new ActionCommand(() => newPedal.SelectedChoice = null);
                        pedals.Add(pedal);
                    }
                    // The indicator stays lit until the release handler finds the same pedal and
                    // turns it off.
                    pedal.ButtonIndicatorVisibility = true;
                }

                // The mapping is read from preferences.FootPedalSettings, not from the options
                // view model's pedal list. If several mappings match, the first one wins, and a
                // missing settings object yields no action.
                var action = this.preferences.FootPedalSettings?.DeviceButtonMappings?.FirstOrDefault(i => i.DeviceId == deviceId && i.ButtonId == buttonId)?.Action;
                var procedure = action.HasValue ? GetFootPedalProcedure(action.Value) : null;
                var recordingController = this.recordingControllerViewModel;
                // The options indicator has already been updated at this point, so an unmapped
                // pedal still lights up in the options.
                if (procedure == null || recordingController == null)
                {
                    return;
                }

                // Only a NewDictation press is redirected when there is no session. Other presses
                // without a session go to ExecuteRecordingFunction.
                if (procedure.Press == RecordingFunction.NewDictation && recordingController.CurrentSession == null)
                {
                    // Without a session a new dictation starts with a login, as from the menu.
                    this.Dispatcher.InvokeAsync(async () => await this.StartDictationAsync(createNew: true));
                    return;
                }

                if (procedure.Press.HasValue)
                {
                    // Procedures with a null Press, such as TogglePlayHoldRewind, do nothing on
                    // press and act only through the repeat and the release.
                    this.ExecuteRecordingFunction(procedure.Press.Value, recordingController, null);
                }

                // The flag is reset even for procedures without a repeat, so a release never sees
                // a value left over from an earlier hold.
                this.footPedalRepeated = false;
                if (procedure.Repeat.HasValue)
                {
                    var repeat = procedure.Repeat.Value;
                    var cts = new CancellationTokenSource();
                    // Any running hold is cancelled first, so at most one repeat loop runs. A
                    // second pedal held down takes over the repeating.
                    this.footPedalHoldingCancellationTokenSource?.Cancel();
                    this.footPedalHoldingCancellationTokenSource = cts;
                    // The loop runs on the dispatcher, and the awaited delay yields between
                    // repeats, so the UI keeps handling input, including the release.
                    this.Dispatcher.InvokeAsync(async () =>
                    {
                        // The loop watches its own captured source, not the field, so a later
                        // press that replaces the field doesn't stop a newer loop by mistake.
                        while (!cts.IsCancellationRequested)
                        {
                            await Task.Delay(500);
                            // The release may cancel the source during the delay. Checking again
                            // here stops one last repeat after the pedal is let go. For a release
                            // at 1200 ms, the wake at 1500 ms breaks without repeating.
                            if (cts.IsCancellationRequested)
                            {
                                break;
                            }

                            this.footPedalRepeated = true;
                            // The recording controller was captured at press time, so repeats keep
                            // acting on that view model.
                            this.ExecuteRecordingFunction(repeat, recordingController, null);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only traced. A failing pedal action shows nothing to the user and
                // doesn't reach the dispatcher.
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(OnFootPedalPressed)}: {ex}");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void OnFootPedalReleased(string deviceId, string buttonId)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(OnFootPedalReleased));
            try
            {
                // Any release stops the running repeat loop, whichever pedal started it.
                this.footPedalHoldingCancellationTokenSource?.Cancel();

                var pedal = this.optionsViewModel?.FootPedalSettings?.Pedals?.FirstOrDefault(i => i.DeviceId == deviceId && i.ButtonId == buttonId);
                if (pedal != null)
                {
                    pedal.ButtonIndicatorVisibility = false;
                }

                // The mapping is looked up again at release, from the same preferences as the
                // press.
                var action = this.preferences.FootPedalSettings?.DeviceButtonMappings?.FirstOrDefault(i => i.DeviceId == deviceId && i.ButtonId == buttonId)?.Action;
                var procedure = action.HasValue ? GetFootPedalProcedure(action.Value) : null;
                var recordingController = this.recordingControllerViewModel;
                // Procedures without a Release function end at this point.
                if (procedure?.Release == null || recordingController == null)
                {
                    return;
                }

                // RepeatCancelsRelease is true only for TogglePlayHoldRewind, so for that action a
                // hold that has already repeated doesn't toggle playback on release.
                if (procedure.RepeatCancelsRelease && this.footPedalRepeated)
                {
                    return;
                }

                this.ExecuteRecordingFunction(procedure.Release.Value, recordingController, null);
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(OnFootPedalReleased)}: {ex}");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// A pedal action picked or cleared in the options marks the options as changed.
        /// </summary>
        private void OnFootPedalOperationChanged()
        {
            // Pedal choices are kept in the options view model. Marking it changed leaves saving
            // to the options' own save path.
            this.optionsViewModel.HasChanged = true;
        }

        private void OnFootPedalOperationChanged(FootPedalAction action)
        {
            // The chosen action is not needed; any change to a pedal's action marks the options as
            // changed in the same way.
            this.OnFootPedalOperationChanged();
        }

        #endregion

        #region IJobSubsystemListener

        /// <summary>
        /// The dictation becomes the current one of the recording screen, with its recording
        /// loaded and its fields, prompt and templates set for the session.
        /// </summary>
        async Task IJobSubsystemListener.OnDictationActivatingAsync(RecordedDictationViewModel dictation, Operation operation, CancellationToken cancellationToken)
        {
            // There is no null check here, unlike the player callbacks, so activation needs the
            // recording controller view model to exist.
            var recordingController = this.recordingControllerViewModel;
            // The controller is reset before the new dictation is set, so nothing from the
            // previous dictation carries over.
            recordingController.Initialize();
            recordingController.CurrentDictation = dictation;

            // recordedFile stays null when the dictation has no file name or its file doesn't
            // exist yet. The player then gets null audio.
            WaveFile recordedFile = null;
            var fileName = dictation.FileName;
            if (fileName != null && File.Exists(fileName))
            {
                // A crypto provider is created for each file and disposed once the stream has been
                // read.
                using (var crypto = this.deviceUploadEncryptionSink.CreateCryptoProvider(fileName))
                {
                    // The WaveFile is built inside the callback, while LoadDictationStreamAsync
                    // still has the package stream open.
                    await PackageFiles.LoadDictationStreamAsync(fileName, crypto, async stream => recordedFile = new WaveFile(await stream.ToMemoryStreamAsync()));
                }
            }
            // A cancellation during loading surfaces here, after CurrentDictation is set but
            // before the player and the session fields are touched.
            cancellationToken.ThrowIfCancellationRequested();
            this.audioPlayerSubsystem.LoadAudio(recordedFile, operation);
            // HasData needs loaded audio, an incomplete dictation and a positive length. For
            // example, an open 00:00:12 recording gives true, while a completed dictation gives
            // false even with audio.
            recordingController.HasData = recordedFile != null && !dictation.IsRecordingComplete && dictation.DictationLength > TimeSpan.Zero;

            // The session-dependent fields are set after the audio is loaded, and the selections
            // are shown only after that.
            await this.OnSessionChangeAsync(recordingController, dictation, null, operation);
            App.ShowDictationSelections(recordingController, dictation);
        }

        async Task IJobSubsystemListener.OnDictationActivatedAsync(RecordedDictationViewModel dictation)
        {
            var recordingController = this.recordingControllerViewModel;
            // IsDictationLoaded is set only once activation has finished, and focus moves to the
            // first recording field after it.
            recordingController.IsDictationLoaded = true;
            await this.FocusInitialRecordingFieldAsync(recordingController);
        }

        Task IJobSubsystemListener.OnDictationDeactivatingAsync(RecordedDictationViewModel dictation, Operation operation)
        {
            // The audio is unloaded with the deactivating operation before the view model is
            // cleared in the deactivated step.
            this.audioPlayerSubsystem.UnloadAudio(operation);
            this.DestructDemographicsPanel();
            return Task.CompletedTask;
        }

        Task IJobSubsystemListener.OnDictationDeactivatedAsync(RecordedDictationViewModel dictation)
        {
            var recordingController = this.recordingControllerViewModel;
            // The fields are cleared first and Initialize runs last, so the reset starts from an
            // empty dictation.
            recordingController.IsDictationLoaded = false;
            recordingController.CurrentDictation = null;
            recordingController.Transcriptions = null;
            recordingController.DictationTemplates = null;
            recordingController.DocumentTemplates = null;
            recordingController.Initialize();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Another dictation may start only while none is open.
        /// </summary>
        Task<bool> IJobSubsystemListener.IsReadyForDictationAsync()
        {
            // A missing view model counts as ready, because ?. makes the comparison null == null,
            // which is true.
            return Task.FromResult(this.recordingControllerViewModel?.CurrentDictation == null);
        }

        Task IJobSubsystemListener.OnReadyForDictationAsync()
        {
            return Task.CompletedTask;
        }

        #endregion

        #region IOperationSubsystemSink

        Task IOperationSubsystemSink.StartingOperationAsync(OperationSubsystem operationSubsystem, Operation operation)
        {
            // The operation callbacks only trace the description and status; they don't change
            // operation flow.
            this.traceSource.TraceEvent(TraceEventType.Information, 0, "Operation started: {0}", operation.Description);
            return Task.CompletedTask;
        }

        void IOperationSubsystemSink.UpdatedOperationStatus(OperationSubsystem operationSubsystem, Operation operation, string status)
        {
            this.traceSource.TraceEvent(TraceEventType.Information, 0, "Operation {0}: {1}", operation.Description, status);
        }

        Task IOperationSubsystemSink.CompletingOperationAsync(OperationSubsystem operationSubsystem, Operation operation)
        {
            this.traceSource.TraceEvent(TraceEventType.Information, 0, "Operation completed: {0}", operation.Description);
            return Task.CompletedTask;
        }

        #endregion

        #region IPACSSubsystemListenerSink

        /// <summary>
        /// A message loads at once when no dictation is open. Otherwise the action set for the
        /// PACS connection decides: Hold puts the open dictation aside, Prompt asks what to do with
        /// it, and Reject and Queue leave it open and the message unloaded (queued files are taken
        /// up again when the dictation closes).
        /// </summary>
        async Task<bool> IPACSSubsystemListenerSink.ShouldLoadPACSMessageAsync(PACSMessage message, Operation operation)
        {
            var recordingController = this.recordingControllerViewModel;
            if (recordingController?.CurrentDictation == null)
            {
                return true;
            }

            var settings = this.preferences.PACSSettings;
            // An XML connection uses DefaultPACSXmlAction, which defaults to Queue. Any other type
            // uses DefaultPACSPortAction, which defaults to Prompt. With no settings at all, the
            // comparison is false and the port default gives Prompt.
            var action = settings?.PACSCommunicationType == PACSCommunicationTypes.XML
                ? settings.DefaultPACSXmlAction ?? PACSActionTypes.Queue
                : settings?.DefaultPACSPortAction ?? PACSActionTypes.Prompt;
            switch (action)
            {
                case PACSActionTypes.Hold:
                    // The open dictation is suspended first, and only then is the message allowed
                    // to load.
                    await this.SuspendActiveDictationAsync(recordingController, operation);
                    return true;
                case PACSActionTypes.Reject:
                case PACSActionTypes.Queue:
                    return false;
                default:
                    await this.UnfinishedDictationRequestAsync(recordingController, "A PACS dictation was received while this dictation is open.", true, false, null, null, operation);
                    // The message loads only if the user's answer left no dictation open.
                    return recordingController.CurrentDictation == null;
            }
        }

        void IPACSSubsystemListenerSink.OnPACSPreferencesChangedFailed()
        {
            this.DisplayMessage("An error occurred while updating the PACS settings.", "PACS Error", MessageBoxImage.Error);
        }

        #endregion

        #region INetworkSubsystemListener

        void INetworkSubsystemListener.NetworkStatusChanged(InternetStatus status)
        {
            // A status change that arrives while homeViewModel is null is not stored anywhere
            // here.
            if (this.homeViewModel != null)
            {
                this.homeViewModel.ConnectionStatus = status;
            }
        }

        #endregion

        #region IHomeControllerSink

        /// <summary>
        /// The archive and the uploads of the chosen user (all users when none is chosen) between
        /// the two dates.
        /// </summary>
        async Task IHomeControllerSink.OnSearchDictationsAsync(DictationLogViewModel dictationLog)
        {
            await this.LoadDictationLogAsync(dictationLog);
        }

        void IHomeControllerSink.OnLoadDictationUsers(DictationLogViewModel dictationLog)
        {
            var users = dictationLog.UserSession?.User?.AvailableUsers;
            // A missing session, user or user list gives an empty collection, so the log's Users
            // is never left null.
            dictationLog.Users = users != null ? new ObservableCollection<UserViewModel>(users) : new ObservableCollection<UserViewModel>();
        }

        void IHomeControllerSink.OnPrintDictations(DictationLogViewModel dictationLog)
        {
            try
            {
                var session = dictationLog.UserSession;
                // A null DisplayDetailedInformation counts as false, which prints the short form.
                this.OnPrintDictations(dictationLog.Dictations, "Dictation Log", session, dictationLog.DisplayDetailedInformation == true, false);
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while printing dictations: {0}", ex);
                this.analyticsSubsystem.TrackException(ex);
                this.OnPrintDictationsFailed();
            }
        }

        void IHomeControllerSink.OnUploadDictations(DictationLogViewModel dictationLog)
        {
            // This is the same call the tray menu's upload command makes.
            this.uploadManagement.InitiateUploads();
        }

        /// <summary>
        /// Asks for contact details and sends the selected dictation with them to support.
        /// </summary>
        async void IHomeControllerSink.OnSendDictationToSupport(DictationLogViewModel dictationLog)
        {
            // Because this method is async void, no caller can observe its exceptions. The catch
            // below is where every failure, including those after the await, is handled.
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(IHomeControllerSink.OnSendDictationToSupport));
            try
            {
                // Each missing precondition throws into the catch, so the user gets the
                // support-error message instead of a silent stop.
                var session = dictationLog.UserSession ?? throw new InvalidOperationException("User is not logged in.");
                var dictation = dictationLog.SelectedDictation ?? throw new InvalidOperationException("No dictation selected.");
                var ticketsURL = this.databaseSubsystem.GetLogin(session)?.TicketsURL ?? throw new InvalidOperationException("TicketsURL is null");

                var contactViewModel = new ContactViewModel();
                var window = new ContactWindow
                {
                    ContactViewModel = contactViewModel,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = this.homeWindow
                };
                // submitted is set only by the Submitted handler. Closing the window any other way
                // sends nothing.
                var submitted = false;
                contactViewModel.Submitted = (sender, e) =>
                {
                    submitted = true;
                    window.Close();
                };
                window.ShowDialog();

                if (submitted)
                {
                    // The dictation's FilePath is sent together with the contact details and the
                    // login's tickets URL.
                    await this.ticketSubsystem.SendDictationToSupportAsync(session, dictation.FilePath, contactViewModel, ticketsURL);
                }
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while sending the dictation to support: {0}", ex);
                this.analyticsSubsystem.TrackException(ex);
                this.DisplayMessage("An error occurred while sending the dictation to support.", "Support Error", MessageBoxImage.Error);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Saves the audio of the selected dictation as a file the user chooses.
        /// </summary>
        async Task IHomeControllerSink.OnSaveDictationAsync(DictationLogViewModel dictationLog)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(IHomeControllerSink.OnSaveDictationAsync));
            try
            {
                var dictation = dictationLog.SelectedDictation;
                // With nothing selected, or no file path, nothing is asked or written.
                if (dictation?.FilePath == null)
                {
                    return;
                }

                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    FileName = Path.ChangeExtension(Path.GetFileName(dictation.FilePath), ".wav"),
                    Filter = "WAV files|*.wav"
                };
                // A null or false dialog result counts as cancelled.
                if (saveFileDialog.ShowDialog().GetValueOrDefault())
                {
                    using (var crypto = this.deviceUploadEncryptionSink.CreateCryptoProvider(dictation.FilePath))
                    {
                        // The file is decrypted with the crypto provider and its dictation stream
                        // is copied into the chosen file. There is no catch here, so errors reach
                        // the caller.
                        await PackageFiles.LoadDictationStreamAsync(dictation.FilePath, crypto, async stream =>
                        {
                            // FileMode.Create replaces an existing file of the same name.
                            using (var fileStream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write))
                            {
                                await stream.CopyToAsync(fileStream);
                            }
                        });
                    }
                }
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        Task IHomeControllerSink.OnSaveOptionsAsync(OptionsViewModel options, Operation operation)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(IHomeControllerSink.OnSaveOptionsAsync));
            try
            {
                // Saving is synchronous. Because this method isn't async, an exception is thrown
                // directly to the caller rather than returned as a faulted task.
                this.SaveOptionsToPreferences(options, operation);
                return Task.CompletedTask;
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Edits are discarded by filling the options from the preferences again.
        /// </summary>
        public Task OnCancelOptionsAsync(OptionsViewModel options)
        {
            this.PopulateOptionsFromPreferences(options);
            return Task.CompletedTask;
        }

        async Task IHomeControllerSink.OnSelectedOptionsTypeChangedAsync(OptionsViewModel options)
        {
            // Every change of options page is tracked. The account information is fetched again
            // each time its page is selected.
            this.TrackHomeWindowPageTab();
            if (options.SelectedOptionsValue == OptionTypes.MyAccountInformation)
            {
                await this.PopulateMyAccountInformationAsync(options.MyAccountInformation);
            }
        }

        /// <summary>
        /// Removes the sent dictations of this workstation and the dictation log, after asking.
        /// </summary>
        async Task IHomeControllerSink.OnDeleteDictationsAsync(HomeControllerViewModel homeController)
        {
            // Any answer other than Yes, including closing the box, leaves everything in place.
            if (MessageBox.Show(this.GetActiveWindow(), "All sent dictations and the dictation log will be removed. Are you sure you want to do this?", "Remove Sent Dictations", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                return;
            }

            var operation = new Operation { Description = "Remove Sent Dictations", ShouldWaitWhenBusy = true };
            // The purge and the log reload run in one operation, so the log is rebuilt from the
            // emptied archive before the operation completes.
            await this.operationSubsystem.ExecuteAsync(operation, async op =>
            {
                await this.archiveManagement.PurgeArchiveAsync();
                await this.LoadDictationLogAsync(homeController.DictationLog);
            });
        }

        void IHomeControllerSink.OnOptionsChangeFailed(Exception e)
        {
            this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while changing options: {0}", e);
            this.analyticsSubsystem.TrackException(e);
            this.DisplayMessage("An error occurred while changing options.", "Options Error", MessageBoxImage.Error);
        }

        /// <summary>
        /// Prompts for the text of the "Text" file-name option and sets it on the security settings;
        /// a blank answer leaves the option where it is.
        /// </summary>
        void IHomeControllerSink.OnGetCustomFileNameOptionText(SecuritySettingsViewModel securitySettings)
        {
            var prompt = new PromptForInputViewModel { Title = "File Name Text", HeaderText = "Enter the text to include in the file name:" };
            // The prompt window is modal, so Input is read only after it has closed.
            new PromptForInputWindow { PromptForInputViewModel = prompt, Owner = this.GetActiveWindow() }.ShowDialog();
            securitySettings.CustomFileNameTextOptionText = prompt.Input;
        }

        Task IHomeControllerSink.OnUploadFilesAsync()
        {
            return this.StartFileUploadsAsync();
        }

        Task IHomeControllerSink.OnRecordDictationAsync()
        {
            return this.StartDictationAsync(createNew: true);
        }

        void IHomeControllerSink.OnUpdateHomeFailed(Exception e)
        {
            this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while updating the window: {0}", e);
            this.analyticsSubsystem.TrackException(e);
            this.OnUpdateWindowFailed();
        }

        void IHomeControllerSink.OnGetUserFavorites(MyFavoritesViewModel myFavorites)
        {
            this.PopulateMyFavoritesFromPreferences(myFavorites);
        }

        async Task IHomeControllerSink.OnConfigureDeviceAsync(DeviceViewModel device)
        {
            await this.deviceManagement.ReconfigureDeviceAsync(device);
        }

        void IHomeControllerSink.OnIgnoreDevice(DeviceViewModel device)
        {
            this.deviceManagement.IgnoreDevice(device);
        }

        void IHomeControllerSink.OnUnignoreDevice(DeviceViewModel device)
        {
            this.deviceManagement.UnignoreDevice(device);
        }

        /// <summary>
        /// Opens the device's drive in the Windows Explorer.
        /// </summary>
        void IHomeControllerSink.OnExploreDevice(DeviceViewModel device)
        {
            try
            {
                // The event is tracked before the drive is checked, so failed attempts are counted
                // too.
                this.analyticsSubsystem.TrackEvent(Subsystems.Analytics.AnalyticsEvents.Action, Subsystems.Analytics.AnalyticsPropertyKeys.CommandAction, Subsystems.Analytics.AnalyticsLabels.ExploreDevice);
                // Only the first drive letter is opened. A device without drives throws into the
                // catch, which shows the device error.
                var driveLetter = device.DriveLetters?.FirstOrDefault() ?? throw new InvalidOperationException("The device has no drive.");
                Process.Start(driveLetter);
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while opening the device: {0}", ex);
                this.DisplayMessage("An error occurred while opening the device.", "Device Error", MessageBoxImage.Error);
            }
        }

        void IHomeControllerSink.OnRemoveLogin(LoginCredentialsViewModel loginCredentials)
        {
            this.preferences.RemoveRememberedLogin(loginCredentials.UserId);
            if (this.switchUserViewModel != null)
            {
                // The remembered logins are reloaded after the removal, so the switch-user list no
                // longer shows the removed login.
                this.switchUserViewModel.RememberedUsers = new ObservableCollection<LoginCredentialsViewModel>(this.OnGetRememberedLogins());
            }
        }

        void IHomeControllerSink.OnSaveDictationFailed(Exception e)
        {
            this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while saving the dictation: {0}", e);
            this.analyticsSubsystem.TrackException(e);
            // Failures are traced and sent to analytics before the shared save-failure message is
            // shown.
            this.OnSaveDictationFailed();
        }

        void IHomeControllerSink.OnUpdateDictationLogFailed(Exception e)
        {
            this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while updating the dictation log: {0}", e);
            this.analyticsSubsystem.TrackException(e);
            this.OnLoadDictationLogFailed();
        }

        Task IHomeControllerSink.OnUpdateEmailAsync(MyAccountInformationViewModel myAccountInformationViewModel, CancellationToken cancellationToken)
        {
            return this.UpdateEmailAsync(myAccountInformationViewModel);
        }

        /// <summary>
        /// An unverified email is pointed out to the user, who can have the verification sent
        /// again from the account page.
        /// </summary>
        Task IHomeControllerSink.OnUnverifiedEmailNotificationAsync(MyAccountInformationViewModel myAccountInformationViewModel, CancellationToken cancellationToken)
        {
            // Only an explicit true shows the window; false or null go on without it.
            if (myAccountInformationViewModel.IsEmailNotVerified == true)
            {
                var window = new Windows.Home.UnverifiedEmailNotificationWindow
                {
                    MyAccountInformationViewModel = myAccountInformationViewModel,
                    Owner = this.homeWindow
                };
                window.ShowDialog();
            }
            return Task.CompletedTask;
        }

        #endregion

        #region Dictation Log

        /// <summary>
        /// Fills the log with the archived and uploading dictations of the chosen user, or of all
        /// users of the session, between the dates of the log.
        /// </summary>
        private Task LoadDictationLogAsync(DictationLogViewModel dictationLog)
        {
            var session = dictationLog.UserSession;
            // Without a session the log is emptied rather than left showing another user's
            // dictations.
            if (session == null)
            {
                dictationLog.Dictations = new ObservableCollection<DictationLogItemViewModel>();
                return Task.CompletedTask;
            }

            // With no user chosen, the search uses the session's user together with its available
            // users. Choosing a user restricts the search to that user alone.
            var user = dictationLog.SelectedUser ?? session.User;
            var includeAvailableUsers = dictationLog.SelectedUser == null;
            // Archived dictations are filtered by the log's dates, but uploading dictations are
            // listed whatever their date. The combined list is sorted newest first.
            var dictations = this.cacheManagement.FindArchivedDictations(dictationLog.StartDate, dictationLog.EndDate, user, null, includeAvailableUsers)
                .Concat(this.cacheManagement.FindUploadingDictations(user, null, includeAvailableUsers))
                .Select(i => ViewModelFactory.Create(i, this.cacheManagement, session))
                .OrderByDescending(i => i.DateDictated);
            dictationLog.Dictations = new ObservableCollection<DictationLogItemViewModel>(dictations);
            return Task.CompletedTask;
        }

        /// <summary>
        /// An uploaded dictation now stands in the archive under its new file name.
        /// </summary>
        private void UpdateDictationLogFileStatus(DictationLogViewModel dictationLog, string uploadFileName, string archiveFileName)
        {
            // The upload name is the only link to the row, so without it nothing can be matched.
            if (uploadFileName == null)
            {
                return;
            }

            var item = dictationLog.Dictations?.FirstOrDefault(i => i.FilePath == uploadFileName);
            if (item == null)
            {
                return;
            }

            // The row is replaced at its own index, so the list keeps its order and isn't sorted
            // again.
            var index = dictationLog.Dictations.IndexOf(item);
            var archivedDictation = archiveFileName != null ? this.cacheManagement.GetArchivedDictation(archiveFileName) : null;
            // If the archive entry can't be found, the row keeps showing its upload state.
            if (archivedDictation != null)
            {
                dictationLog.Dictations[index] = ViewModelFactory.Create(archivedDictation, this.cacheManagement, dictationLog.UserSession);
            }
        }

        #endregion
    }
}
