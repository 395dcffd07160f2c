/*
 * Wires the PowerMic device's button, removal and scan events to this class's handlers and unwires
 * them again. InitializeEvents and UninitializeEvents work as a pair on the same powerMicDevice.
 */
using System;
using PIA.POWERMICCTRLLib;

namespace Solridex.InSync.PowerMic {
    internal partial class PowerMic {
        /// <summary>
        /// The lambdas are kept in fields because each lambda expression makes a new delegate. Only
        /// removing the stored instance detaches the handler added in InitializeEvents.
        /// </summary>
        private Action<int> buttonPressHandler;
        private Action<int> buttonReleaseHandler;

        /// <summary>
        /// Hooks the device's events. The device library raises button codes as plain ints; they
        /// are handed on as PMII_MICBUTTONS.
        /// </summary>
        private void InitializeEvents() {
            this.buttonPressHandler = btncode => this.powerMicDevice_ButtonPress((PMII_MICBUTTONS)btncode);
            this.buttonReleaseHandler = btncode => this.powerMicDevice_ButtonRelease((PMII_MICBUTTONS)btncode);
            this.powerMicDevice.ButtonPress += this.buttonPressHandler;
            this.powerMicDevice.ButtonRelease += this.buttonReleaseHandler;
            this.powerMicDevice.Removed += this.powerMicDevice_Removed;
            this.powerMicDevice.ScanStarted += this.PowerMicDevice_ScanStarted;
            this.powerMicDevice.ScanFinished += this.PowerMicDevice_ScanFinished;
        }

        /// <summary>
        /// Removes from whatever powerMicDevice holds now, so it must run before that field is
        /// replaced; otherwise the old device keeps calling these handlers.
        /// </summary>
        private void UninitializeEvents() {
            this.powerMicDevice.ButtonPress -= this.buttonPressHandler;
            this.powerMicDevice.ButtonRelease -= this.buttonReleaseHandler;
            this.powerMicDevice.Removed -= this.powerMicDevice_Removed;
            this.powerMicDevice.ScanStarted -= this.PowerMicDevice_ScanStarted;
            this.powerMicDevice.ScanFinished -= this.PowerMicDevice_ScanFinished;
        }
    }
}
