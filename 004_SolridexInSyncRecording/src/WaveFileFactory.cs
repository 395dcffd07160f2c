using NAudio.Utils;
using NAudio.Wave;
using System.IO;
using System.Threading.Tasks;

namespace Solridex.InSync.Recording
{
    /// <summary>
    /// Factory for operations such as appending, inserting or overwriting data
    /// in wave audio files.
    /// </summary>
    public static class WaveFileFactory
    {
        /// <summary>
        /// Append an audio stream into a raw audio stream, with respect to the audio stream positioning.
        /// 
        /// Upon completion, the progress of the append audio and current audio stream will remain the same, and the concatenated stream
        /// will be positioned at the start of the stream.
        /// </summary>
        /// <param name="currentAudioStream">The stream to the current raw audio which is being edited</param>
        /// <param name="appendAudioStream">The stream to the raw audio which should be appended to the current raw audio</param>
        /// <param name="audioFormat">The format info of the current stream, must be equal to the second stream to be merged properly</param>
        /// <param name="concatenatedStream">A stream in which to write the concatenated audio files</param>
        /// <returns>A task</returns>
        public static async Task AppendWaveAsync(Stream currentAudioStream, Stream appendAudioStream,
            WaveFormat audioFormat, Stream concatenatedStream)
        {
            // Positions are saved first so every stream can be put back after the readers have
            // moved them.
            var currentPosition = currentAudioStream.Position;
            var currentPositionAppend = appendAudioStream.Position;
            currentAudioStream.Seek(0, SeekOrigin.Begin);
            appendAudioStream.Seek(0, SeekOrigin.Begin);
            concatenatedStream.Seek(0, SeekOrigin.Begin);
            // IgnoreDisposeStream lets disposing the writer finish the header without closing the
            // caller's output stream.
            using (var concatenatedAudioWriter = new WaveFileWriter(new IgnoreDisposeStream(concatenatedStream), audioFormat))
            using (WaveFileReader currentAudioReader = new WaveFileReader(currentAudioStream))
            using (WaveFileReader appendAudioReader = new WaveFileReader(appendAudioStream))
            {
                // The data chunks are copied one after another, so both inputs must already share
                // audioFormat; nothing is converted.
                await currentAudioReader.CopyToAsync(concatenatedAudioWriter);
                await appendAudioReader.CopyToAsync(concatenatedAudioWriter);
            }

            // This runs only after the using block, when the writer has been disposed and its
            // header sizes written.
            currentAudioStream.Seek(currentPosition, SeekOrigin.Begin);
            appendAudioStream.Seek(currentPositionAppend, SeekOrigin.Begin);
            concatenatedStream.Seek(0, SeekOrigin.Begin);
        }

        /// <summary>
        /// Inserts an audio stream into a raw audio stream at a specific position.
        /// 
        /// Upon completion, the positions of the current and inserted audio streams will remain the same.
        /// The position of the concatenated stream will be at the start afterwards.
        /// </summary>
        /// <param name="currentAudioStream">The stream to the current raw audio which is being edited</param>
        /// <param name="insertAudioStream">The stream to the raw audio which should be inserted into the current raw audio</param>
        /// <param name="unalignedPosition">The position into the current audio where the insertion should take place</param>
        /// <param name="audioFormat">The format info of the current stream, must be equal to the second stream to be merged properly</param>
        /// <param name="concatenatedStream">A stream in which to write the concatenated audio files</param>
        /// <returns>A task</returns>
        public static async Task InsertWaveAsync(Stream currentAudioStream, Stream insertAudioStream, long unalignedPosition,
            WaveFormat audioFormat, Stream concatenatedStream)
        {
            var currentPosition = currentAudioStream.Position;
            var currentPositionInsert = insertAudioStream.Position;
            currentAudioStream.Seek(0, SeekOrigin.Begin);
            insertAudioStream.Seek(0, SeekOrigin.Begin);
            concatenatedStream.Seek(0, SeekOrigin.Begin);
            using (var concatenatedAudioWriter = new WaveFileWriter(new IgnoreDisposeStream(concatenatedStream), audioFormat))
            using (WaveFileReader currentAudioReader = new WaveFileReader(currentAudioStream))
            using (WaveFileReader insertAudioReader = new WaveFileReader(insertAudioStream))
            {
                // The position is a byte offset into the data chunk, not into the file.
                var position = currentAudioReader.GetBlockAlignedPosition(unalignedPosition);
                // Audio before the insertion point is copied first; the rest of the current audio
                // follows the inserted audio.
                currentAudioReader.PartialCopyTo(position, concatenatedAudioWriter);
                await insertAudioReader.CopyToAsync(concatenatedAudioWriter);
                await currentAudioReader.CopyToAsync(concatenatedAudioWriter);
            }

            currentAudioStream.Seek(currentPosition, SeekOrigin.Begin);
            insertAudioStream.Seek(currentPositionInsert, SeekOrigin.Begin);
            concatenatedStream.Seek(0, SeekOrigin.Begin);
        }

        /// <summary>
        /// Overwrites an audio file at a specific position with new audio.
        /// 
        /// Upon completion, the positions of the current and overwrite audio streams will remain the same,
        /// and the concatenated stream will be positioned at the start of the stream.
        /// </summary>
        /// <param name="currentAudioStream">The stream to the current raw audio which is being edited</param>
        /// <param name="overwriteAudioStream">The stream to the raw audio which should overwrite part of the current raw audio</param>
        /// <param name="unalignedPosition">The position which to overwrite in the current audio</param>
        /// <param name="audioFormat">The format info of the current stream, must be equal to the second stream to be merged properly</param>
        /// <param name="concatenatedStream">A stream in which to write the concatenated audio files</param>
        /// <returns>A task</returns>
        public static async Task OverwriteWaveAsync(Stream currentAudioStream, Stream overwriteAudioStream, long unalignedPosition,
            WaveFormat audioFormat, Stream concatenatedStream)
        {
            var currentPosition = currentAudioStream.Position;
            var currentPositionOverwrite = overwriteAudioStream.Position;
            currentAudioStream.Seek(0, SeekOrigin.Begin);
            overwriteAudioStream.Seek(0, SeekOrigin.Begin);
            concatenatedStream.Seek(0, SeekOrigin.Begin);
            using (var concatenatedAudioWriter = new WaveFileWriter(new IgnoreDisposeStream(concatenatedStream), audioFormat))
            using (WaveFileReader currentAudioReader = new WaveFileReader(currentAudioStream))
            using (WaveFileReader overwriteAudioReader = new WaveFileReader(overwriteAudioStream))
            {
                // Audio before the overwrite point is kept and the original audio after it is
                // replaced.
                var position = currentAudioReader.GetBlockAlignedPosition(unalignedPosition);
                currentAudioReader.PartialCopyTo(position, concatenatedAudioWriter);
                await overwriteAudioReader.CopyToAsync(concatenatedAudioWriter);
                // The overwritten region is skipped by the byte length of the new audio, so the
                // result keeps its original length unless the new audio runs past the end.
                currentAudioReader.Seek(overwriteAudioReader.Length, SeekOrigin.Current);
                await currentAudioReader.CopyToAsync(concatenatedAudioWriter);
            }

            currentAudioStream.Seek(currentPosition, SeekOrigin.Begin);
            overwriteAudioStream.Seek(currentPositionOverwrite, SeekOrigin.Begin);
            concatenatedStream.Seek(0, SeekOrigin.Begin);
        }
    }
}
