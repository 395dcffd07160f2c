/*
 * Records from a wave-in device into a WaveFile's stream in the file's own wave format. Record
 * builds the device, a WaveFileWriter over the stream and a level sampler, then starts capture;
 * each DataAvailable buffer is written, the written duration is reported, and a level is reported
 * whenever the sampler has collected enough samples. Stop tears down the device and the writer and
 * returns the same WaveFile, which the recorder never disposes. Device and write errors go to
 * listeners instead of being thrown.
 */
using NAudio.Utils;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Solridex.InSync.Recording
{
    public partial class WaveFileRecorder : IDisposable
    {
        private WaveInEvent waveRecorder;
        private WaveFileWriter recorderStream;
        /// <summary>
        /// Kept after Stop so Stop can return it; the caller owns and disposes it.
        /// </summary>
        private WaveFile recordingFile;
        /// <summary>
        /// Recreated for every recording, so level accumulation starts fresh.
        /// </summary>
        private WaveFileRecorderSampler waveRecorderSampler;

        private HashSet<IWaveFileRecorderListener> observers;

        private TimeSpan totalTime;
        private TraceSource traceSource;

        private bool isDisposed;

        public WaveFileRecorder()
        {
            traceSource = new TraceSource(this.GetType().FullName);
            observers = new HashSet<IWaveFileRecorderListener>();
        }

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            this.Deinitialize();

            isDisposed = true;
        }

        private void Initialize(WaveFile recordingFile)
        {
            this.recordingFile = recordingFile;
            // The writer begins at position zero, so a new recording replaces whatever the stream
            // held from the start.
            recordingFile.AudioStream.Seek(0, SeekOrigin.Begin);

            this.waveRecorder = new WaveInEvent()
            {
                WaveFormat = recordingFile.AudioFormat
            };

            // IgnoreDisposeStream leaves the file's stream open when the writer is disposed in
            // Deinitialize.
            this.recorderStream = new WaveFileWriter(new IgnoreDisposeStream(recordingFile.AudioStream), this.waveRecorder.WaveFormat);
            this.waveRecorderSampler = new WaveFileRecorderSampler(recordingFile.AudioFormat);

            this.totalTime = TimeSpan.Zero;

            this.waveRecorder.DataAvailable += this.waveIn_DataAvailable;
            this.waveRecorder.RecordingStopped += this.waveRecorder_RecordingStopped;
        }

        public void Record(WaveFile recordingFile)
        {
            // A non-null device means a recording is running; the call is ignored rather than
            // starting a second one.
            if (waveRecorder != null)
            {
                // Recorder is still in use, don't overwrite it
                return;
            }

            this.Initialize(recordingFile);
            this.waveRecorder.StartRecording();
        }

        public WaveFile Stop()
        {
            // Before any Record call this returns null, since no file has been assigned.
            Deinitialize();
            return recordingFile;
        }

        private void Deinitialize()
        {
            if (this.waveRecorder != null)
            {
                // The device is stopped and unsubscribed before the writer is disposed, so the
                // data handler has nothing left to write once the writer is gone.
                this.waveRecorder.StopRecording();
                this.waveRecorder.RecordingStopped -= this.waveRecorder_RecordingStopped;
                this.waveRecorder.DataAvailable -= this.waveIn_DataAvailable;
                this.waveRecorder.Dispose();
                this.waveRecorder = null;
            }

            if (this.recorderStream != null)
            {
                // Disposing the WaveFileWriter finalizes the wave header's length fields in the
                // underlying stream.
                this.recorderStream.Dispose();
                this.recorderStream = null;
            }
        }

        private void waveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            try
            {
                var buffer = e.Buffer;
                var bytesRecorded = e.BytesRecorded;

                // Only BytesRecorded bytes are valid; the rest of the buffer can hold stale data.
                this.recorderStream.Write(buffer, 0, bytesRecorded);
                // Duration comes from bytes written so far; e.g. 22050 bytes in the 16-bit 11025
                // Hz format give 1 s.
                totalTime = this.recorderStream.GetTotalTime();
                this.OnRecordingProgressChanged(totalTime);

                // Level failures are swallowed so a metering problem never interrupts writing the
                // audio.
                try
                {
                    float level;
                    if (waveRecorderSampler.CalculateVolumeLevel(buffer, bytesRecorded, out level))
                    {
                        this.OnSignalStrengthChanged(level);
                    }
                }
                catch
                { }
            }
            catch (Exception exception)
            {
                // Write failures are reported; the device keeps delivering buffers.
                this.OnRecordingException(exception);
            }
        }

        private void waveRecorder_RecordingStopped(object sender, StoppedEventArgs e)
        {
            if (e.Exception == null)
            {
                return;
            }

            this.OnRecordingException(e.Exception);
        }

        public void AddListener(IWaveFileRecorderListener sink)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "AddListener");
            try
            {
                // The set ignores duplicates anyway; the check only adds a trace warning.
                if (observers.Contains(sink))
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot add listener. It is already in queue.");
                    return;
                }
                observers.Add(sink);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        public void RemoveListener(IWaveFileRecorderListener sink)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "RemoveListener");
            try
            {
                if (!observers.Remove(sink))
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot remove listener. It does not exist in queue.");
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
    }

    partial class WaveFileRecorder
    {
        private void OnRecordingException(Exception exc)
        {
            // ToList takes a snapshot so listeners may register or unregister from inside a
            // callback.
            observers.ToList().ForEach(i => i.OnRecordingException(exc));
        }

        private void OnRecordingProgressChanged(TimeSpan totalTime)
        {
            observers.ToList().ForEach(i => i.OnRecordingProgressChanged(totalTime));
        }

        private void OnSignalStrengthChanged(float level)
        {
            observers.ToList().ForEach(i => i.OnSignalStrengthChanged(level));
        }
    }
}
