/*
 * Coordinates one shared wave player and one shared recorder. Public actions (play, pause, stop,
 * seek, record, load, unload) drive them and report results to registered
 * IAudioPlayerSubsystemListenerSink observers. Initialize must run before any action, because it
 * creates the player and recorder, subscribes to preferences and reads the seek step lengths.
 * CurrentPlaybackMode is the shared state that decides how player and recorder callbacks are
 * handled, and those callbacks are marshalled onto the application Dispatcher before they touch
 * state or observers. Stopping a recording merges the new audio into the loaded file by Insert,
 * Overwrite or Append, then reloads the player with the merged result.
 */
using Solridex.InSync.Recording;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.ViewModels;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Solridex.InSync.Subsystems.AudioPlayer
{
    public class AudioPlayerSubsystem : IDisposable, IPreferencesListenerSink, IWaveFilePlayerListener, IWaveFileRecorderListener
    {
        /// <summary>
        /// Cap on the combined duration computed while recording. At 1.5 hours (90 minutes) or
        /// more, the recorder progress handler halts the recording itself.
        /// </summary>
        public const double MAXIMUM_RECORDING_HOURS = 1.5;
        /// <summary>
        /// Mode chosen when the latest recording started. Progress callbacks and HaltRecordingAsync
        /// read it to compute durations, choose the merge, and decide where the player lands
        /// afterwards.
        /// </summary>
        private RecordingMode currentRecordingMode;
        private WaveFilePlayer waveFilePlayer;
        private WaveFileRecorder waveFileRecorder;

        /// <summary>
        /// Play while playing, Record while recording, PauseOrStop otherwise. The player and
        /// recorder callback handlers read it to ignore progress that does not apply to the current
        /// activity.
        /// </summary>
        public PlaybackMode CurrentPlaybackMode { get; private set; }
        /// <summary>
        /// Yields zero before Initialize creates the player and after Dispose clears it.
        /// </summary>
        public TimeSpan CurrentPlayerTime => waveFilePlayer == null ? TimeSpan.Zero : waveFilePlayer.CurrentTime;

        private readonly TraceSource traceSource;
        private bool disposed;
        private Dispatcher appDispatcher;
        private PreferencesSubsystem preferences;
        private OperationSubsystem operationSubsystem;
        /// <summary>
        /// Observers that receive every notification below. A set, so a sink is held at most once.
        /// </summary>
        private System.Collections.Generic.HashSet<IAudioPlayerSubsystemListenerSink> observers;
        /// <summary>
        /// Seek step lengths in seconds, refreshed from recording preferences at start-up and
        /// whenever those preferences change.
        /// </summary>
        private Int32 preferenceSecondsToFastForward;
        private Int32 preferenceSecondsToRewind;
        private Int32 preferenceSecondsToRewindOnPlayback;

        public AudioPlayerSubsystem()
        {
            traceSource = new TraceSource(GetType().FullName);
            observers = new System.Collections.Generic.HashSet<IAudioPlayerSubsystemListenerSink>();
        }

        /// <summary>
        /// Initialize the subsystem.  This must be coded to run quickly at the beginning of InSync, ideally without blocking on anything, so that
        /// InSync can start up quickly.
        /// 
        /// Care should be taken to ONLY put required initialization code here.  Anything else should be delayed until needed.
        /// </summary>
        public void Initialize(Dispatcher appDispatcher, PreferencesSubsystem preferences, OperationSubsystem operationSubsystem)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "Initialize");

            try
            {
                this.appDispatcher = appDispatcher;
                this.preferences = preferences;
                // Registering here lets OnRecordingPreferencesChanged refresh the seek step
                // lengths after start-up.
                this.preferences.AddListener(this);
                this.operationSubsystem = operationSubsystem;
                // The subsystem starts idle, so playback progress is reported but never treated as
                // reaching the end of active playback.
                CurrentPlaybackMode = PlaybackMode.PauseOrStop;
                ApplyRecordingPreferences(preferences.GetRecordingPreferences());

                // The player and recorder live as long as the subsystem. This class listens to
                // both, and Dispose removes those subscriptions before disposing them.
                waveFilePlayer = new WaveFilePlayer();
                waveFileRecorder = new WaveFileRecorder();
                waveFilePlayer.AddListener(this);
                waveFileRecorder.AddListener(this);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Copies the three seek step lengths. When the view model is null, each setting falls back
        /// to 5 seconds.
        /// </summary>
        private void ApplyRecordingPreferences(RecordingPreferencesViewModel viewModel)
        {
            preferenceSecondsToFastForward = viewModel?.SecondsToFastForward ?? 5;
            preferenceSecondsToRewind = viewModel?.SecondsToRewind ?? 5;
            preferenceSecondsToRewindOnPlayback = viewModel?.SecondsToRewindOnPlayback ?? 5;
        }

        /// <summary>
        /// Called when InSync is quiting
        /// </summary>
        public void Dispose()
        {
            // Repeat calls return here, so listeners are removed and the player and recorder are
            // disposed only once.
            if (disposed)
            {
                return;
            }

            // Each source is unsubscribed before its reference is cleared, so this instance is no
            // longer registered with preferences, player or recorder once disposed.
            preferences.RemoveListener(this);
            preferences = null;

            waveFilePlayer.RemoveListener(this);
            waveFilePlayer.Dispose();
            waveFilePlayer = null;

            waveFileRecorder.RemoveListener(this);
            waveFileRecorder.Dispose();
            waveFileRecorder = null;
            
            disposed = true;
        }

        /// <summary>
        /// Exercises the audio devices with throwaway objects: it records into an empty in-memory
        /// wave, stops at once, and loads the result into a separate player, disposing all of them
        /// afterwards. It catches nothing, so a device failure propagates to LoadAudio, which
        /// reports the load as failed. The shared player and recorder are not touched.
        /// </summary>
        private void CheckRecordingDevices()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "CheckRecordingDevices");

            try
            {
                using (var stream = new System.IO.MemoryStream())
                using (var wave = new WaveFile(stream))
                using (var rec = new WaveFileRecorder())
                using (var play = new WaveFilePlayer())
                {
                    rec.Record(wave);

                    var resultingWave = rec.Stop();
                    play.Load(resultingWave);
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The mode is set before anything starts, and playback steps back by the
        /// rewind-on-playback preference first. For example, paused at 30 s with a 5 s preference,
        /// the player is rewound 5 s and plays from there.
        /// </summary>
        private void StartPlayback()
        {
            CurrentPlaybackMode = PlaybackMode.Play;
            var rewindTime = TimeSpan.FromSeconds(preferenceSecondsToRewindOnPlayback);

            waveFilePlayer.Rewind(rewindTime);
            waveFilePlayer.Play();

            // Observers hear of the start only after Play returned without throwing.
            OnPlaybackStarted();
        }

        /// <summary>
        /// Each recording goes into a fresh in-memory wave, which HaltRecordingAsync later gets
        /// back from the recorder's Stop. Both modes are set before Record, so progress callbacks
        /// are handled as recording from the first one.
        /// </summary>
        private void StartRecording(RecordingMode recordingMode, Operation.Operation operation)
        {
            CurrentPlaybackMode = PlaybackMode.Record;
            currentRecordingMode = recordingMode;
            var recordingStream = new System.IO.MemoryStream();
            var wave = new WaveFile(recordingStream);

            waveFileRecorder.Record(wave);
            // Observers are told which operation began the recording.
            observers.ToList().ForEach(i => i.OnRecordingStarted(operation));
        }

        /// <summary>
        /// Writes the merged audio into a new memory stream and wraps it as the returned WaveFile.
        /// Insert and Overwrite place the recording at currentPosition within the playback audio.
        /// Append ignores the position and adds the recording after the existing audio. Any mode
        /// not listed is treated as Append.
        /// </summary>
        private async Task<WaveFile> ConcatenateWaveFilesAsync(System.IO.Stream playbackStream, System.IO.Stream recordingStream,
            NAudio.Wave.WaveFormat audioFormat, Int64 currentPosition, RecordingMode recordingMode)
        {
            var concatenatedStream = new System.IO.MemoryStream();

            switch (recordingMode)
            {
                case RecordingMode.Insert:
                    await WaveFileFactory.InsertWaveAsync(playbackStream, recordingStream, currentPosition, audioFormat, concatenatedStream);
                    break;
                case RecordingMode.Overwrite:
                    await WaveFileFactory.OverwriteWaveAsync(playbackStream, recordingStream, currentPosition, audioFormat, concatenatedStream);
                    break;
                case RecordingMode.Append:
                default:
                    await WaveFileFactory.AppendWaveAsync(playbackStream, recordingStream, audioFormat, concatenatedStream);
                    break;
            }

            var wave = new WaveFile(concatenatedStream);

            return wave;
        }

        /// <summary>
        /// Ends a recording, merges it with whatever the player had loaded, reloads the player with
        /// the result, and positions it after the new audio. It is also called from the failure
        /// path and from the length limit.
        /// </summary>
        private async Task HaltRecordingAsync(Operation.Operation operation)
        {
            // Cleared first, so recorder progress callbacks that arrive during the merge return
            // early instead of reporting durations.
            CurrentPlaybackMode = PlaybackMode.PauseOrStop;

            var recordedFile = waveFileRecorder.Stop();
            var playbackFile = waveFilePlayer.PlaybackFile;
            WaveFile resultingWave;
            TimeSpan newPlaybackTime;

            if (playbackFile == null)
            {
                newPlaybackTime = TimeSpan.MaxValue;
                // no original file to combine with. Just use recording and set the CurrentTime to TimeSpan.MaxValue, so it goes to the end of the file
                resultingWave = recordedFile;
            }
            else
            {
                // Format, length, byte position and time are all captured before the player is
                // unloaded below, since the merge and the new position depend on them.
                var audioFormat = recordedFile.AudioFormat;
                var recordedFileDuration = recordedFile.GetTotalTime();
                var currentPosition = waveFilePlayer.CurrentPosition;
                var playbackTime = waveFilePlayer.CurrentTime;

                // inserting or overwriting will take prior duration and add recording length into it, which new playback position should be after recording inserted/overwrote the file
                // appending uses the total playback length and adds recording length into it, which will put us at the end of the file after recording has appended to it
                switch (currentRecordingMode)
                {
                    case RecordingMode.Insert:
                    case RecordingMode.Overwrite:
                        // Example: recording 4 s at the 10 s mark leaves the player at 14 s, just
                        // after the inserted or overwritten audio.
                        newPlaybackTime = playbackTime + recordedFileDuration;
                        break;
                    case RecordingMode.Append:
                    default:
                        newPlaybackTime = TimeSpan.MaxValue;
                        break;
                }

                // Both source files are disposed once merging finishes. The finally unloads the
                // player even if merging throws, so the player is not left holding the disposed
                // original.
                using (recordedFile)
                using (playbackFile)
                {
                    try
                    {
                        resultingWave = await ConcatenateWaveFilesAsync(playbackFile.AudioStream, recordedFile.AudioStream,
                            audioFormat, currentPosition, currentRecordingMode);
                    }
                    finally
                    {
                        waveFilePlayer.Unload();
                    }
                }
            }

            // Observers receive the reloaded file and its total time, and all of them are awaited
            // before the seek below.
            waveFilePlayer.Load(resultingWave);
            await OnRecordingStoppedAsync(waveFilePlayer.PlaybackFile, waveFilePlayer.TotalTime, operation);

            // The seek is skipped only when the target is zero or negative, for example an empty
            // recording inserted at the start. TimeSpan.MaxValue passes the check and is handed to
            // GoTo as the end-of-file target.
            if (newPlaybackTime.TotalSeconds > 0)
            {
                waveFilePlayer.GoTo(newPlaybackTime);
            }
        }

        /// <summary>
        /// isStop true calls Stop and false calls Pause. Both leave the mode at PauseOrStop, and
        /// observers receive the same flag.
        /// </summary>
        private void HaltPlayback(bool isStop)
        {
            CurrentPlaybackMode = PlaybackMode.PauseOrStop;

            if (isStop)
            {
                waveFilePlayer.Stop();
            }
            else
            {
                waveFilePlayer.Pause();
            }

            OnPlaybackStopped(isStop);
        }

        /// <summary>
        /// Action correlated to Playing audio
        /// </summary>
        public void Play()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "Play");

            try
            {
                StartPlayback();
            }
            catch (Exception exc)
            {
                // Failures are reported through OnPlaybackException, which pauses and signals
                // failure, and are then rethrown. The other playback actions below follow the same
                // pattern.
                OnPlaybackException(exc);
                throw;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Action correlated to Fast Forward Playback
        /// </summary>
        public void FastForward()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "FastForward");

            try
            {
                // Example: with a 5 s preference, the player is asked to move 5 s forward from its
                // current time.
                var fastForwardTime = TimeSpan.FromSeconds(preferenceSecondsToFastForward);

                waveFilePlayer.FastForward(fastForwardTime);
                OnFastForward();

                // The end is checked after the move, so observers learn when this step reached the
                // end of the file.
                if (waveFilePlayer.IsAtEnd)
                {
                    OnEndReached();
                }
            }
            catch (Exception exc)
            {
                OnPlaybackException(exc);
                throw;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Action correlated to Rewind Playback
        /// </summary>
        public void Rewind()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "Rewind");

            try
            {
                var rewindTime = TimeSpan.FromSeconds(preferenceSecondsToRewind);

                waveFilePlayer.Rewind(rewindTime);
                OnRewind();

                // The start is checked after the move, so observers learn when this step reached
                // the beginning.
                if (waveFilePlayer.IsAtStart)
                {
                    OnStartReached();
                }
            }
            catch (Exception exc)
            {
                OnPlaybackException(exc);
                throw;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Action correlated to jump to beginning of file
        /// </summary>
        public void JumpToStart()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "JumpToStart");

            try
            {
                waveFilePlayer.GoToStart();
                // The start is reported without checking the player, since GoToStart was the
                // requested target.
                OnStartReached();
            }
            catch (Exception exc)
            {
                OnPlaybackException(exc);
                throw;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Action correlated to jump to end of file
        /// </summary>
        public void JumpToEnd()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "JumpToEnd");

            try
            {
                waveFilePlayer.GoToEnd();
                OnEndReached();
            }
            catch (Exception exc)
            {
                OnPlaybackException(exc);
                throw;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);

            }
        }

        /// <summary>
        /// Action correlated to jump to specific location in file
        /// </summary>
        public void JumpTo(TimeSpan position)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "JumpTo");

            try
            {
                waveFilePlayer.GoTo(position);

                // The end is tested before the start, so if both hold, only OnEndReached fires. A
                // position between the two reports nothing.
                if (waveFilePlayer.IsAtEnd)
                {
                    OnEndReached();
                }
                else if (waveFilePlayer.IsAtStart)
                {
                    OnStartReached();
                }
            }
            catch (Exception exc)
            {
                OnPlaybackException(exc);
                throw;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Action correlated with starting the Recording
        /// </summary>
        public async Task RecordAsync(RecordingMode recordingMode, Operation.Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "RecordAsync");

            try
            {
                // Errors go to OnRecordingExceptionAsync, which tries to halt the recording and
                // signals failure before the exception is rethrown here.
                StartRecording(recordingMode, operation);
            }
            catch (Exception exc)
            {
                await OnRecordingExceptionAsync(exc, operation);
                throw;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Action correlated with stopping the Recording
        /// </summary>
        public async Task StopRecordingAsync(Operation.Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "StopRecordingAsync");

            try
            {
                // On failure, OnRecordingExceptionAsync calls HaltRecordingAsync again. Any error
                // from that second attempt is logged and swallowed there, so the caller sees the
                // original exception.
                await HaltRecordingAsync(operation);
            }
            catch (Exception exc)
            {
                await OnRecordingExceptionAsync(exc, operation);
                throw;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Action correlated to Stop Playback
        /// </summary>
        public void StopPlayback()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "StopPlayback");

            try
            {
                HaltPlayback(true);
            }
            catch (Exception exc)
            {
                OnPlaybackException(exc);
                throw;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Action correlated to Pause Playback
        /// </summary>
        public void PausePlayback()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "PausePlayback");

            try
            {
                HaltPlayback(false);
            }
            catch (Exception exc)
            {
                OnPlaybackException(exc);
                throw;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Action correlated with unloading audio
        /// </summary>
        public void UnloadAudio(Operation.Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "UnloadAudio");

            try
            {
                // Unlike the other actions there is no catch: an unload failure reaches the
                // caller, and observers get no notification.
                waveFilePlayer.Unload();
                OnAudioUnloaded(operation);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Action correlated with loading audio file
        /// </summary>
        public void LoadAudio(WaveFile recordedFile, Operation.Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "LoadAudio");

            try
            {
                // The device check runs first. If it throws, the file is not loaded and observers
                // receive OnAudioLoadFailed instead.
                CheckRecordingDevices();

                // A null file skips loading but is still announced to observers through
                // OnAudioLoaded.
                if (recordedFile != null)
                {
                    waveFilePlayer.Load(recordedFile);
                }

                OnAudioLoaded(recordedFile, operation);
            }
            catch (Exception exc)
            {
                // The exception is logged and not rethrown, so callers learn of the failure only
                // through observers.
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(LoadAudio), exc);
                OnAudioLoadFailed(recordedFile, operation);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Supports Audio Player subscribers getting the current audio file, but only for the operation
        /// </summary>
        public WaveFile GetCurrentAudioFile(Operation.Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "GetCurrentAudioFile");

            try
            {
                // Returns the file currently held by the shared player, which after a recording is
                // the merged result.
                return waveFilePlayer.PlaybackFile;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }


        /// <summary>
        /// The inner finally makes sure OnPlaybackFailed runs even if pausing throws. The outer
        /// catch logs and swallows any error, so callers that rethrow afterwards surface the
        /// original exception.
        /// </summary>
        private void OnPlaybackException(Exception e)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnPlaybackException");

            try
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(OnPlaybackException), e);

                try
                {
                    // stop playback to stop the UI
                    HaltPlayback(false);
                }
                finally
                {
                    // call this regardless to ensure UI does not stop responding.
                    OnPlaybackFailed();
                }
            }
            catch (Exception exc)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(OnPlaybackException), exc);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Same structure as OnPlaybackException for recordings: halting and then OnRecordingFailed
        /// always run in that order, and any error from either is logged rather than thrown.
        /// </summary>
        private async Task OnRecordingExceptionAsync(Exception e, Operation.Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "OnRecordingExceptionAsync");

            try
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(OnRecordingExceptionAsync), e);

                try
                {
                    // stop the recording to stop the UI
                    await HaltRecordingAsync(operation);
                }
                finally
                {
                    // call this regardless to ensure UI does not stop responding.
                    OnRecordingFailed(operation);
                }
            }
            catch (Exception exc)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(OnRecordingExceptionAsync), exc);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #region IPreferencesListenerSink implementation
        void IPreferencesListenerSink.OnEncryptionPreferencesChanged(Boolean useEncryption)
        {
        }

        void IPreferencesListenerSink.OnPACSCommunicationPreferencesChanged(PACSSettings pacsSettings)
        {
        }

        /// <summary>
        /// Only recording preferences affect this subsystem; the other preference notifications do
        /// nothing.
        /// </summary>
        void IPreferencesListenerSink.OnRecordingPreferencesChanged(RecordingPreferencesViewModel recordingPreferences)
        {
            ApplyRecordingPreferences(recordingPreferences);
        }

        void IPreferencesListenerSink.OnSecurityPreferencesChanged(Boolean enableSaveDictation)
        {
        }

        void IPreferencesListenerSink.OnMicrophoneSettingsChanged(PowerMicSettings powerMicSettings, MicrophoneSettings microphoneSettings)
        {
        }

        void IPreferencesListenerSink.OnFavoritesChanged(Operation.Operation operation)
        {
        }
        #endregion

        #region IWaveFilePlayerListener implementation

        /// <summary>
        /// Runs the body synchronously on the application dispatcher, so mode checks and observer
        /// calls happen on that thread. Progress is ignored while recording, reported while paused
        /// or stopped, and only during Play does reaching the end pause the player.
        /// </summary>
        void IWaveFilePlayerListener.OnPlaybackProgressChanged(TimeSpan currentTime, TimeSpan totalTime)
        {
            appDispatcher.Invoke(() =>
            {
                try
                {
                    if (CurrentPlaybackMode == PlaybackMode.Record)
                    {
                        // we don't care about playback progress if recording since it'll just be rewinding.
                        return;
                    }

                    OnDurationsChanged(currentTime, totalTime);

                    if (CurrentPlaybackMode == PlaybackMode.PauseOrStop)
                    {
                        return;
                    }

                    if (!waveFilePlayer.IsAtEnd)
                    {
                        return;
                    }

                    // Pause rather than Stop is used, so observers receive
                    // OnPlaybackStopped(false) followed by OnEndReached.
                    HaltPlayback(false);
                    OnEndReached();
                }
                catch (Exception exc)
                {
                    // Errors are logged and reported as a progress failure instead of being thrown
                    // back into the player's callback.
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(IWaveFilePlayerListener.OnPlaybackProgressChanged), exc);
                    OnAudioProgressFailed();
                }
            });
        }

        /// <summary>
        /// Marshals player-reported errors onto the dispatcher, where OnPlaybackException pauses
        /// playback and signals failure. Anything it throws is logged here.
        /// </summary>
        void IWaveFilePlayerListener.OnPlaybackException(Exception exc)
        {
            appDispatcher.Invoke(() =>
            {
                try
                {
                    OnPlaybackException(exc);
                }
                catch (Exception e)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(IWaveFilePlayerListener.OnPlaybackException), e);
                }
            });
        }
        #endregion

        #region IWaveFileRecorderListener implementation

        /// <summary>
        /// InvokeAsync queues the work without waiting for it. The halt runs through the operation
        /// subsystem as a "Stop Recording" operation marked to wait when busy.
        /// OnRecordingExceptionAsync then halts the recording and signals failure.
        /// </summary>
        void IWaveFileRecorderListener.OnRecordingException(Exception exc)
        {
            // this should always be executed on thread since it requires Copy of wave recording stream. Audio subsystem should not create work there.
            appDispatcher.InvokeAsync(async () =>
            {
                try
                {
                    var operation = new Operation.Operation
                    {
                        Description = "Stop Recording",
                        ShouldWaitWhenBusy = true
                    };

                    await operationSubsystem.ExecuteAsync(operation, async (op) => await OnRecordingExceptionAsync(exc, op));
                }
                catch (Exception e)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(IWaveFileRecorderListener.OnRecordingException), e);
                }
            });
        }

        /// <summary>
        /// totalTime is the length recorded so far. The handler acts only in Record mode and
        /// converts that length into a position and total duration for observers.
        /// </summary>
        void IWaveFileRecorderListener.OnRecordingProgressChanged(TimeSpan totalTime)
        {
            // this should always be executed on thread since it requires Copy of wave recording stream. Audio subsystem should not create work there.
            appDispatcher.Invoke(async () =>
            {
                var newRecordingDuration = TimeSpan.Zero;

                try
                {
                    if (CurrentPlaybackMode != PlaybackMode.Record)
                    {
                        return;
                    }

                    // in Insert and Overwrite mode, the new duration is the existing duration plus the new duration
                    // in append mode, it is simply the total duration of the recording.
                    // player time does not change unless during Insert and Overwrite Mode
                    switch (currentRecordingMode)
                    {
                        case RecordingMode.Insert:
                            // Example: player at 20 s of a 60 s file with 5 s recorded gives
                            // position 25 s and duration 65 s.
                            newRecordingDuration = waveFilePlayer.TotalTime + totalTime;
                            OnDurationsChanged(waveFilePlayer.CurrentTime + totalTime, newRecordingDuration);
                            break;
                        case RecordingMode.Overwrite:
                            var currentTime = waveFilePlayer.CurrentTime + totalTime;
                            var totalDuration = waveFilePlayer.TotalTime;

                            // Overwrite lengthens the file only once the recording passes the old
                            // end. At 50 s of 60 s, 5 s recorded gives 55 s with the duration
                            // still 60 s. 15 s recorded gives 65 s for both.
                            newRecordingDuration = currentTime > totalDuration
                                ? currentTime
                                : totalDuration;
                            OnDurationsChanged(currentTime, newRecordingDuration);
                            break;
                        case RecordingMode.Append:
                        default:
                            // Example: a 60 s file with 5 s appended reports position and duration
                            // both as 65 s.
                            newRecordingDuration = waveFilePlayer.TotalTime + totalTime;
                            OnDurationsChanged(waveFilePlayer.TotalTime + totalTime, newRecordingDuration);
                            break;
                    }

                    // At 90 minutes or more, the recording is halted through the operation
                    // subsystem. HaltRecordingAsync switches the mode to PauseOrStop, so later
                    // progress callbacks return early.
                    if (newRecordingDuration.TotalHours >= MAXIMUM_RECORDING_HOURS)
                    {
                        await operationSubsystem.ExecuteAsync(new Operation.Operation { Description = "Stop Recording", ShouldWaitWhenBusy = true },
                            async (op) => await HaltRecordingAsync(op));
                    }
                }
                catch (Exception e)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(IWaveFileRecorderListener.OnRecordingProgressChanged), e);
                    OnAudioProgressFailed();
                }
            });
        }

        /// <summary>
        /// Forwards the recorder's signal level to observers on the dispatcher thread. Observer
        /// errors are logged and reported as a progress failure.
        /// </summary>
        void IWaveFileRecorderListener.OnSignalStrengthChanged(Single level)
        {
            appDispatcher.Invoke(() =>
            {
                try
                {
                    OnSignalStrengthChanged(level);
                }
                catch (Exception e)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(IWaveFileRecorderListener.OnSignalStrengthChanged), e);
                    OnAudioProgressFailed();
                }
            });
        }
        #endregion

        #region Observer methods

        /// <summary>
        /// This adds a listener to the list - calls such as OnActionComplete may get sent to this listener.
        /// </summary>
        /// <param name="sink">A listener that can respond to DataFlow callbacks</param>
        public void AddListener(IAudioPlayerSubsystemListenerSink sink)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "AddListener");

            try
            {
                // A duplicate registration is logged as a warning and otherwise ignored.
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
        /// This removes a listener from the list - calls such as OnActionComplete will no longer get sent to this listener.
        /// </summary>
        /// <param name="sink">A listener that can respond to DataFlow callbacks</param>
        public void RemoveListener(IAudioPlayerSubsystemListenerSink sink)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "RemoveListener");

            try
            {
                // Removing a sink that was never added only logs a warning.
                var removed = observers.Remove(sink);

                if (!removed)
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot remove listener. It does not exist in queue.");
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Every notifier copies the set with ToList before iterating. A listener that adds or
        /// removes listeners inside its callback therefore does not change the set mid-enumeration,
        /// which HashSet would reject with InvalidOperationException.
        /// </summary>
        private void OnDurationsChanged(TimeSpan recordingPosition, TimeSpan recordingDuration)
        {
            observers.ToList().ForEach(i => i.OnDurationsChanged(recordingPosition, recordingDuration));
        }

        private void OnSignalStrengthChanged(Single level)
        {
            observers.ToList().ForEach(i => i.OnSignalStrengthChanged(level));
        }

        private void OnFastForward()
        {
            observers.ToList().ForEach(i => i.OnFastForward());
        }

        private void OnRewind()
        {
            observers.ToList().ForEach(i => i.OnRewind());
        }

        private void OnEndReached()
        {
            observers.ToList().ForEach(i => i.OnEndReached());
        }

        private void OnStartReached()
        {
            observers.ToList().ForEach(i => i.OnStartReached());
        }

        private void OnRecordingStarted(Operation.Operation operation)
        {
            observers.ToList().ForEach(i => i.OnRecordingStarted(operation));
        }

        private async Task OnRecordingStoppedAsync(WaveFile recordedFile, TimeSpan duration, Operation.Operation operation)
        {
            // Every observer's handler is started before any is awaited. WhenAll completes once
            // all have finished and surfaces their exceptions to HaltRecordingAsync.
            await Task.WhenAll(observers.ToList().Select(i => i.OnRecordingStoppedAsync(recordedFile, duration, operation)));
        }

        private void OnPlaybackStarted()
        {
            observers.ToList().ForEach(i => i.OnPlaybackStarted());
        }

        private void OnPlaybackStopped(Boolean isStop)
        {
            observers.ToList().ForEach(i => i.OnPlaybackStopped(isStop));
        }

        private void OnAudioUnloaded(Operation.Operation operation)
        {
            observers.ToList().ForEach(i => i.OnAudioUnloaded(operation));
        }

        private void OnAudioLoaded(WaveFile recordedFile, Operation.Operation operation)
        {
            observers.ToList().ForEach(i => i.OnAudioLoaded(recordedFile, operation));
        }

        private void OnAudioLoadFailed(WaveFile recordedFile, Operation.Operation operation)
        {
            observers.ToList().ForEach(i => i.OnAudioLoadFailed(recordedFile, operation));
        }

        private void OnRecordingFailed(Operation.Operation operation)
        {
            observers.ToList().ForEach(i => i.OnRecordingFailed(operation));
        }

        private void OnPlaybackFailed()
        {
            observers.ToList().ForEach(i => i.OnPlaybackFailed());
        }

        /// <summary>
        /// Raised by the player progress, recorder progress and signal strength handlers when their
        /// work throws.
        /// </summary>
        private void OnAudioProgressFailed()
        {
            observers.ToList().ForEach(i => i.OnAudioProgressFailed());
        }
        #endregion
    }
}
