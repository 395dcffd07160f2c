using System;

namespace Solridex.InSync.Recording
{
    /// <summary>
    /// Interfaces for providing feedback to form, in the context of the <see cref="WaveFilePlayer"/>
    /// </summary>
    public interface IWaveFilePlayerListener
    {
        /// <summary>
        /// Service notification for playback progress changed.
        /// </summary>
        /// <param name="currentTime">Current playback time</param>
        /// <param name="totalTime">Total playback time</param>
        void OnPlaybackProgressChanged(TimeSpan currentTime, TimeSpan totalTime);

        /// <summary>
        /// Notification on exception
        /// </summary>
        /// <param name="exc">Occured playback exception</param>
        void OnPlaybackException(Exception exc);
    }
}
