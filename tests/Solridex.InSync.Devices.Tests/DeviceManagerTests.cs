/*
 * Checks that DeviceManager finds device factories by assembly name, relays the connect and
 * disconnect events of a factory's device, and writes and removes legacy files in a folder. Each
 * test disposes its manager or temp folder when it ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Solridex.InSync.Devices.Workstation;
using Xunit;

namespace Solridex.InSync.Devices.Tests
{
    public class DeviceManagerTests
    {
        [Fact]
        public void AssembliesThatAreMissingOrHoldNoFactoryArePassedOver()
        {
            using (var manager = new DeviceManager())
            {
                var added = new List<IDeviceFactory>();
                // Handlers are attached before loading because factories and their devices are
                // announced during the load call.
                manager.DeviceFactoryAdded += (sender, e) => added.Add(e.DeviceFactory);

                manager.LoadDeviceFactoriesFromAssembly("Solridex.InSync.Devices.Philips", IntPtr.Zero, true);
                manager.LoadDeviceFactoriesFromAssembly("Solridex.InSync.Devices.Workstation", IntPtr.Zero, true);
                // Neither assembly is expected to yield a factory, and neither call is expected to
                // throw.
                Assert.Empty(added);
            }
        }

        [Fact]
        public void ConnectAndDisconnectOfAFactorysDeviceArePassedOn()
        {
            using (var manager = new DeviceManager())
            {
                TestDeviceFactory factory = null;
                IDevice connected = null, disconnected = null;
                // The cast expects the factory found in this test assembly to be
                // TestDeviceFactory.
                manager.DeviceFactoryAdded += (sender, e) => factory = (TestDeviceFactory)e.DeviceFactory;
                manager.DeviceConnected += (sender, e) => connected = e.Device;
                manager.DeviceDisconnected += (sender, e) => disconnected = e.Device;

                manager.LoadDeviceFactoriesFromAssembly("Solridex.InSync.Devices.Tests", IntPtr.Zero, true);

                // No further call comes between load and this check, so loading must already have
                // had the factory populate its devices.
                Assert.Equal("ws-1", connected.Id);
                factory.Disconnect();
                // Same, not Equal: the manager must pass on the very object the factory raised.
                Assert.Same(connected, disconnected);
            }
        }

        [Fact]
        public void LegacyFilesAreWrittenAndRemoved()
        {
            using (var temp = new TempFolder())
            {
                // Expected paths come from each type's FileName, in the given folder.
                var volumeFile = Path.Combine(temp.Path, LegacyDeviceVolumeType.DS5000.FileName);
                var userFile = Path.Combine(temp.Path, LegacyDeviceTextType.Solridex.FileName);

                DeviceManager.CreateLegacyVolumeFile(temp.Path, LegacyDeviceVolumeType.DS5000);
                DeviceManager.CreateLegacyDirectoryFile(temp.Path, LegacyDeviceTextType.Solridex, "jdoe\n");
                Assert.True(File.Exists(volumeFile));
                Assert.Equal("jdoe\n", File.ReadAllText(userFile));

                // Removal goes by kind, volume files then directory files, and both must be gone
                // afterwards.
                DeviceManager.RemoveLegacyVolumeFiles(temp.Path);
                DeviceManager.RemoveLegacyDirectoryFiles(temp.Path);
                Assert.False(File.Exists(volumeFile));
                Assert.False(File.Exists(userFile));
            }
        }
    }

    /// <summary>
    /// A factory of one workstation device, for DeviceManager to find by assembly name.
    /// </summary>
    public class TestDeviceFactory : IDeviceFactory
    {
        /// <summary>
        /// One shared instance serves both events, so a disconnect reports the same object that was
        /// connected.
        /// </summary>
        private readonly InSyncWorkstationDevice device = new InSyncWorkstationDevice("ws-1");

        public event DeviceConnectedDelegate DeviceConnected;
        public event DeviceDisconnectedDelegate DeviceDisconnected;
        public event EventHandler DeviceConnectedFailed;
        public event EventHandler DeviceDisconnectedFailed;

        public void Initialize(IntPtr windowHandle) { }
        /// <summary>
        /// Events are raised without a null check, so a handler must be attached before
        /// PopulateDevices or Disconnect runs.
        /// </summary>
        public void PopulateDevices() => DeviceConnected(this, new DeviceConnectedEventArgs(device));
        public void Disconnect() => DeviceDisconnected(this, new DeviceDisconnectedEventArgs(device));
        public void OnDeviceAdded() { }
        public void OnDeviceRemoved() { }
        public void OnDriveAdded(string driveLetter) { }
        public void OnDriveRemoved(string driveLetter) { }
        public void Dispose() { }
    }
}
