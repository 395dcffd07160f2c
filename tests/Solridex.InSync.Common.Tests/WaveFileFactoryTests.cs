/*
 * Tests WaveFileFactory's append, insert and overwrite operations on in-memory WAV files built
 * with NAudio. MakeWave wraps a byte array in a WAV container and ReadData pulls the audio bytes
 * back out, so each test compares the result's data with an expected byte sequence. The cases
 * cover positions inside a sample, stereo alignment, an overwrite that runs past the end, a
 * negative position and input that is not a WAV file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NAudio.Utils;
using NAudio.Wave;
using Solridex.InSync.Recording;
using Xunit;

namespace Solridex.InSync.Common.Tests
{
    public class WaveFileFactoryTests
    {
        /// <summary>
        /// 16-bit mono gives two-byte blocks, so insert positions are rounded to multiples of two.
        /// </summary>
        private static readonly WaveFormat format = new WaveFormat(11025, 16, 1);

        /// <summary>
        /// Twenty distinct bytes, 1 to 20, make any misplaced splice show up in the comparison.
        /// </summary>
        private static readonly byte[] current = Enumerable.Range(1, 20).Select(i => (byte)i).ToArray();

        private static readonly byte[] added = { 101, 102, 103, 104 };

        private static MemoryStream MakeWave(byte[] data, WaveFormat waveFormat = null)
        {
            var stream = new MemoryStream();
            // IgnoreDisposeStream lets the writer be disposed, which completes the header lengths,
            // while the MemoryStream stays open for the caller.
            using (var writer = new WaveFileWriter(new IgnoreDisposeStream(stream), waveFormat ?? format))
            {
                writer.Write(data, 0, data.Length);
            }

            return stream;
        }

        private static byte[] ReadData(Stream stream)
        {
            // The wrapper keeps the stream open after the reader is disposed, and reader.Length is
            // the length of the audio data, so only the audio bytes are returned.
            using (var reader = new WaveFileReader(new IgnoreDisposeStream(stream)))
            {
                var data = new byte[reader.Length];
                reader.Read(data, 0, data.Length);
                return data;
            }
        }

        [Fact]
        public async Task AppendWaveAsync_AddsAudioAtTheEndAndRestoresPositions()
        {
            var currentStream = MakeWave(current);
            var appendStream = MakeWave(added);
            // A non-zero position on the source checks that the factory puts it back after
            // reading.
            currentStream.Position = 7;
            var result = new MemoryStream();

            await WaveFileFactory.AppendWaveAsync(currentStream, appendStream, format, result);

            // The result is rewound to its start, and the source keeps the position it had before
            // the call.
            Assert.Equal(0, result.Position);
            Assert.Equal(7, currentStream.Position);
            Assert.Equal(current.Concat(added), ReadData(result));
        }

        [Fact]
        public async Task InsertWaveAsync_InsertsAtTheBlockAlignedPosition()
        {
            var result = new MemoryStream();

            // Byte 5 lies inside the third 16-bit sample, so the audio goes in at byte 6.
            await WaveFileFactory.InsertWaveAsync(MakeWave(current), MakeWave(added), 5, format, result);

            Assert.Equal(current.Take(6).Concat(added).Concat(current.Skip(6)), ReadData(result));
        }

        [Fact]
        public async Task InsertWaveAsync_InsertsOnAStereoSampleBoundary()
        {
            var stereo = new WaveFormat(11025, 16, 2);
            var result = new MemoryStream();

            // Byte 5 lies inside the second 4-byte stereo sample, so the audio goes in at byte 8.
            await WaveFileFactory.InsertWaveAsync(MakeWave(current, stereo), MakeWave(added, stereo), 5, stereo, result);

            Assert.Equal(current.Take(8).Concat(added).Concat(current.Skip(8)), ReadData(result));
        }

        [Theory]
        [InlineData(4)]
        [InlineData(18)]
        public async Task OverwriteWaveAsync_ReplacesAudioFromPosition(int position)
        {
            var result = new MemoryStream();

            await WaveFileFactory.OverwriteWaveAsync(MakeWave(current), MakeWave(added), position, format, result);

            Assert.Equal(current.Take(position).Concat(added).Concat(current.Skip(position + added.Length)), ReadData(result));
        }

        [Fact]
        public async Task InsertWaveAsync_NegativePositionThrows()
        {
            // A negative position must raise exactly ArgumentException, since ThrowsAsync does not
            // accept derived types.
            await Assert.ThrowsAsync<ArgumentException>(() =>
                WaveFileFactory.InsertWaveAsync(MakeWave(current), MakeWave(added), -2, format, new MemoryStream()));
        }

        [Fact]
        public async Task AppendWaveAsync_NonWaveInputThrows()
        {
            // Sixty-four zero bytes carry no RIFF header, so reading the current stream fails with
            // FormatException.
            var notWave = new MemoryStream(new byte[64]);

            await Assert.ThrowsAsync<FormatException>(() =>
                WaveFileFactory.AppendWaveAsync(notWave, MakeWave(added), format, new MemoryStream()));
        }
    }
}
