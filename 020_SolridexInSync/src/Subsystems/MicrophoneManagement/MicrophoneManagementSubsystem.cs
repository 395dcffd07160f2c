/*
 * Tracks the dictation microphones that are connected across three device manager families,
 * forwards their events to registered sinks, and keeps each device's status indicator in step with
 * the audio player. InitializeAsync must run first. It stores the player, preferences and
 * dispatcher, subscribes to the player and preferences, then creates the PowerMic, SpeechMike and
 * RecMic managers one after another, each subscribing this object before it initializes. Manager
 * callbacks update the connectedMicrophones list, translate raw button functions with the current
 * settings, and fan out to sinks. Audio player callbacks set a shared status that is pushed to
 * every connected device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Solridex.InSync.Microphones;
using Solridex.InSync.PowerMic;
using Solridex.InSync.Recording;
using Solridex.InSync.RecMic;
using Solridex.InSync.SpeechMike;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Subsystems.MicrophoneManagement
{
    public class MicrophoneManagementSubsystem : IDisposable, IAudioPlayerSubsystemListenerSink, IMicrophoneManagerListener, IPreferencesListenerSink
    {
        private TraceSource traceSource;
        /// <summary>
        /// HashSet rejects duplicate sinks; every notification iterates a ToList snapshot, so a
        /// sink can add or remove listeners during a callback without breaking the enumeration.
        /// </summary>
        private HashSet<IMicrophoneManagementSubsystemListenerSink> observers = new HashSet<IMicrophoneManagementSubsystemListenerSink>();
        /// <summary>
        /// Holds only managers whose InitializeAsync completed without throwing; these are the ones
        /// Dispose detaches and disposes.
        /// </summary>
        private List<IMicrophoneManager> microphoneManagers;
        /// <summary>
        /// Devices are deduplicated by Id on connect; ConnectedMicrophones exposes this same list
        /// instance, not a copy.
        /// </summary>
        private List<IMicrophone> connectedMicrophones = new List<IMicrophone>();
        /// <summary>
        /// The status last set by an audio player callback or by Dispose; it holds the enum's
        /// default value until the first such call, and newly connected devices receive it.
        /// </summary>
        private MicrophoneStatus microphoneStatus;
        private AudioPlayerSubsystem audioPlayer;
        private PreferencesSubsystem preferences;
        private bool disposed;
        /// <summary>
        /// Both settings objects are replaced by OnMicrophoneSettingsChanged and are read on every
        /// button press or release to translate the device function into a MicrophoneButton.
        /// </summary>
        private PowerMicSettings powerMicSettings;
        private MicrophoneSettings microphoneSettings;
        /// <summary>
        /// Passed on only to RecMicManager.
        /// </summary>
        private Dispatcher notificationDispatcher;

        public MicrophoneManagementSubsystem()
        {
            traceSource = new TraceSource(GetType().FullName);
            microphoneManagers = new List<IMicrophoneManager>();
        }

        /// <summary>
        /// Settings and the dispatcher are stored before any manager starts, because a manager can
        /// raise button events during its own initialization and RecMicManager needs the dispatcher
        /// in its constructor. Each manager initializer catches and logs its own exceptions, so one
        /// failing device family does not stop the later ones.
        /// </summary>
        public async Task InitializeAsync(AudioPlayerSubsystem audioPlayer, PreferencesSubsystem preferences, Dispatcher notificationDispatcher)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(InitializeAsync)}");
            try
            {
                this.audioPlayer = audioPlayer;
                this.audioPlayer.AddListener(this);

                this.preferences = preferences;
                this.preferences.AddListener(this);

                this.powerMicSettings = preferences.PowerMicSettings;
                this.microphoneSettings = preferences.MicrophoneSettings;
                this.notificationDispatcher = notificationDispatcher;

                // Awaited in sequence, so managers initialize one at a time in this fixed order.
                await InitializePowerMicManagerAsync();
                await InitializeSpeechMikeManagerAsync();
                await InitializeRecMicManagerAsync();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The disposed flag makes repeated calls no-ops. Resetting devices to Ready happens before
        /// the managers are disposed, while the devices are still reachable. audioPlayer and
        /// preferences are dereferenced here, so InitializeAsync must have run first.
        /// </summary>
        public void Dispose()
        {
            if (disposed) return;

            audioPlayer.RemoveListener(this);
            preferences.RemoveListener(this);

            UpdateMicrophoneStatuses(MicrophoneStatus.Ready);

            foreach (var manager in microphoneManagers)
            {
                manager.RemoveListener(this);
                manager.Dispose();
            }

            disposed = true;
        }

        /// <summary>
        /// The explicit Contains check exists so that a duplicate registration is traced as a
        /// warning instead of being silently ignored by HashSet.Add.
        /// </summary>
        public void AddListener(IMicrophoneManagementSubsystemListenerSink sink)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(AddListener)}");
            try
            {
                if (observers.Contains(sink))
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot add listener. It is already in queue.");
                    return;
                }
                observers.Add(sink);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// HashSet.Remove returns false for a sink that was never added; that case is only logged.
        /// </summary>
        public void RemoveListener(IMicrophoneManagementSubsystemListenerSink sink)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(RemoveListener)}");
            try
            {
                if (!observers.Remove(sink))
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot remove listener. It does not exist in queue.");
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        public List<IMicrophone> ConnectedMicrophones => connectedMicrophones;

        /// <summary>
        /// The listener is attached before InitializeAsync so that devices found during
        /// initialization already reach OnMicrophoneConnectedAsync. If initialization throws, the
        /// manager is not added to microphoneManagers.
        /// </summary>
        private async Task InitializePowerMicManagerAsync()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(InitializePowerMicManagerAsync)}");
            try
            {
                var manager = new PowerMicManager();
                manager.AddListener(this);

                await manager.InitializeAsync();
                microphoneManagers.Add(manager);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(InitializePowerMicManagerAsync)}: {ex}");
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Same pattern as the PowerMic initializer: subscribe, initialize, then keep the manager
        /// only on success.
        /// </summary>
        private async Task InitializeSpeechMikeManagerAsync()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(InitializeSpeechMikeManagerAsync)}");
            try
            {
                var speechMikeManager = new SpeechMikeManager();
                speechMikeManager.AddListener(this);

                await speechMikeManager.InitializeAsync();
                microphoneManagers.Add(speechMikeManager);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(InitializeSpeechMikeManagerAsync)}: {ex}");
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Same pattern, but this manager is constructed with the dispatcher stored in
        /// InitializeAsync.
        /// </summary>
        private async Task InitializeRecMicManagerAsync()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(InitializeRecMicManagerAsync)}");
            try
            {
                var manager = new RecMicManager(notificationDispatcher);
                manager.AddListener(this);

                await manager.InitializeAsync();
                microphoneManagers.Add(manager);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(InitializeRecMicManagerAsync)}: {ex}");
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        public MicrophoneStatus GetMicrophoneStatus()
        {
            return microphoneStatus;
        }

        /// <summary>
        /// Stores the status so later-connected devices inherit it, then pushes it to the current
        /// devices; SetMicrophoneStatuses alone pushes without storing.
        /// </summary>
        private void UpdateMicrophoneStatuses(MicrophoneStatus status)
        {
            microphoneStatus = status;
            SetMicrophoneStatuses(status);
        }

        void IAudioPlayerSubsystemListenerSink.OnDurationsChanged(TimeSpan recordingPosition, TimeSpan recordingDuration)
        {
        }

        /// <summary>
        /// Loading audio puts devices in Playing; a failed load or an unload returns them to Ready.
        /// </summary>
        void IAudioPlayerSubsystemListenerSink.OnAudioLoaded(WaveFile recordedFile, Operation.Operation operation)
        {
            UpdateMicrophoneStatuses(MicrophoneStatus.Playing);
        }
        void IAudioPlayerSubsystemListenerSink.OnAudioLoadFailed(WaveFile recordedFile, Operation.Operation operation)
        {
            UpdateMicrophoneStatuses(MicrophoneStatus.Ready);
        }

        void IAudioPlayerSubsystemListenerSink.OnAudioProgressFailed()
        {
        }
        void IAudioPlayerSubsystemListenerSink.OnAudioUnloaded(Operation.Operation operation)
        {
            UpdateMicrophoneStatuses(MicrophoneStatus.Ready);
        }
        void IAudioPlayerSubsystemListenerSink.OnEndReached()
        {
        }

        void IAudioPlayerSubsystemListenerSink.OnFastForward()
        {
        }
        void IAudioPlayerSubsystemListenerSink.OnPlaybackFailed()
        {
        }
        void IAudioPlayerSubsystemListenerSink.OnPlaybackStarted()
        {
        }
        void IAudioPlayerSubsystemListenerSink.OnPlaybackStopped(bool isStop)
        {
        }
        void IAudioPlayerSubsystemListenerSink.OnRecordingFailed(Operation.Operation operation)
        {
        }
        /// <summary>
        /// Devices show Recording for the whole recording; the stopped callback below moves them
        /// back to Playing, the same state as after a load.
        /// </summary>
        void IAudioPlayerSubsystemListenerSink.OnRecordingStarted(Operation.Operation operation)
        {
            UpdateMicrophoneStatuses(MicrophoneStatus.Recording);
        }
        Task IAudioPlayerSubsystemListenerSink.OnRecordingStoppedAsync(WaveFile recordedFile, TimeSpan duration, Operation.Operation operation)
        {
            UpdateMicrophoneStatuses(MicrophoneStatus.Playing);

            // Returns an already completed task, so the player does not wait on anything here.
            return Task.FromResult(0);
        }
        void IAudioPlayerSubsystemListenerSink.OnRewind()
        {
        }

        void IAudioPlayerSubsystemListenerSink.OnStartReached()
        {
        }
        void IAudioPlayerSubsystemListenerSink.OnSignalStrengthChanged(float level)
        {
        }

        /// <summary>
        /// A device whose Id is already listed is ignored. A new device first receives the stored
        /// status, so its indicator matches the player state, and then all sinks are notified
        /// concurrently. Any exception is logged and turned into a connect-failed notification to
        /// the sinks. Per-device status errors are caught inside SetMicrophoneStatuses and do not
        /// reach this handler.
        /// </summary>
        async Task IMicrophoneManagerListener.OnMicrophoneConnectedAsync(IMicrophone device)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(IMicrophoneManagerListener.OnMicrophoneConnectedAsync)}");
            try
            {
                if (connectedMicrophones.Any(i => i.Id == device.Id)) return;
                connectedMicrophones.Add(device);
                
                SetMicrophoneStatuses(microphoneStatus);
                await Task.WhenAll(observers.ToList().Select(async i => await i.OnMicrophoneConnectedAsync(device)));
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(IMicrophoneManagerListener.OnMicrophoneConnectedAsync)}: {ex}");
                OnMicrophoneConnectedFailed();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        async Task IMicrophoneManagerListener.OnMicrophoneConnectFailedAsync()
        {
            OnMicrophoneConnectedFailed();

            await Task.CompletedTask;
        }

        async Task IMicrophoneManagerListener.OnMicrophoneButtonPressedAsync(IMicrophone device, MicrophoneDeviceButtonFunction buttonFunction)
        {
            // The translation uses the current settings; when its result is not a MicrophoneButton
            // (for example null), the press is logged and not forwarded.
            if (!(buttonFunction.ToMicrophoneButton(device, powerMicSettings, microphoneSettings) is MicrophoneButton microphoneButton))
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, $"Unknown microphone button function: {buttonFunction}");
                return;
            }

            // The sinks' tasks are started together, and the method waits for all of them.
            await Task.WhenAll(observers.ToList().Select(i => i.OnMicrophoneButtonPressedAsync(device, microphoneButton)));
        }

        async Task IMicrophoneManagerListener.OnMicrophoneButtonReleasedAsync(IMicrophone device, MicrophoneDeviceButtonFunction buttonFunction)
        {
            // Release events use the same translation as presses, so a button whose press was
            // dropped is also dropped on release while the settings stay unchanged.
            if (!(buttonFunction.ToMicrophoneButton(device, powerMicSettings, microphoneSettings) is MicrophoneButton microphoneButton))
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, $"Unknown microphone button function: {buttonFunction}");
                return;
            }

            await Task.WhenAll(observers.ToList().Select(i => i.OnMicrophoneButtonReleasedAsync(device, microphoneButton)));
        }

        /// <summary>
        /// A device whose Id is not in the list is ignored. Otherwise it is removed and all sinks
        /// are notified concurrently. Failures are logged and reported to the sinks as
        /// disconnect-failed.
        /// </summary>
        async Task IMicrophoneManagerListener.OnMicrophoneDisconnectedAsync(IMicrophone device)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(IMicrophoneManagerListener.OnMicrophoneDisconnectedAsync)}");
            try
            {
                if (!connectedMicrophones.Any(i => i.Id == device.Id)) return;
                connectedMicrophones.Remove(device);

                await Task.WhenAll(observers.ToList().Select(async i => await i.OnMicrophoneDisconnectedAsync(device)));
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(IMicrophoneManagerListener.OnMicrophoneDisconnectedAsync)}: {ex}");
                OnMicrophoneDisconnectedFailed();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        async Task IMicrophoneManagerListener.OnMicrophoneDisconnectFailedAsync()
        {
            OnMicrophoneDisconnectedFailed();

            await Task.CompletedTask;
        }

        /// <summary>
        /// Failure notifications are synchronous and run on each sink in turn over a snapshot of
        /// the observer set.
        /// </summary>
        private void OnMicrophoneConnectedFailed()
        {
            observers.ToList().ForEach(i => i.OnMicrophoneConnectedFailed());
        }

        private void OnMicrophoneDisconnectedFailed()
        {
            observers.ToList().ForEach(i => i.OnMicrophoneDisconnectedFailed());
        }

        /// <summary>
        /// Scan events carry no filtering or state change; they are forwarded to every sink.
        /// </summary>
        async Task IMicrophoneManagerListener.OnMicrophoneScanStartedAsync(IMicrophone device)
        {
            await Task.WhenAll(observers.ToList().Select(i => i.OnMicrophoneScanStartedAsync(device)));
        }

        /// <summary>
        /// The manager's "finished" event maps to the sinks' OnMicrophoneScanCompletedAsync,
        /// passing the scanned data string unchanged.
        /// </summary>
        async Task IMicrophoneManagerListener.OnMicrophoneScanFinishedAsync(IMicrophone device, string data)
        {            
            await Task.WhenAll(observers.ToList().Select(i => i.OnMicrophoneScanCompletedAsync(device, data)));
        }

        /// <summary>
        /// Each device has its own try/catch, so one device that throws still lets the remaining
        /// devices receive the status.
        /// </summary>
        private void SetMicrophoneStatuses(MicrophoneStatus status)
        {
            foreach (var microphone in connectedMicrophones)
            {
                try
                {
                    microphone.SetMicrophoneStatus(status);
                }
                catch(Exception ex)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(SetMicrophoneStatuses)}: {ex}");
                }
            }
        }

        void IPreferencesListenerSink.OnEncryptionPreferencesChanged(bool useEncryption)
        {
        }

        void IPreferencesListenerSink.OnPACSCommunicationPreferencesChanged(PACSSettings pacsSettings)
        {
        }

        void IPreferencesListenerSink.OnRecordingPreferencesChanged(RecordingPreferencesViewModel recordingPreferences)
        {
        }

        void IPreferencesListenerSink.OnSecurityPreferencesChanged(bool enableSaveDictation)
        {
        }

        /// <summary>
        /// Only the stored settings change; nothing is pushed to devices, and the new values take
        /// effect from the next button event.
        /// </summary>
        void IPreferencesListenerSink.OnMicrophoneSettingsChanged(PowerMicSettings powerMicSettings, MicrophoneSettings microphoneSettings)
        {
            this.powerMicSettings = powerMicSettings;
            this.microphoneSettings = microphoneSettings;
        }

        void IPreferencesListenerSink.OnFavoritesChanged(Operation.Operation operation)
        {
        }
    }
}
