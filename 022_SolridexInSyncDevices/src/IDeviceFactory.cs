using System;

namespace Solridex.InSync.Devices
{
    /// <summary>
    /// Finds the devices of one kind and reports them as they connect and disconnect.
    /// DeviceManager creates one of each such type it finds in an assembly.
    /// </summary>
    public interface IDeviceFactory : IDisposable
    {
        event DeviceConnectedDelegate DeviceConnected;
        event DeviceDisconnectedDelegate DeviceDisconnected;
        event EventHandler DeviceConnectedFailed;
        event EventHandler DeviceDisconnectedFailed;

        void Initialize(IntPtr windowHandle);
        void PopulateDevices();

        void OnDeviceAdded();
        void OnDeviceRemoved();
        void OnDriveAdded(String driveLetter);
        void OnDriveRemoved(String driveLetter);
    }
}
