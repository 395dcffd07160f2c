/*
 * Manages the compact recording window from inside the application class. Loading the window turns
 * tray notifications off and starts a new dictation when there is a session but no current
 * dictation. When the compact window is preferred, the first close attempt is cancelled and handed
 * to a queued operation that asks whether recording may end. Only a positive answer sets a flag
 * and closes the window for real. On close, notifications come back on, the bounds may be saved to
 * preferences, and the handlers are detached. A helper also strips archived dictations from a
 * collection by file path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using Solridex.DataFlow;
using Solridex.FootPedals;
using Solridex.InSync.Common;
using Solridex.InSync.Packages;
using Solridex.InSync.Recording;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.DeviceManagement;
using Solridex.InSync.Subsystems.FootPedals;
using Solridex.InSync.Subsystems.Home;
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
using Solridex.InSync.Windows.Versions.ViewModels;
using Solridex.WpfDockLibrary;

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
        ISessionListenerSink,
        IUploadListenerSink,
        IUploadManagementSink, 
        IMicrophoneManagementSubsystemListenerSink,
        IPreferencesSink, 
        ISystemTrayManagementSink,
        ITicketSubsystemSink, 
        IVersionSubsystemSink,
        IWindowsHookSink
    {
        /// <summary>
        /// Set to true only after the closing operation says the window may close, so the repeated
        /// Closing event goes through instead of being cancelled again.
        /// </summary>
        private bool isReadyToClose;

        private async Task CloseFunctionAsync()
        {
            try
            {
                var closingOp = new Operation
                {
                    Description = "Closing Window",
                    ShouldWaitWhenBusy = true
                };

                // The readiness check runs inside the operation subsystem as a "Closing Window"
                // operation; a false result keeps the window open.
                var result = await operationSubsystem.ExecuteAsync(
                    closingOp,
                    op => IsRecordingWindowReadyToCloseAsync(recordingControllerViewModel, closingOp));

                if (!result)
                {
                    // Closing turned automatic new dictation off before asking; when the close is
                    // refused it is turned back on so compact mode behaves as before.
                    recordingControllerViewModel.DisableAutomaticNewDictationInCompactMode = false;
                    return;
                }

                // This must be set before calling Close, because Close raises Closing again and
                // this flag is what lets that second pass skip the cancellation.
                isReadyToClose = true;
                recordingCompactWindow.Close();
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Exception in {0}: {1}",
                    nameof(CloseFunctionAsync),
                    ex);
            }
        }

        /// <summary>
        /// This is async void, so every exception must be caught here. A dictation is only added
        /// when none is current and a session exists; either missing value returns early.
        /// </summary>
        private async void AddNewDictationIfAllowedAsync()
        {
            try
            {
                var currentDictation = recordingControllerViewModel.CurrentDictation;
                if (currentDictation != null) return;

                var session = recordingControllerViewModel.CurrentSession;
                if (session == null) return;

                await AddNewDictationAsync();
            }
            catch (Exception ex)
            {
                // The log names the Loaded handler because this method runs as that handler's
                // work.
                traceSource.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Exception in {0}: {1}",
                    nameof(RecordingCompactWindow_Loaded),
                    ex);
            }
            finally
            {
                // Runs on every path, including early returns and failures, so the recording
                // control always gets a queued focus request.
                Dispatcher.InvokeAsync(OnRecordingControlRequestFocus);
            }
        }

        private async void RecordingCompactWindow_Closing(
            object sender,
            CancelEventArgs e)
        {
            try
            {
                // Turned off first so no automatic dictation starts while the close is being
                // decided; CloseFunctionAsync turns it back on if the close is refused.
                recordingControllerViewModel.DisableAutomaticNewDictationInCompactMode = true;
                if (preferences.UseCompactRecordingWindow && 
                    !isReadyToClose)
                {
                    // Cancel is set before any await, while the event is still being handled; the
                    // actual close attempt is queued on the dispatcher.
                    e.Cancel = true;
                    Dispatcher.InvokeAsync(CloseFunctionAsync);
                    return;
                }

                var windowPosition = 
                    DockWindowFactory
                        .GetDockWindowPosition(recordingCompactWindow);
                
                // The window is unregistered from the dock library only when that library reports
                // a position for it.
                if (windowPosition != null)
                {
                    await DockWindowFactory.UnregisterDockWindowAsync(recordingCompactWindow);
                }

                e.Cancel = false;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Exception in {0}: {1}",
                    nameof(RecordingCompactWindow_Closing),
                    ex);
            }
        }

        private void RecordingCompactWindow_Closed(
            object sender,
            EventArgs e)
        {
            try
            {
                // Undoes the Loaded handler, which turned notifications off while the compact
                // window was shown.
                systemTrayManagement.NotificationsEnabled = true;
                
                // The bounds are saved only when this flag is set, for example Left 100, Top 50,
                // Width 300, Height 120 becomes a Rect with those four values.
                if (useRecordingScreenPosition)
                {
                    var recordingScreenPosition = 
                        new Rect(
                            recordingCompactWindow.Left, 
                            recordingCompactWindow.Top, 
                            recordingCompactWindow.Width, 
                            recordingCompactWindow.Height);

                    preferences.CompactRecordingScreenDimensions = recordingScreenPosition;
                }

                // The three handlers are detached and the field cleared, so this class no longer
                // holds the closed window.
                recordingCompactWindow.Loaded -= RecordingCompactWindow_Loaded;
                recordingCompactWindow.Closing -= RecordingCompactWindow_Closing;
                recordingCompactWindow.Closed -= RecordingCompactWindow_Closed;
                recordingCompactWindow = null;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Exception in {0}: {1}",
                    nameof(RecordingCompactWindow_Closed),
                    ex);
                analyticsSubsystem.TrackException(ex);
            }
        }

        private void RecordingCompactWindow_Loaded(
            object sender, 
            RoutedEventArgs e)
        {
            try
            {
                // Tray notifications stay off for as long as the compact window is open.
                this.systemTrayManagement.NotificationsEnabled = false;
                // The result is not awaited; the called async void method handles its own errors.
                this.AddNewDictationIfAllowedAsync();
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Exception in {0}: {1}",
                    nameof(RecordingCompactWindow_Loaded),
                    ex);
            }
        }

        /// <summary>
        /// Removes from destination every item whose FilePath is non-null and equals one of the
        /// archived paths. For example, with paths a, b and null and archived set {b}, only the b
        /// item is removed.
        /// </summary>
        private void FilterOutArchivedDictations(
            IEnumerable<string> archivedDictationFiles,
            ICollection<InSyncDictationInfo> destination)
        {
            // Items with a null FilePath never count as archived.
            bool IsArchived(InSyncDictationInfo i)
            {
                return
                    archivedDictationFiles.Any(j =>
                        i.FilePath != null && i.FilePath == j);
            }

            var archivedTask =
                destination.FirstOrDefault(i => IsArchived(i));

            // The search starts again from the beginning after each removal rather than removing
            // inside a foreach, which would change the collection during enumeration.
            while (archivedTask != null)
            {
                destination.Remove(archivedTask);
                archivedTask = destination.FirstOrDefault(i => IsArchived(i));
            }
        }

        /// <summary>
        /// When true, the Closed handler writes the window's position and size to
        /// preferences.CompactRecordingScreenDimensions.
        /// </summary>
        private bool useRecordingScreenPosition;
    }
}
