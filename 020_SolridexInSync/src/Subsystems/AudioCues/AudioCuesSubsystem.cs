/*
 * Plays short sound files as audio cues for dictation, transport and recording events, but only
 * when the user's recording preferences turn cues on. Initialize registers the object as a
 * listener with an audio player subsystem and a preferences subsystem, and caches the current
 * recording preferences. Each cue method or listener callback checks that cached switch, picks one
 * file path from the preferences and passes it to a single playback helper. A
 * recording-preferences change notification replaces the cached snapshot, and Dispose removes both
 * listener registrations.
 */
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.ViewModels;
using System;
using System.Diagnostics;
using System.IO;
using System.Media;
using System.Threading.Tasks;

namespace Solridex.InSync.Subsystems.AudioCues
{
    public class AudioCuesSubsystem : IDisposable, IAudioPlayerSubsystemListenerSink, IPreferencesListenerSink
    {
        private TraceSource traceSource;
        private PreferencesSubsystem preferences;
        private AudioPlayerSubsystem audioPlayer;
        /// <summary>
        /// Cached snapshot whose switch and file paths decide every cue; while it is null, every
        /// cue method returns without playing anything.
        /// </summary>
        private RecordingPreferencesViewModel recordingPreferences;
        /// <summary>
        /// Makes Dispose idempotent, so a second call returns early and the listeners are not
        /// removed twice.
        /// </summary>
        private bool disposed;


        public AudioCuesSubsystem()
        {
            this.traceSource = new TraceSource(this.GetType().FullName);
        }


        public void Initialize(AudioPlayerSubsystem audioPlayer, PreferencesSubsystem preferences)
        {
            this.audioPlayer = audioPlayer;
            this.audioPlayer.AddListener(this);

            this.preferences = preferences;
            this.preferences.AddListener(this);

            // Initial snapshot; later changes arrive through OnRecordingPreferencesChanged, which
            // overwrites this field.
            recordingPreferences = preferences.GetRecordingPreferences();
        }


        public void Dispose()
        {
            if(disposed)
            {
                return;
            }

            this.audioPlayer.RemoveListener(this);
            this.preferences.RemoveListener(this);
            disposed = true;
        }
        /// <summary>
        /// Returns true only when the path is non-null, the file exists and Play did not throw. A
        /// null or missing path returns false without tracing an error, while an exception is
        /// traced at Error level and also gives false. Start and Stop trace events bracket every
        /// call.
        /// </summary>
        private bool PlayRecordingSound(string filename)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(PlayRecordingSound));
            try
            {
                if (filename != null && File.Exists(filename))
                {
                    using (var player = new SoundPlayer(filename))
                    {
                        // SoundPlayer.Play starts playback on its own thread and returns without
                        // waiting for the sound to finish.
                        player.Play();
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(PlayRecordingSound), ex);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
            return false;
        }

        /// <summary>
        /// Unlike the cue methods, this ignores UseAudioCues, so a chosen file can be test-played
        /// even while cues are off. For example, a path to a file that does not exist returns
        /// false.
        /// </summary>
        public bool ValidateAudioCue(string filename)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(ValidateAudioCue));
            try
            {
                return PlayRecordingSound(filename);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
        public void PlayNewDictationCue()
        {
            // Same guard as every cue below: no preferences loaded yet, or cues switched off,
            // means silence.
            if(recordingPreferences == null || recordingPreferences.UseAudioCues == false) return;
            PlayRecordingSound(recordingPreferences.NewDictationFilePath);
        }
        public void PlayRecordingCompleteCue()
        {
            if(recordingPreferences == null || recordingPreferences.UseAudioCues == false) return;
            PlayRecordingSound(recordingPreferences.CompletedFilePath);
        }

        /// <summary>
        /// Events that have no associated cue are implemented as empty handlers.
        /// </summary>
        void IAudioPlayerSubsystemListenerSink.OnAudioUnloaded(Operation.Operation operation) { }

        void IAudioPlayerSubsystemListenerSink.OnDurationsChanged(TimeSpan recordingPosition, TimeSpan recordingDuration) { }

        void IAudioPlayerSubsystemListenerSink.OnSignalStrengthChanged(float level) { }

        /// <summary>
        /// Fast forward, rewind, start reached and end reached each map to their own preference
        /// path; an empty or missing path simply fails the File.Exists check.
        /// </summary>
        void IAudioPlayerSubsystemListenerSink.OnFastForward()
        {
            if(recordingPreferences == null || recordingPreferences.UseAudioCues == false) return;
            PlayRecordingSound(recordingPreferences.FastForwardFilePath);
        }

        void IAudioPlayerSubsystemListenerSink.OnRewind()
        {
            if(recordingPreferences == null || recordingPreferences.UseAudioCues == false) return;
            PlayRecordingSound(recordingPreferences.RewindFilePath);
        }

        void IAudioPlayerSubsystemListenerSink.OnStartReached()
        {
            if(recordingPreferences == null || recordingPreferences.UseAudioCues == false) return;
            PlayRecordingSound(recordingPreferences.BeginningFilePath);
        }

        void IAudioPlayerSubsystemListenerSink.OnEndReached()
        {
            if(recordingPreferences == null || recordingPreferences.UseAudioCues == false) return;
            PlayRecordingSound(recordingPreferences.EndFilePath);
        }

        void IAudioPlayerSubsystemListenerSink.OnRecordingStarted(Operation.Operation operation)
        {
            if(recordingPreferences == null || recordingPreferences.UseAudioCues == false) return;
            PlayRecordingSound(recordingPreferences.StartRecordingFilePath);
        }

        /// <summary>
        /// Playback is not awaited, so both branches return an already completed task.
        /// </summary>
        Task IAudioPlayerSubsystemListenerSink.OnRecordingStoppedAsync(Recording.WaveFile recordedFile, TimeSpan duration, Operation.Operation operation)
        {
            if(recordingPreferences == null || recordingPreferences.UseAudioCues == false) return Task.FromResult(0);
            PlayRecordingSound(recordingPreferences.StopRecordingFilePath);
            return Task.FromResult(0);
        }

        void IAudioPlayerSubsystemListenerSink.OnPlaybackStarted() { }

        void IAudioPlayerSubsystemListenerSink.OnPlaybackStopped(bool isStop) { }

        void IAudioPlayerSubsystemListenerSink.OnAudioLoaded(Recording.WaveFile recordedFile, Operation.Operation operation) { }

        void IAudioPlayerSubsystemListenerSink.OnAudioLoadFailed(Recording.WaveFile recordedFile, Operation.Operation operation) { }

        void IAudioPlayerSubsystemListenerSink.OnRecordingFailed(Operation.Operation operation) { }

        void IAudioPlayerSubsystemListenerSink.OnPlaybackFailed() { }

        void IAudioPlayerSubsystemListenerSink.OnAudioProgressFailed() { }

        void IPreferencesListenerSink.OnEncryptionPreferencesChanged(bool useEncryption) { }

        void IPreferencesListenerSink.OnPACSCommunicationPreferencesChanged(PACSSettings pacsSettings) { }

        /// <summary>
        /// Later cues use this snapshot's switch and paths immediately; the previous snapshot is no
        /// longer referenced here.
        /// </summary>
        void IPreferencesListenerSink.OnRecordingPreferencesChanged(RecordingPreferencesViewModel recordingPreferences)
        {
            this.recordingPreferences = recordingPreferences;
        }

        void IPreferencesListenerSink.OnSecurityPreferencesChanged(bool enableSaveDictation) { }

        void IPreferencesListenerSink.OnMicrophoneSettingsChanged(PowerMicSettings powerMicSettings, MicrophoneSettings microphoneSettings) { }

        void IPreferencesListenerSink.OnFavoritesChanged(Operation.Operation operation) { }
    }
}
