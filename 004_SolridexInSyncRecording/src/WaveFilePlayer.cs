/*
 * Plays a WaveFile through a WaveOut device and reports progress and errors to registered
 * listeners. Load takes ownership of the file: it unloads and disposes any previous file, then
 * builds a WaveFileReader over the file's stream and starts a 100 ms timer whose ticks copy the
 * reader's time and position into the public properties and notify listeners. Transport calls
 * (Play, Pause, Stop, GoTo, the skip methods) return early while no file is loaded. Unload, Load
 * and Dispose all go through Deinitialize, which stops the timer and releases the file, the device
 * and the reader.
 */
using NAudio.Utils;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Timers;

namespace Solridex.InSync.Recording
{
    public partial class WaveFilePlayer : IDisposable
    {
        /// <summary>
        /// Output device; created per loaded file in Initialize and disposed in Deinitialize.
        /// </summary>
        private IWavePlayer wavePlayer;
        /// <summary>
        /// Reader over the loaded file's stream; it is both the device's input and the source of
        /// every time and position value.
        /// </summary>
        private WaveFileReader playerStream;
        /// <summary>
        /// Polls progress every 100 ms while a file is loaded; created once and reused across
        /// loads, with only its Elapsed handler attached and detached.
        /// </summary>
        private Timer timer;

        /// <summary>
        /// A set, so one listener is notified at most once per event.
        /// </summary>
        private HashSet<IWaveFilePlayerListener> observers;

        private TraceSource traceSource;
        /// <summary>
        /// Used both as the WaveOut buffer latency and as the amount handed to Rewind after Pause
        /// or Stop.
        /// </summary>
        private TimeSpan desiredLatency;

        /// <summary>
        /// Owned by the player once loaded; Unload, Load and Dispose dispose it.
        /// </summary>
        public WaveFile PlaybackFile { get; private set; }
        /// <summary>
        /// These three values are snapshots taken in UpdatePlayerPositions, so after GoTo or a skip
        /// they can lag the reader until the next timer tick.
        /// </summary>
        public TimeSpan TotalTime { get; private set; }
        public TimeSpan CurrentTime { get; private set; }
        public long CurrentPosition { get; private set; }

        private bool isDisposed;

        public bool IsAtEnd
        {
            get
            {
                // Exact equality with TotalTime, so any position short of the last tick's end
                // value counts as not at the end; an empty or unloaded file (TotalTime zero) never
                // counts as at the end.
                var timeFromStart = CurrentTime;
                var totalTime = TotalTime;
                if (totalTime > TimeSpan.Zero && timeFromStart == totalTime)
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsAtStart
        {
            get
            {
                var timeFromStart = CurrentTime;
                // Anything within the first 500 ms counts as the start, but only when a file with
                // some length is loaded.
                if (TotalTime > TimeSpan.Zero && timeFromStart < TimeSpan.FromMilliseconds(500.0))
                {
                    return true;
                }

                return false;
            }
        }

        public WaveFilePlayer()
        {
            // The trace source is named after the runtime type, so a subclass traces under its own
            // name.
            traceSource = new TraceSource(this.GetType().FullName);
            timer = new Timer(100.0);
            desiredLatency = TimeSpan.FromMilliseconds(100.0);
            observers = new HashSet<IWaveFilePlayerListener>();
        }

        public WaveFilePlayer(WaveFile newPlaybackFile)
            : this()
        {
            Load(newPlaybackFile);
        }

        public void Dispose()
        {
            // Repeated Dispose calls do nothing after the first.
            if (isDisposed)
            {
                return;
            }

            this.Deinitialize();

            isDisposed = true;
        }

        private void Initialize(WaveFile playbackFile)
        {
            PlaybackFile = playbackFile;
            // Rewinds the shared stream so the reader parses the wave header from the first byte.
            playbackFile.AudioStream.Seek(0, SeekOrigin.Begin);
            this.wavePlayer = new WaveOut()
            {
                DesiredLatency = (int)Math.Floor(desiredLatency.TotalMilliseconds)
            };

            // IgnoreDisposeStream keeps the file's stream open when the reader is disposed; only
            // WaveFile.Dispose closes it.
            this.playerStream = new WaveFileReader(new IgnoreDisposeStream(playbackFile.AudioStream));
            this.wavePlayer.Init(playerStream);
            // Handlers are attached here and detached in Deinitialize, so repeated Load calls
            // never leave a duplicate subscription.
            this.wavePlayer.PlaybackStopped += this.wavePlayer_PlaybackStopped;
            this.timer.Elapsed += this.timer_Elapsed;
            this.timer.Start();
        }

        public void Load(WaveFile playbackFile)
        {
            // Releases and disposes any previously loaded file before taking the new one.
            this.Unload();
            this.Initialize(playbackFile);
            // Pushes the new file's length and start position to listeners right away instead of
            // waiting for the first tick.
            this.UpdatePlayerPositions();
        }

        private void Deinitialize()
        {
            // The timer is stopped and detached first, so no later tick reads a reader that is
            // about to be disposed.
            this.timer.Stop();
            this.timer.Elapsed -= this.timer_Elapsed;
            if (PlaybackFile != null)
            {
                this.PlaybackFile.Dispose();
                this.PlaybackFile = null;
            }

            if (this.wavePlayer != null)
            {
                this.wavePlayer.Stop();
                this.wavePlayer.PlaybackStopped -= this.wavePlayer_PlaybackStopped;
                this.wavePlayer.Dispose();
                this.wavePlayer = null;
            }

            if (this.playerStream != null)
            {
                this.playerStream.Dispose();
                this.playerStream = null;
            }
        }

        public void Unload()
        {
            this.Deinitialize();
            // Listeners receive a zero current and total time after an unload.
            this.UpdatePlayerPositions();
        }

        private void UpdatePlayerPositions()
        {
            if (this.playerStream == null)
            {
                this.TotalTime = TimeSpan.Zero;
                this.CurrentTime = TimeSpan.Zero;
                this.CurrentPosition = 0;
            }
            else
            {
                this.TotalTime = this.playerStream.TotalTime;
                this.CurrentTime = this.playerStream.CurrentTime;
                this.CurrentPosition = this.playerStream.Position;
            }

            // Listeners are notified on every call, including unchanged values; from the timer
            // this runs on a thread-pool thread.
            this.OnPlaybackProgressChanged(CurrentTime, TotalTime);
        }

        public void Play()
        {
            if (PlaybackFile == null)
            {
                return;
            }

            // When playback has reached the end, Play starts again from zero instead of resuming
            // at the end.
            if (playerStream.TotalTime == playerStream.CurrentTime)
            {
                this.Play(TimeSpan.FromSeconds(0));
            }
            else
            {
                this.wavePlayer.Play();
            }
        }

        public void Play(TimeSpan timeFromStart)
        {
            if (PlaybackFile == null)
            {
                return;
            }

            this.GoTo(timeFromStart);
            this.wavePlayer.Play();
        }

        public void Pause()
        {
            if (PlaybackFile == null)
            {
                return;
            }

            // The state is read before pausing, because after Pause it no longer reports Playing.
            var isPlaying = this.wavePlayer.PlaybackState == PlaybackState.Playing;
            this.wavePlayer.Pause();
            // No rewind when the player was already paused or stopped, or when it sits at the end.
            if (isPlaying && !IsAtEnd)
            {
                Rewind(desiredLatency);
            }
        }

        public void Stop()
        {
            if (PlaybackFile == null)
            {
                return;
            }

            var isPlaying = this.wavePlayer.PlaybackState == PlaybackState.Playing;
            this.wavePlayer.Stop();
            if (isPlaying && !IsAtEnd)
            {
                Rewind(desiredLatency);
            }
        }

        public void GoTo(TimeSpan timeFromStart)
        {
            if (PlaybackFile == null)
            {
                return;
            }

            // Setting the reader's CurrentTime moves its byte position; the public properties
            // follow on the next timer tick.
            this.playerStream.CurrentTime = timeFromStart;
        }

        public void FastForward(TimeSpan timeFromPosition)
        {
            if (PlaybackFile == null)
            {
                return;
            }

            // The TimeSpan is cut to whole seconds before it reaches Skip.
            this.playerStream.Skip((int)timeFromPosition.TotalSeconds);
        }

        public void GoToStart()
        {
            if (PlaybackFile == null)
            {
                return;
            }

            this.playerStream.Seek(0, SeekOrigin.Begin);
        }

        public void Rewind(TimeSpan timeFromPosition)
        {
            if (PlaybackFile == null)
            {
                return;
            }

            // Negative whole seconds make Skip move backwards.
            this.playerStream.Skip(-(int)timeFromPosition.TotalSeconds);
        }

        public void GoToEnd()
        {
            if (PlaybackFile == null)
            {
                return;
            }

            this.playerStream.Seek(0, SeekOrigin.End);
        }

        private void wavePlayer_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            // A normal stop, including reaching the end of the data, is not reported; only device
            // errors reach listeners.
            if (e.Exception == null)
            {
                return;
            }

            this.OnPlaybackException(e.Exception);
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Checked again here because a tick can arrive after Unload has started.
                if (PlaybackFile == null)
                {
                    return;
                }

                this.UpdatePlayerPositions();
            }
            catch (Exception exception)
            {
                // Failures on the timer thread are handed to listeners instead of being thrown.
                this.OnPlaybackException(exception);
            }
        }

        public void AddListener(IWaveFilePlayerListener sink)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "AddListener");
            try
            {
                // The explicit check exists so a duplicate registration is traced as a warning;
                // the set would ignore it anyway.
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

        public void RemoveListener(IWaveFilePlayerListener sink)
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

    partial class WaveFilePlayer
    {
        private void OnPlaybackException(Exception exc)
        {
            // The ToList snapshot lets a listener add or remove listeners during its callback
            // without breaking the iteration.
            observers.ToList().ForEach(i => i.OnPlaybackException(exc));
        }

        private void OnPlaybackProgressChanged(TimeSpan currentTime, TimeSpan totalTime)
        {
            observers.ToList().ForEach(i => i.OnPlaybackProgressChanged(currentTime, totalTime));
        }
    }
}
