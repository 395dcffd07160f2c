// Stand-in for the RecMic vendor SDK, the device library the RecMic part (027) sits on. It reaches
// no USB device: a microphone is attached only when a caller attaches one, and it raises its
// button events only when told to. The vendor's library calls back on a thread of its own; this
// one calls back on the thread of the caller that plugs, unplugs or presses.
using System;
using System.Collections.Generic;

namespace RecMicSdk
{
    public enum LedState
    {
        Off,
        Green,
        Red,
    }

    /// <summary>
    /// The RecMic microphones on the USB bus; all instances share them.
    /// </summary>
    public class RecMicDeviceManager
    {
        private static readonly List<RecMicDevice> attachedDevices = new List<RecMicDevice>();
        private static Action<RecMicDevice> deviceArrived;
        private static Action<RecMicDevice> deviceRemoved;

        public event Action<RecMicDevice> DeviceArrived
        {
            add { lock (attachedDevices) deviceArrived += value; }
            remove { lock (attachedDevices) deviceArrived -= value; }
        }

        public event Action<RecMicDevice> DeviceRemoved
        {
            add { lock (attachedDevices) deviceRemoved += value; }
            remove { lock (attachedDevices) deviceRemoved -= value; }
        }

        public RecMicDevice[] GetDevices()
        {
            lock (attachedDevices) return attachedDevices.ToArray();
        }

        public static void Attach(RecMicDevice device)
        {
            Action<RecMicDevice> handlers;
            lock (attachedDevices)
            {
                attachedDevices.Add(device);
                handlers = deviceArrived;
            }
            handlers?.Invoke(device);
        }

        public static void Detach(RecMicDevice device)
        {
            Action<RecMicDevice> handlers;
            lock (attachedDevices)
            {
                if (!attachedDevices.Remove(device)) return;
                handlers = deviceRemoved;
            }
            handlers?.Invoke(device);
        }
    }

    public class RecMicDevice
    {
        public RecMicDevice(string serialNumber, bool hasSlideSwitch, string productName = "RecMic")
        {
            SerialNumber = serialNumber;
            HasSlideSwitch = hasSlideSwitch;
            ProductName = productName;
        }

        public string SerialNumber { get; }

        public string ProductName { get; }

        public bool HasSlideSwitch { get; }

        public LedState LedState { get; private set; }

        public event Action<RecMicDevice, int> ButtonPressed;
        public event Action<RecMicDevice, int> ButtonReleased;

        public void SetLedState(LedState ledState)
        {
            LedState = ledState;
        }

        /// <summary>
        /// Puts the buttons back to their factory layout. This stand-in's buttons cannot be
        /// reprogrammed: they always send the codes of that layout, so there is nothing to put back.
        /// </summary>
        public void ResetButtonConfiguration()
        {
        }

        public void Press(int button) => ButtonPressed?.Invoke(this, button);

        public void Release(int button) => ButtonReleased?.Invoke(this, button);
    }
}
