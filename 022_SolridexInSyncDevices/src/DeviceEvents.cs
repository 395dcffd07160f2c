/*
 * Defines the event signatures of the device layer: DeviceManager raises the factory-added event
 * as it loads each factory, and each factory raises connect and disconnect events carrying the
 * device concerned, which DeviceManager passes on unchanged.
 */
using System;

namespace Solridex.InSync.Devices
{
    public delegate void DeviceFactoryAddedDelegate(DeviceManager sender, DeviceFactoryAddedEventArgs e);

    /// <summary>
    /// The sender stays the factory that found the device, even after DeviceManager forwards the
    /// event.
    /// </summary>
    public delegate void DeviceConnectedDelegate(IDeviceFactory sender, DeviceConnectedEventArgs e);

    public delegate void DeviceDisconnectedDelegate(IDeviceFactory sender, DeviceDisconnectedEventArgs e);

    public class DeviceFactoryAddedEventArgs : EventArgs
    {
        public DeviceFactoryAddedEventArgs(IDeviceFactory deviceFactory)
        {
            DeviceFactory = deviceFactory;
        }

        public IDeviceFactory DeviceFactory { get; private set; }
    }

    public class DeviceConnectedEventArgs : EventArgs
    {
        public DeviceConnectedEventArgs(IDevice device)
        {
            Device = device;
        }

        public IDevice Device { get; private set; }
    }

    public class DeviceDisconnectedEventArgs : EventArgs
    {
        public DeviceDisconnectedEventArgs(IDevice device)
        {
            Device = device;
        }

        public IDevice Device { get; private set; }
    }
}
