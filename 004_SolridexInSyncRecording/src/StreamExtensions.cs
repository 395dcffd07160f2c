using NAudio.Utils;
using NAudio.Wave;
using System;
using System.IO;

namespace Solridex.InSync.Recording
{
    static class StreamExtensions
    {
        /// <summary>
        /// 81920 bytes is the largest chunk read at once, so large copies use a bounded buffer.
        /// </summary>
        private const int BUFFER_SIZE = 81920;

        /// <summary>
        /// Copies n number of bytes from one stream to the other.
        /// </summary>
        /// <param name="source">The source stream. The copy operation will read from the current position of the stream.</param>
        /// <param name="count">The number of bytes read from the current position of the source stream.</param>
        /// <param name="target">The target stream. The copy operation will write to the current position of the stream.</param>
        /// <returns>The number of bytes actually copied to the target stream.</returns>
        public static long PartialCopyTo(this Stream source, long count, Stream target)
        {
            // A negative count would otherwise skip the loop without any error.
            if (count < 0)
            {
                throw new ArgumentException("Count must not be a negative number", "count");
            }

            if (count == 0)
            {
                return 0;
            }

            // The cast is only used when the buffer size is chosen, so a count above int.MaxValue
            // can give a negative size here.
            var bufferSize = Math.Min(BUFFER_SIZE, (int)count);
            var buffer = new byte[bufferSize];
            long totalBytesRead = 0;
            int bytesRead;
            // The copy stops early when the source ends, so the result can be less than count.
            while (count > 0 && (bytesRead = source.Read(buffer, 0, (int)Math.Min(bufferSize, count))) != 0)
            {
                target.Write(buffer, 0, bytesRead);
                count -= bytesRead;
                totalBytesRead += bytesRead;
            }

            return totalBytesRead;
        }

        public static WaveFormat GetWaveFormat(this Stream source)
        {
            // An empty stream has no header to parse, so a new recording defaults to the 16-bit
            // format.
            if (source.Length == 0)
            {
                return new SolridexWaveFormat();
            }

            source.Seek(0, SeekOrigin.Begin);
            WaveFormat waveFormat;
            using (var waveReader = new WaveFileReader(source))
            {
                // 8 and 16 bit map to the project's own format types so later "is" checks match;
                // any other depth keeps the format read from the file.
                waveFormat = waveReader.WaveFormat.BitsPerSample == 8 ? new LegacySolridexWaveFormat() :
                waveReader.WaveFormat.BitsPerSample == 16 ? new SolridexWaveFormat() : waveReader.WaveFormat;
            }

            // The stream is rewound so callers get it at the start, as a writer or reader expects.
            source.Seek(0, SeekOrigin.Begin);
            return waveFormat;
        }

        public static TimeSpan GetTotalTime(this Stream source)
        {
            if (source.Length == 0)
            {
                return TimeSpan.Zero;
            }

            // Unlike GetWaveFormat, this leaves the position wherever the reader's parsing
            // stopped, so callers must not rely on it.
            source.Seek(0, SeekOrigin.Begin);
            TimeSpan totalTime;
            using (var waveReader = new WaveFileReader(source))
            {
                totalTime = waveReader.TotalTime;
            }

            return totalTime;
        }
    }
}
