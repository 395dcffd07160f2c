// Stand-in for the SpeechMike vendor SDK, the device library the SpeechMike part (028) sits on.
// It reaches no USB device: a microphone is attached only when a caller attaches one, and it
// raises its button events only when told to, on the thread of the caller that plugs, unplugs or
// presses.
using System;
using System.Collections.Generic;

namespace SpeechMikeSdk
{
    public enum LedState
    {
        Off,
        Green,
        Red,
    }

    /// <summary>
    /// The SpeechMike microphones on the USB bus; all instances share them.
    /// </summary>
    public class SpeechMikeDeviceManager
    {
        private static readonly List<SpeechMikeDevice> attachedDevices = new List<SpeechMikeDevice>();
        private static Action<SpeechMikeDevice> deviceArrived;
        private static Action<SpeechMikeDevice> deviceRemoved;

        public event Action<SpeechMikeDevice> DeviceArrived
        {
            add { lock (attachedDevices) deviceArrived += value; }
            remove { lock (attachedDevices) deviceArrived -= value; }
        }

        public event Action<SpeechMikeDevice> DeviceRemoved
        {
            add { lock (attachedDevices) deviceRemoved += value; }
            remove { lock (attachedDevices) deviceRemoved -= value; }
        }

        public SpeechMikeDevice[] GetDevices()
        {
            lock (attachedDevices) return attachedDevices.ToArray();
        }

        public static void Attach(SpeechMikeDevice device)
        {
            Action<SpeechMikeDevice> handlers;
            lock (attachedDevices)
            {
                attachedDevices.Add(device);
                handlers = deviceArrived;
            }
            handlers?.Invoke(device);
        }

        public static void Detach(SpeechMikeDevice device)
        {
            Action<SpeechMikeDevice> handlers;
            lock (attachedDevices)
            {
                if (!attachedDevices.Remove(device)) return;
                handlers = deviceRemoved;
            }
            handlers?.Invoke(device);
        }
    }

    public class SpeechMikeDevice
    {
        public SpeechMikeDevice(string serialNumber, bool hasSlideSwitch, string productName = "SpeechMike")
        {
            SerialNumber = serialNumber;
            HasSlideSwitch = hasSlideSwitch;
            ProductName = productName;
        }

        public string SerialNumber { get; }

        public string ProductName { get; }

        public bool HasSlideSwitch { get; }

        public LedState LedState { get; private set; }

        public event Action<SpeechMikeDevice, int> ButtonPressed;
        public event Action<SpeechMikeDevice, int> ButtonReleased;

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
