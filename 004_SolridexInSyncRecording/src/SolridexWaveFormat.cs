using NAudio.Wave;

namespace Solridex.InSync.Recording
{
    /// <summary>
    /// Represent the specific wave format of 11025 Hz, 16 Bit, 1 channel
    /// </summary>
    class SolridexWaveFormat : WaveFormat
    {
        /// <summary>
        /// Block align is 2 bytes and the average rate is 22050 bytes per second.
        /// </summary>
        internal SolridexWaveFormat()
            : base(11025, 16, 1)
        {
        }
    }
}
