using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PIA.POWERMICCTRLLib {
	#region Component Mappings
	#region PowerMic
	#region Interfaces
    /// <summary>
    /// Describes a USB device
    /// </summary>
    [Guid("9EF6F4F7-FF24-45DA-88CB-7C9659903133")]
    [ComImport()]
    public interface IUSBDevice : IUSBDeviceAttr {
        /// <summary>
        /// Object for the USB device that is connected..
        /// </summary>
        [DispId(10)]
        object USBDeviceObject {
            // InternalCall marks the body as supplied by the runtime through COM interop; these
            // members must keep their DispId to match the type library.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(10)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get; }

        /// <summary>
        /// Type of USB device that is connected.
        /// </summary>
        [DispId(11)]
        USBDevicesType USBDeviceType {
            // Reports whether the connected device is a plain microphone, one with a scanner, or a
            // foot pedal.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(11)]
            get; }

    }
	#endregion

	#region Enums
    /// <summary>
    /// Codes for the LED state on the mic
    /// </summary>
    public enum MicLedStateType {
        /// <summary>
        /// LEDs are OFF
        /// </summary>
        micLedOff = 0,
        /// <summary>
        /// LEDs are RED
        /// </summary>
        micLedRed = 256,
        /// <summary>
        /// LEDs are GREEN
        /// </summary>
        micLedGreen = 512,
        /// <summary>
        /// LEDs are Orange
        /// </summary>
        micLedGreenRed = 768,
    }
    /// <summary>
    /// PowerMicII button codes
    /// </summary>
    public enum PMII_MICBUTTONS {
        /// <summary>
        /// Transcribe button
        /// </summary>
        BTN_TRANSCRIBE = 1,
        /// <summary>
        /// Transcription Backward / Back
        /// </summary>
        BTN_TABBACKWARD = 2,
        /// <summary>
        /// Dictate button
        /// </summary>
        BTN_DICTATE = 4,
        /// <summary>
        /// Transcription Forward / Next
        /// </summary>
        BTN_TABFORWARD = 8,
        /// <summary>
        /// Rewind button
        /// </summary>
        BTN_REWIND = 16,
        /// <summary>
        /// Fast Forward button
        /// </summary>
        BTN_FASTFORWARD = 32,
        /// <summary>
        /// Play/Stop button
        /// </summary>
        BTN_STOPPLAY = 64,
        /// <summary>
        /// Slide left customize button
        /// </summary>
        BTN_CUSTOMLEFT = 128,
        /// <summary>
        /// Enter/Select button
        /// </summary>
        BTN_ENTERSELECT = 256,
        /// <summary>
        /// Slide right customizable button
        /// </summary>
        BTN_CUSTOMRIGHT = 512,
        /// <summary>
        /// Scan button
        /// </summary>
        BTN_SCAN = 1024,
        /// <summary>
        /// Not handled by ToPowerMicButtonFunction in the press and release handlers; these are
        /// logged as unknown buttons.
        /// </summary>
        BTN_MOUSELEFT = 2048,
        BTN_MOUSERIGHT = 4096,
        BTN_TRIGGER = 8192,
    }
    /// <summary>
    /// Type of USB device found
    /// </summary>
    public enum USBDevicesType {
        /// <summary>
        /// Unknown device type
        /// </summary>
        usbdevUnknown = 0,
        /// <summary>
        /// PowerMic II device
        /// </summary>
        usbdevPowerMic2 = 1,
        /// <summary>
        /// Powermic II device with barcode scanner attached
        /// </summary>
        usbdevPowerMic2Scanner = 2,
        /// <summary>
        /// VEC PowerMic foot pedal
        /// </summary>
        usbdevVecPedal = 3,
    }
	#endregion

	#region Delegates

    /// <summary>
    /// These delegates must keep the exact signature of the COM event; changing a parameter type
    /// breaks marshalling of the callback.
    /// </summary>
    [TypeIdentifier("9EF6F4F7-FF24-45DA-88CB-7C9659903135", "PIA.POWERMICCTRLLib._IPowerMicIIEvents_ButtonPressEventHandler")]
    public delegate void _IPowerMicIIEvents_ButtonPressEventHandler([In]PMII_MICBUTTONS btnCode);

    [TypeIdentifier("9EF6F4F7-FF24-45DA-88CB-7C9659903135", "PIA.POWERMICCTRLLib._IPowerMicIIEvents_ButtonReleaseEventHandler")]
    public delegate void _IPowerMicIIEvents_ButtonReleaseEventHandler([In]PMII_MICBUTTONS btnCode);

    [TypeIdentifier("9EF6F4F7-FF24-45DA-88CB-7C9659903135", "PIA.POWERMICCTRLLib._IPowerMicIIEvents_RemovedEventHandler")]
    public delegate void _IPowerMicIIEvents_RemovedEventHandler();

    /// <summary>
    /// pbstrData is marshalled from a BSTR. pbSuccess carries the device's success flag as an int.
    /// </summary>
    [TypeIdentifier("9EF6F4F7-FF24-45DA-88CB-7C9659903135", "PIA.POWERMICCTRLLib._IPowerMicIIEvents_ScanFinishedEventHandler")]
    public delegate void _IPowerMicIIEvents_ScanFinishedEventHandler([In][MarshalAs(UnmanagedType.BStr)]string pbstrData, [In]int pbSuccess);

    [TypeIdentifier("9EF6F4F7-FF24-45DA-88CB-7C9659903135", "PIA.POWERMICCTRLLib._IPowerMicIIEvents_ScanStartedEventHandler")]
    public delegate void _IPowerMicIIEvents_ScanStartedEventHandler();

    /// <summary>
    /// Raised by the device manager with the newly attached device, which is then handed to
    /// PowerMic.Initialize.
    /// </summary>
    [TypeIdentifier("9EF6F4F7-FF24-45DA-88CB-7C9659903135", "PIA.POWERMICCTRLLib._IUSBDeviceMgrEvents_DeviceConnectedEventHandler")]
    public delegate void _IUSBDeviceMgrEvents_DeviceConnectedEventHandler([In][MarshalAs(UnmanagedType.Interface)]IUSBDevice pDevice);

	#endregion

	#endregion
	#endregion
}
