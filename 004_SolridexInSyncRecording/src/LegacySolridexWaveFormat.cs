using NAudio.Wave;
using System;

namespace Solridex.InSync.Recording
{
    /// <summary>
    /// Represent the old specific wave format of 11025 Hz, 8 Bit, 1 Channel. 
    /// New recordings are no longer allowed to use this format.
    /// </summary>
    [Obsolete("This class should be removed once all 8 bit dictations are uploaded")]
    class LegacySolridexWaveFormat : WaveFormat
    {
        /// <summary>
        /// Reading 8-bit files still needs this type, because the sampler checks for it to choose
        /// the byte-per-sample path.
        /// </summary>
        internal LegacySolridexWaveFormat()
            : base(11025, 8, 1)
        {
        }
    }
}
