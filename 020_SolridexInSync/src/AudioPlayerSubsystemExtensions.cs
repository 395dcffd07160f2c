/*
 * Stops whatever the audio player is doing, chosen by its playback mode: a recording is stopped
 * asynchronously under the given operation, playback is stopped synchronously, and any other mode
 * does nothing.
 */
using System;
using System.Threading.Tasks;

using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.Operation;

namespace Solridex.InSync
{
    static public class AudioPlayerSubsystemExtensions
    {
        static public async Task StopAudioAsync(this AudioPlayerSubsystem audioPlayerSubsystem, Operation operation)
        {
            switch(audioPlayerSubsystem.CurrentPlaybackMode)
            {
                case PlaybackMode.Record:
                    await audioPlayerSubsystem.StopRecordingAsync(operation);
                    break;

                case PlaybackMode.Play:
                    audioPlayerSubsystem.StopPlayback();
                    break;
            }
        }
    }
}
