/*
 * Callbacks for foot pedal devices: connect and disconnect, errors during enumeration or from a
 * single device, and button presses and releases, with the button named by a string.
 */
using Solridex.FootPedals;
using System;

namespace Solridex.InSync.Subsystems.FootPedals
{
    public interface IFootPedalSubsystemSink
    {
        void DeviceConnected(Device device);
        void DeviceDisconnected(Device device);
        void DeviceEnumerationError(Exception exc);
        void DeviceError(Device device, Exception exc);
        void PressedButton(Device device, string button);
        void ReleasedButton(Device device, string button);
    }
}
