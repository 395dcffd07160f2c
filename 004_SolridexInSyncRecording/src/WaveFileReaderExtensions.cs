using NAudio.Wave;
using System;

namespace Solridex.InSync.Recording
{
    static class WaveFileReaderExtensions
    {
        /// <summary>
        /// Get the block aligned position based on a WaveFileReader to 
        /// allow for safe seeking etc.
        /// </summary>
        /// <param name="reader">Wave file reader to use for block aligning</param>
        /// <param name="unalignedPosition">The unaligned position in raw bytes</param>
        /// <returns>The raw bytes position aligned to the block alignment of the wave file</returns>
        internal static long GetBlockAlignedPosition(this WaveFileReader reader, long unalignedPosition)
        {
            long blockAlign = reader.BlockAlign;
            long remainder;
            // For 16-bit mono, position 5 with block align 2 gives remainder 1, so the method
            // returns 6, which lies on a block boundary.
            Math.DivRem(unalignedPosition, blockAlign, out remainder);
            // The position rounds up to the next block boundary.
            return remainder == 0 ? unalignedPosition : unalignedPosition + blockAlign - remainder;
        }
    }
}
