// Stand-in for the PowerMic device library (the vendor's POWERMICCTRLLib COM server), which the
// PowerMic part (019) sits on. It reaches no USB device: a device is attached only when a caller
// attaches one, and a PowerMic2Obj raises its button, removal and scan events only when told to.
// The types 019 declares itself in its interop file (IUSBDevice, the enums and delegates) are not
// repeated here, so events carry plain values: the device as IUSBDeviceAttr, button codes as int.
using System;
using System.Collections.Generic;

namespace PIA.POWERMICCTRLLib
{
    /// <summary>
    /// Base of IUSBDevice.
    /// </summary>
    public interface IUSBDeviceAttr
    {
    }

    /// <summary>
    /// The USB bus as the library sees it; all instances share the attached devices.
    /// </summary>
    public class USBDeviceMgr
    {
        private static readonly List<IUSBDeviceAttr> attachedDevices = new List<IUSBDeviceAttr>();
        private static Action<IUSBDeviceAttr> deviceConnected;

        public event Action<IUSBDeviceAttr> DeviceConnected
        {
            add { lock (attachedDevices) deviceConnected += value; }
            remove { lock (attachedDevices) deviceConnected -= value; }
        }

        public IUSBDeviceAttr[] GetAttachedDevices()
        {
            lock (attachedDevices) return attachedDevices.ToArray();
        }

        /// <summary>
        /// Plugs a device in: it is listed from now on and DeviceConnected is raised for it.
        /// </summary>
        public static void Attach(IUSBDeviceAttr device)
        {
            Action<IUSBDeviceAttr> handlers;
            lock (attachedDevices)
            {
                attachedDevices.Add(device);
                handlers = deviceConnected;
            }
            handlers?.Invoke(device);
        }

        /// <summary>
        /// Unplugs a device from the list; its own Removed event is raised by PowerMic2Obj.Remove.
        /// </summary>
        public static void Detach(IUSBDeviceAttr device)
        {
            lock (attachedDevices) attachedDevices.Remove(device);
        }
    }

    /// <summary>
    /// A PowerMic II.
    /// </summary>
    public class PowerMic2Obj
    {
        public PowerMic2Obj(string productString, bool scannerPresent)
        {
            ProductString = productString;
            ScannerPresent = scannerPresent;
        }

        public string ProductString { get; }

        public bool ScannerPresent { get; }

        /// <summary>
        /// The last state given to SetLedState (a MicLedStateType).
        /// </summary>
        public Enum LedState { get; private set; }

        public event Action<int> ButtonPress;
        public event Action<int> ButtonRelease;
        public event Action Removed;
        public event Action ScanStarted;
        public event Action<string, int> ScanFinished;

        public void SetLedState(Enum ledState)
        {
            LedState = ledState;
        }

        /// <summary>
        /// No scanner hardware reads a code here, so every scan finishes empty and unsuccessful.
        /// </summary>
        public void Scan()
        {
            ScanStarted?.Invoke();
            ScanFinished?.Invoke(string.Empty, 0);
        }

        public void Press(int btnCode) => ButtonPress?.Invoke(btnCode);

        public void Release(int btnCode) => ButtonRelease?.Invoke(btnCode);

        public void Remove() => Removed?.Invoke();
    }
}
