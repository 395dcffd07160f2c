/*
 * Derives elapsed recording time for a WaveFileWriter from the bytes written and the format's byte
 * rate, falling back to zero when that is not possible.
 */
using NAudio.Wave;
using System;

namespace Solridex.InSync.Recording
{
    static class WaveFileWriterExtensions
    {
        /// <summary>
        /// Gets the recording time elapsed.
        /// </summary>
        /// <returns>Time span recording time elapsed</returns>
        internal static TimeSpan GetTotalTime(this WaveFileWriter waveFileWriter)
        {
            // No writer or format yields zero instead of an exception.
            if (waveFileWriter == null || waveFileWriter.WaveFormat == null)
            {
                return TimeSpan.Zero;
            }

            try
            {
                var streamSize = (double)waveFileWriter.Length;
                var bytesPerSecond = (double)waveFileWriter.WaveFormat.AverageBytesPerSecond;
                // E.g. 44100 bytes at 22050 bytes per second (16-bit mono, 11025 Hz) gives 2.0
                // seconds.
                var totalTime = streamSize / bytesPerSecond;
                return TimeSpan.FromSeconds(totalTime);
            }
            catch
            {
                // Any failure reading the length or format yields zero.
                return TimeSpan.Zero;
            }
        }
    }
}
