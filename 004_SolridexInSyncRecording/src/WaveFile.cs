using NAudio.Wave;
using System;
using System.IO;

namespace Solridex.InSync.Recording
{
    /// <summary>
    /// Represent an audio file, holding all wave information.
    /// </summary>
    public class WaveFile : IDisposable
    {
        /// <summary>
        /// Gets the total time of the audio file.
        /// </summary>
        public TimeSpan GetTotalTime()
        {
            // This moves the stream position, so it should not be called while a reader or writer
            // is using the stream.
            return AudioStream.GetTotalTime();
        }

        public Stream AudioStream { get; private set; }
        public WaveFormat AudioFormat { get; private set; }
        bool isDisposed;

        /// <summary>
        /// Constructs a new instance of the WaveFile using the provided audio stream. There must
        /// have been a backing file for the stream, and the stream has to be open during the lifetime of the WaveFile. 
        /// The stream is accessed randomly and must support seeking.
        /// </summary>
        /// <param name="audioStream">The stream to the raw audio file contents</param>
        public WaveFile(Stream audioStream)
        {
            this.AudioStream = audioStream;
            // The format is read once here, so a stream that starts empty is treated as 16-bit for
            // its whole lifetime.
            this.AudioFormat = audioStream.GetWaveFormat();
        }

        /// <summary>
        /// Dispose the current wave file. Disposing a wave file will dispose the underlying stream and
        /// release all associated resources
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            // The stream is owned by the WaveFile; players and writers wrap it in
            // IgnoreDisposeStream so that only this call closes it.
            AudioStream.Dispose();

            isDisposed = true;
        }
    }
}
