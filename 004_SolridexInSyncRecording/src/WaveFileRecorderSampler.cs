using NAudio.Wave;
using System;
using System.Linq;

namespace Solridex.InSync.Recording
{
    class WaveFileRecorderSampler
    {
        /// <summary>
        /// Value of highest sample in normalized format
        /// </summary>
        private float maxSampleValue;

        /// <summary>
        /// Value of lowest sample in normalized format
        /// </summary>
        private float minSampleValue;

        /// <summary>
        /// Amount of samples until a notification should be triggered
        /// </summary>
        private int samplesPerNotification;

        /// <summary>
        /// Current samples counter, samples are accumulated until 
        /// samplesPerNotification is reached
        /// </summary>
        private int currentSamples = 0;

        private WaveFormat waveFormat;

        internal WaveFileRecorderSampler(WaveFormat waveFormat)
        {
            this.waveFormat = waveFormat;
            // One notification per tenth of a second of audio; at 11025 Hz that is every 1102
            // samples.
            this.samplesPerNotification = waveFormat.SampleRate / 10;
        }

        /// <summary>
        /// Resets the sample information
        /// </summary>
        private void ResetSamples()
        {
            this.currentSamples = 0;
            this.maxSampleValue = 0;
            this.minSampleValue = 0;
        }

        /// <summary>
        /// Adds one sample to the values of the recorder sampler.
        /// </summary>
        /// <param name="sample">Normalized sample</param>
        private void AddSample(float sample)
        {
            maxSampleValue = Math.Max(maxSampleValue, sample);
            minSampleValue = Math.Min(minSampleValue, sample);
            currentSamples++;
        }

        /// <summary>
        /// Calculates voice level based on the current buffer samples.
        /// Writes the value to volume level and returns true if the value
        /// should be notified back to listeners. Returns false if not enough
        /// data has been accumulated, in which case the value of volume level
        /// should not be used
        /// </summary>
        /// <param name="buffer">Contains all bytes of wave data</param>
        /// <param name="bytesRecorded">Amount of bytes contained in the buffer</param>
        /// <param name="volumeLevel">Volume level value between 0-100</param>
        /// <returns><c>true</c> if voice level was calculated, <c>false</c> if not enough data was accumulated</returns>
        internal bool CalculateVolumeLevel(byte[] buffer, int bytesRecorded, out float volumeLevel)
        {
            volumeLevel = 0;
            if (waveFormat is LegacySolridexWaveFormat)
            {
                for (var i = 0; i < bytesRecorded; i++)
                {
                    // 8-bit PCM is unsigned with its midpoint at 128, so byte 0 maps to -1.0 and
                    // 255 to about 0.99.
                    var sample = buffer[i] / 128.0f - 1.0f;
                    this.AddSample(sample);
                }
            }
            else if (waveFormat is SolridexWaveFormat)
            {
                for (var i = 0; i < bytesRecorded; i += 2)
                {
                    // 16-bit samples are little-endian signed values and are scaled by 32768 into
                    // the range -1.0 to 1.0.
                    short sample = (short)((buffer[i + 1] << 8) | buffer[i]);
                    var sample32Bit = sample / 32768f;
                    this.AddSample(sample32Bit);
                }
            }
            
            else
            {
                // The wave format is not supported
                return false;
            }

            // Notify only when enough samples have been accumulated
            if (this.samplesPerNotification < 1 || currentSamples < this.samplesPerNotification)
            {
                return false;
            }

            // The level is the peak absolute amplitude as a percentage, for example -0.5 gives 50.
            volumeLevel = Math.Max(maxSampleValue, Math.Abs(minSampleValue)) * 100;
            this.ResetSamples();
            return true;
        }
    }
}
