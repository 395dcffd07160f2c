/*
 * Adapts a PowerMic II COM device to the app's microphone abstraction. Initialize stores the two
 * COM objects and a sink, records the device name and its supported buttons and functions, and
 * calls InitializeEvents last. Device callbacks for button press and release, removal, and scan
 * start and finish are translated and forwarded to the sink; their exceptions are traced rather
 * than thrown. ScanAsync starts a barcode scan on a worker thread, guarded by IsScanning, and the
 * scanned text reaches the sink through the scan-finished callback. SetMicrophoneStatus drives the
 * LEDs, and Dispose releases the COM objects once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Solridex.InSync.Microphones;
using PIA.POWERMICCTRLLib;

namespace Solridex.InSync.PowerMic {
    /// <summary>
    /// Receives the events a PowerMic forwards. Each call passes the PowerMic instance, so one sink
    /// can serve several devices.
    /// </summary>
    internal interface IPowerMicSink {
        Task OnPowerMicButtonPressedAsync(PowerMic device, PowerMicButtonFunction buttonFunction);

        Task OnPowerMicButtonReleasedAsync(PowerMic device, PowerMicButtonFunction buttonFunction);

        Task OnPowerMicDisconnectedAsync(PowerMic device);

        Task OnPowerMicScanStartedAsync(PowerMic device);

        Task OnPowerMicScanFinishedAsync(PowerMic device, string data);
    }

    internal partial class PowerMic : IManualBarcodeScannerMicrophone {
        private readonly TraceSource traceSource;
        /// <summary>
        /// Both COM references are released and set to null in Dispose.
        /// </summary>
        private IUSBDevice device;
        private PowerMic2Obj powerMicDevice;
        private IPowerMicSink sink;
        private bool isDisposed;

        public string Id { get; private set; }
        public string Name { get; private set; }

        public List<MicrophoneDeviceButton> SupportedButtons { get; private set; }

        public List<MicrophoneDeviceButtonFunction> SupportedFunctions { get; private set; }

        public bool HasSlideButton => false;

        /// <summary>
        /// Returns false whenever powerMicDevice is null, which is the case before Initialize and
        /// after Dispose, instead of throwing.
        /// </summary>
        public bool IsScannerPresent => powerMicDevice?.ScannerPresent ?? false;

        /// <summary>
        /// Set only by ScanAsync for the duration of the Scan call, so a second concurrent call is
        /// rejected.
        /// </summary>
        public bool IsScanning { get; private set; }
        public MicrophoneType MicrophoneType => MicrophoneType.PowerMic2;

        internal PowerMic() {
            this.traceSource = new TraceSource(GetType().FullName);
        }

        /// <summary>
        /// Must run before ScanAsync or SetMicrophoneStatus, because those dereference
        /// powerMicDevice without a null check.
        /// </summary>
        internal void Initialize(IUSBDevice device, PowerMic2Obj powerMicDevice, IPowerMicSink sink) {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(Initialize));
            try {
                this.device = device;
                this.powerMicDevice = powerMicDevice;
                this.sink = sink;
                // A fresh GUID on each Initialize, so a device that is reconnected and initialized
                // again gets a different Id.
                this.Id = Guid.NewGuid().ToString();
                this.Name = this.powerMicDevice.ProductString;
                // This list and SupportedButtons each hold 11 entries and are rebuilt on every
                // call.
                SupportedFunctions = new List<MicrophoneDeviceButtonFunction>() {
                    MicrophoneDeviceButtonFunction.SkipForward,
                    MicrophoneDeviceButtonFunction.SkipBackward,
                    MicrophoneDeviceButtonFunction.NavigateForward,
                    MicrophoneDeviceButtonFunction.NavigateBackward,
                    MicrophoneDeviceButtonFunction.PlayPause,
                    MicrophoneDeviceButtonFunction.Select,
                    MicrophoneDeviceButtonFunction.Action1,
                    MicrophoneDeviceButtonFunction.Record,
                    MicrophoneDeviceButtonFunction.Scan,
                    MicrophoneDeviceButtonFunction.Pedal1,
                    MicrophoneDeviceButtonFunction.Spare,
                };
                SupportedButtons = new List<MicrophoneDeviceButton>() {
                    MicrophoneDeviceButton.Rewind,
                    MicrophoneDeviceButton.FastForward,
                    MicrophoneDeviceButton.TabBackward,
                    MicrophoneDeviceButton.TabForward,
                    MicrophoneDeviceButton.ModeA,
                    MicrophoneDeviceButton.Select,
                    MicrophoneDeviceButton.ModeC,
                    MicrophoneDeviceButton.Dictate,
                    MicrophoneDeviceButton.Scan,
                    MicrophoneDeviceButton.Transcribe,
                    MicrophoneDeviceButton.ModeB,
                };
                // Runs after every field is assigned, so nothing it sets up sees a partially
                // initialized object.
                this.InitializeEvents();
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Async void handlers cannot be awaited by their caller, so each one catches and traces
        /// its own exceptions.
        /// </summary>
        private async void powerMicDevice_Removed() {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(this.powerMicDevice_Removed));
            try {
                // Events are unhooked before the sink is notified, so a departed device delivers
                // no further callbacks.
                this.UninitializeEvents();
                await this.sink.OnPowerMicDisconnectedAsync(this);
            } catch (Exception ex) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(this.powerMicDevice_Removed)} {ex}");
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private async void powerMicDevice_ButtonRelease(PMII_MICBUTTONS btncode) {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(this.powerMicDevice_ButtonRelease));
            try {
                // Codes that have no mapping are only traced, and the sink is not called. The
                // pattern matches only a non-null result.
                if (btncode.ToPowerMicButtonFunction() is PowerMicButtonFunction buttonFunction) {
                    await this.sink.OnPowerMicButtonReleasedAsync(this, buttonFunction);
                } else {
                    this.traceSource.TraceEvent(TraceEventType.Information, 0, $"Unknown powermic button: {btncode}");
                }
            } catch (Exception ex) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(this.powerMicDevice_ButtonRelease)}: {ex}");
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private async void powerMicDevice_ButtonPress(PMII_MICBUTTONS btncode) {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(this.powerMicDevice_ButtonPress));
            try {
                if (btncode.ToPowerMicButtonFunction() is PowerMicButtonFunction buttonFunction) {
                    await this.sink.OnPowerMicButtonPressedAsync(this, buttonFunction);
                } else {
                    this.traceSource.TraceEvent(TraceEventType.Information, 0, $"Unknown powermic button: {btncode}");
                }
            } catch (Exception ex) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(this.powerMicDevice_ButtonPress)}: {ex}");
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Completes normally even if the device scan fails, because the exception is traced inside
        /// the task. The scanned data is not returned here; it reaches the sink through
        /// PowerMicDevice_ScanFinished.
        /// </summary>
        public async Task ScanAsync() {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(ScanAsync));
            try {
                // The "Scanner not Present" and "Scanner is busy" errors are thrown before
                // IsScanning is set, so neither leaves the flag stuck.
                if (!this.powerMicDevice.ScannerPresent) {
                    throw new InvalidOperationException("Scanner not Present");
                }
                if (this.IsScanning) {
                    throw new InvalidOperationException("Scanner is busy");
                }
                this.IsScanning = true;
                try {
                    // Task.Run moves the blocking COM Scan call onto a thread-pool thread so the
                    // caller's thread is not held.
                    await Task.Run(() => {
                        try {
                            this.powerMicDevice.Scan();
                        } catch (Exception ex) {
                            this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(ScanAsync)}: {ex}");
                        }
                    });
                } finally {
                    // The flag is cleared whether Scan succeeds or fails, so a later ScanAsync can
                    // run.
                    this.IsScanning = false;
                }
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private async void PowerMicDevice_ScanStarted() {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(PowerMicDevice_ScanStarted));
            try {
                await this.sink.OnPowerMicScanStartedAsync(this);
            } catch (Exception ex) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(PowerMicDevice_ScanStarted)}: {ex}");
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Only pbstrData is passed on to the sink.
        /// </summary>
        private async void PowerMicDevice_ScanFinished(string pbstrData, int pbSuccess) {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(PowerMicDevice_ScanFinished));
            try {
                await this.sink.OnPowerMicScanFinishedAsync(this, pbstrData);
            } catch (Exception ex) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(PowerMicDevice_ScanFinished)}: {ex}");
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Maps the status to an LED colour. For example, Ready gives micLedGreen and NotReady
        /// gives micLedRed. None and any unrecognised value turn the LEDs off; an unrecognised
        /// value is also traced.
        /// </summary>
        public void SetMicrophoneStatus(MicrophoneStatus microphoneStatus) {
            switch (microphoneStatus) {
                case MicrophoneStatus.None:
                    this.powerMicDevice.SetLedState(MicLedStateType.micLedOff);
                    break;
                case MicrophoneStatus.Ready:
                    this.powerMicDevice.SetLedState(MicLedStateType.micLedGreen);
                    break;
                case MicrophoneStatus.NotReady:
                    this.powerMicDevice.SetLedState(MicLedStateType.micLedRed);
                    break;
                default:
                    this.traceSource.TraceEvent(TraceEventType.Information, 0, $"Unknown Microphone status: {microphoneStatus}");
                    this.powerMicDevice.SetLedState(MicLedStateType.micLedOff);
                    break;
            }
        }

        public void Dispose() {
            // The isDisposed flag makes repeated calls do nothing.
            if (isDisposed) { return; }
            if (this.powerMicDevice != null) {
                // Event handlers are detached before the COM object is released, so no callback
                // arrives on a released object.
                this.UninitializeEvents();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.powerMicDevice);
                // Setting the field to null makes IsScannerPresent report false and lets the null
                // checks skip this block later.
                this.powerMicDevice = null;
            }
            if (this.device != null) {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.device);
                this.device = null;
            }
            this.isDisposed = true;
        }

    }
}
