/*
 * Callbacks the audio player raises for loading and unloading audio, position and signal-level
 * changes, transport events, and the start, stop and failure of recording or playback. Several of
 * them carry the operation they belong to.
 */
using Solridex.InSync.Recording;
using System;
using System.Threading.Tasks;

namespace Solridex.InSync.Subsystems.AudioPlayer
{
    public interface IAudioPlayerSubsystemListenerSink
    {
        void OnAudioUnloaded(Operation.Operation operation);
        void OnAudioLoaded(WaveFile recordedFile, Operation.Operation operation);
        void OnAudioLoadFailed(WaveFile recordedFile, Operation.Operation operation);
        void OnDurationsChanged(TimeSpan recordingPosition, TimeSpan recordingDuration);
        void OnSignalStrengthChanged(float level);
        void OnFastForward();
        void OnRewind();
        void OnStartReached();
        void OnEndReached();
        void OnRecordingStarted(Operation.Operation operation);
        /// <summary>
        /// This is the only callback that returns a Task, so the player can await the work done
        /// after a recording stops.
        /// </summary>
        Task OnRecordingStoppedAsync(WaveFile recordedFile, TimeSpan duration, Operation.Operation operation);
        void OnPlaybackStarted();
        void OnPlaybackStopped(bool isStop);
        void OnRecordingFailed(Operation.Operation operation);
        void OnPlaybackFailed();
        void OnAudioProgressFailed();
    }
}
