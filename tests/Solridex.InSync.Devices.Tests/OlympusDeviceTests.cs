/*
 * Tests the recorder device wrapper and its recorder folder against objects built from the
 * olydvmgr classes, with a TempFolder serving as the recorder's volume. Recorder assembles the
 * device, storage, configuration, device info, core info and folder table objects, and hands back
 * the configuration and folder table so tests can set or inspect them. The tests check the device
 * id and name, the volume claims recorded through DeviceManager, folder names, and reading and
 * saving the legacy user.
 */
using System.IO;
using System.Linq;
using olydvmgr;
using Solridex.InSync.Devices.Olympus;
using Solridex.InSync.Devices.Olympus.Folders;
using Xunit;

namespace Solridex.InSync.Devices.Tests
{
    public class OlympusDeviceTests
    {
        /// <summary>
        /// A recorder with one volume, two voice folders and a user, through the stand-in.
        /// </summary>
        private static COLDMDeviceClass Recorder(string serial, string volume,
            out COLDMDVRConfigurationClass configuration, out COLDMFolderTableInfoClass folderTable)
        {
            // Interfaces are attached in a tree: storage and configuration on the device, device
            // info under the configuration, and core info and the folder table under device info.
            var recorder = new COLDMDeviceClass(1, 7, "DS-9500", 16, 2, "OLYMPUS", serial);
            recorder.Interfaces.Add(new COLDMStorageOperationClass(1, volume));
            configuration = new COLDMDVRConfigurationClass(serial, "jdoe");
            recorder.Interfaces.Add(configuration);
            var deviceInfo = new COLDMOlympusDeviceInfoClass();
            configuration.Interfaces.Add(deviceInfo);
            deviceInfo.Interfaces.Add(new COLDMRecorderCoreInfoClass(2, 0, 0));
            folderTable = new COLDMFolderTableInfoClass(2);
            deviceInfo.Interfaces.Add(folderTable);
            return recorder;
        }

        [Fact]
        public void DeviceReadsItsSerialAndClaimsItsVolumes()
        {
            using (var volume = new TempFolder())
            {
                // The out values are discarded because this test only reads from the device.
                var device = new OlympusDevice(Recorder("123", volume.Path, out _, out _));

                Assert.Equal("Olympus.7.DS-9500.123.2", device.Id);
                Assert.Equal("Olympus DS-9500", device.Name);
                Assert.Equal("jdoe", device.LegacyUser);
                Assert.Equal(new[] { volume.Path }, device.DriveLetters);
                // Building the device records its id and API name against each volume path, so
                // DeviceManager can answer for that path on its own.
                Assert.Equal("Olympus", DeviceManager.GetDiskDriveAPI(volume.Path));
                Assert.Equal(device.Id, DeviceManager.GetDiskDriveSerial(volume.Path));
                // The root lists one folder for the single storage volume, named with that
                // storage's number.
                Assert.Equal(new[] { "Volume 1" }, device.RootFolder.Folders.Select(i => i.Name));
            }
        }

        [Fact]
        public void DeviceWithoutSerialTakesTheOneStoredOnItsVolume()
        {
            using (var volume = new TempFolder())
            {
                // A serial stored on the volume beforehand replaces the all-zero serial the
                // recorder reports.
                DeviceManager.SetDiskDriveSerial(volume.Path, "Olympus.STORED");

                var device = new OlympusDevice(Recorder("000000000", volume.Path, out _, out _));

                Assert.Equal("Olympus.STORED", device.Id);
            }
        }

        [Fact]
        public void RecorderFolderListsTheFoldersTheDeviceCountsWithTheirNames()
        {
            using (var volume = new TempFolder())
            {
                // Three folders exist on disk but only two are listed, each under the name set for
                // its index in the folder table.
                volume.File("RECORDER/FOLDER_A/0001.DSS");
                volume.File("RECORDER/FOLDER_B/0002.DS2");
                volume.File("RECORDER/FOLDER_C/0003.DSS");
                var recorder = Recorder("123", volume.Path, out _, out var folderTable);
                folderTable[1] = "Letters";
                folderTable[2] = "Clinic notes for the ward";
                var device = new OlympusDevice(recorder);

                var folder = new OlympusRecorderFolder(device, 1, Path.Combine(volume.Path, "RECORDER"));

                // The long name comes back cut to its first sixteen characters, "Clinic notes
                // for".
                Assert.Equal(new[] { "Letters", "Clinic notes for" }, folder.Folders.Select(i => i.DisplayName));
                folder.SaveLegacyConfiguration();
                Assert.Equal("jdoe", folder.GetLegacyUserConfiguration());
                // Saving the legacy configuration writes no file into FOLDER_B, yet reading it
                // back still gives the device's user.
                Assert.False(File.Exists(Path.Combine(volume.Path, "RECORDER", "FOLDER_B", LegacyDeviceTextType.Solridex.FileName)));
                // The dictation headers are read by the vendor's DSSFormat.dll, which is not here.
                Assert.Throws<DictationReadException>(() => folder.Folders.First().Dictations.ToList());
            }
        }

        [Fact]
        public void SaveSettingsWritesTheUserAndMarksTheVolumesForTheLegacySoftware()
        {
            using (var volume = new TempFolder())
            {
                var device = new OlympusDevice(Recorder("123", volume.Path, out var configuration, out _));
                // A newly built device is not yet configured for the legacy software.
                Assert.False(device.IsLegacyConfigured);

                device.LegacyUser = "asmith";
                device.SaveSettings();

                // SaveSettings pushes the new user into the configuration object and marks the
                // device configured, and both are read back here.
                Assert.Equal("asmith", configuration.UserID);
                Assert.True(device.IsLegacyConfigured);
            }
        }
    }
}
