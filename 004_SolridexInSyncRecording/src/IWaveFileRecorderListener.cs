using System;

namespace Solridex.InSync.Recording
{
    /// <summary>
    /// Interfaces for providing feedback to form, in the context of the <see cref="WaveFileRecorder"/>
    /// </summary>
    public interface IWaveFileRecorderListener
    {
        /// <summary>
        /// Service notification when recording progress changed.
        /// </summary>
        /// <param name="totalTime">Total recorded time</param>
        void OnRecordingProgressChanged(TimeSpan totalTime);

        /// <summary>
        /// Notifies when signal strength has changed.
        /// </summary>
        /// <param name="level">New level in percent</param>
        void OnSignalStrengthChanged(float level);

        /// <summary>
        /// An exception occurred during recording
        /// </summary>
        /// <param name="exc">Occured recording exception</param>
        void OnRecordingException(Exception exc);
    }
}
