/*
 * Finds device factory classes by reflection in a named assembly, hooks their four events to its
 * own, initializes them with a window handle and keeps them until Dispose. Connect and disconnect
 * events from every factory funnel through private handlers that raise them again with the factory
 * as sender. The static helpers work on plain files: marker files at a volume root for the API
 * that claimed it and its serial, legacy marker files for recorder types, and legacy text files in
 * device folders. Each getter returns null when its file is absent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Solridex.InSync.Devices
{
    /// <summary>
    /// Loads the device factories and passes on their connect and disconnect events. The static
    /// helpers keep the claim of a volume (its API and serial) and the legacy files on the device.
    /// </summary>
    public class DeviceManager : IDisposable
    {
        /// <summary>
        /// File names at the volume root; the Get and Set pairs below read and write them.
        /// </summary>
        private const String DiskDriveAPIFileName = "INSYNC.API";
        private const String DiskDriveSerialFileName = "INSYNC.SER";

        private TraceSource traceSource;
        /// <summary>
        /// Every factory created by LoadDeviceFactoriesFromAssembly, across all calls; Dispose
        /// disposes them all and empties the list.
        /// </summary>
        private List<IDeviceFactory> deviceFactories;

        public DeviceManager()
        {
            // The source is named by the type's full name, which is the name a trace configuration
            // must use to enable it.
            traceSource = new TraceSource(GetType().FullName);
            deviceFactories = new List<IDeviceFactory>();
        }

        public event DeviceFactoryAddedDelegate DeviceFactoryAdded;
        public event DeviceConnectedDelegate DeviceConnected;
        public event DeviceDisconnectedDelegate DeviceDisconnected;
        public event EventHandler DeviceConnectedFailed;
        public event EventHandler DeviceDisconnectedFailed;

        /// <summary>
        /// Creates and initializes every IDeviceFactory type of the named assembly. A name whose
        /// assembly is not there is passed over. With populateDevices the devices already
        /// connected are looked up at once.
        /// </summary>
        public void LoadDeviceFactoriesFromAssembly(String assemblyName, IntPtr windowHandle, bool populateDevices)
        {
            // The Start here and the Stop in the finally bracket every call, including the early
            // return for a missing assembly and any exception.
            traceSource.TraceEvent(TraceEventType.Start, 0, "LoadDeviceFactoriesFromAssembly: {0}", assemblyName);

            try
            {
                Assembly assembly;
                try
                {
                    // Only FileNotFoundException counts as absence; other load failures propagate
                    // to the caller after the Stop trace.
                    assembly = Assembly.Load(assemblyName);
                }
                catch (FileNotFoundException)
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "LoadDeviceFactoriesFromAssembly, not found: {0}", assemblyName);
                    return;
                }

                // Abstract classes and interfaces are skipped; each remaining type needs a public
                // parameterless constructor for Activator.CreateInstance.
                var factoryTypes = assembly.GetTypes()
                    .Where(i => i.IsClass && !i.IsAbstract && typeof(IDeviceFactory).IsAssignableFrom(i));

                foreach (var factoryType in factoryTypes)
                {
                    var deviceFactory = (IDeviceFactory)Activator.CreateInstance(factoryType);
                    // Handlers are attached before Initialize, so devices a factory reports while
                    // it initializes already reach this manager's listeners.
                    deviceFactory.DeviceConnected += DeviceFactory_DeviceConnected;
                    deviceFactory.DeviceDisconnected += DeviceFactory_DeviceDisconnected;
                    deviceFactory.DeviceConnectedFailed += DeviceFactory_DeviceConnectedFailed;
                    deviceFactory.DeviceDisconnectedFailed += DeviceFactory_DeviceDisconnectedFailed;
                    deviceFactory.Initialize(windowHandle);
                    // Listed before DeviceFactoryAdded is raised, so listeners see a factory this
                    // manager already owns.
                    deviceFactories.Add(deviceFactory);

                    if (DeviceFactoryAdded != null)
                    {
                        DeviceFactoryAdded(this, new DeviceFactoryAddedEventArgs(deviceFactory));
                    }

                    // Comes after DeviceFactoryAdded, so listeners learn of the factory before any
                    // device it reports from PopulateDevices.
                    if (populateDevices)
                    {
                        deviceFactory.PopulateDevices();
                    }
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Forwards the event unchanged, so subscribers can tell which factory found the device.
        /// </summary>
        private void DeviceFactory_DeviceConnected(IDeviceFactory sender, DeviceConnectedEventArgs e)
        {
            if (DeviceConnected != null)
            {
                DeviceConnected(sender, e);
            }
        }

        private void DeviceFactory_DeviceDisconnected(IDeviceFactory sender, DeviceDisconnectedEventArgs e)
        {
            if (DeviceDisconnected != null)
            {
                DeviceDisconnected(sender, e);
            }
        }

        /// <summary>
        /// The failure events carry no device; the sender is whatever the factory passed.
        /// </summary>
        private void DeviceFactory_DeviceConnectedFailed(object sender, EventArgs e)
        {
            if (DeviceConnectedFailed != null)
            {
                DeviceConnectedFailed(sender, e);
            }
        }

        private void DeviceFactory_DeviceDisconnectedFailed(object sender, EventArgs e)
        {
            if (DeviceDisconnectedFailed != null)
            {
                DeviceDisconnectedFailed(sender, e);
            }
        }

        /// <summary>
        /// Disposes the factories in load order, then clears the list so a second call disposes
        /// nothing again.
        /// </summary>
        public void Dispose()
        {
            foreach (var deviceFactory in deviceFactories)
            {
                deviceFactory.Dispose();
            }
            deviceFactories.Clear();
        }

        /// <summary>
        /// True when the folder or any folder below it holds a dictation.
        /// </summary>
        public static bool HasDictations(IFolder folder)
        {
            // Any stops at the first match, so the walk ends at the first folder holding a
            // dictation; a tree with none is walked in full.
            return folder.Dictations.Any() || folder.Folders.Any(HasDictations);
        }

        /// <summary>
        /// The name of the device API that claimed the volume, or null when none did.
        /// </summary>
        public static String GetDiskDriveAPI(String driveLetter)
        {
            return ReadDriveFile(driveLetter, DiskDriveAPIFileName);
        }

        public static void SetDiskDriveAPI(String driveLetter, String api)
        {
            // Overwrites any existing marker; driveLetter is combined as a path prefix, e.g. "E:\"
            // gives "E:\INSYNC.API".
            File.WriteAllText(Path.Combine(driveLetter, DiskDriveAPIFileName), api);
        }

        /// <summary>
        /// The serial stored on the volume, or null when none is.
        /// </summary>
        public static String GetDiskDriveSerial(String driveLetter)
        {
            return ReadDriveFile(driveLetter, DiskDriveSerialFileName);
        }

        public static void SetDiskDriveSerial(String driveLetter, String serial)
        {
            File.WriteAllText(Path.Combine(driveLetter, DiskDriveSerialFileName), serial);
        }

        /// <summary>
        /// A new serial for a device that has none, e.g. "Olympus.3F2504E04F8911D39A0C0305E82C3301".
        /// </summary>
        public static String GenerateSerialNumber(String prefix)
        {
            // The result is the prefix, a dot and 32 upper-case hex digits, since "N" drops the
            // hyphens and braces.
            return String.Format("{0}.{1}", prefix, Guid.NewGuid().ToString("N").ToUpperInvariant());
        }

        private static String ReadDriveFile(String driveLetter, String fileName)
        {
            var filePath = Path.Combine(driveLetter, fileName);
            // An existing but empty file reads as an empty string, not null, so only a missing
            // file reads as unset.
            return File.Exists(filePath) ? File.ReadAllText(filePath) : null;
        }

        public static void CreateLegacyDirectoryFile(String directoryPath, LegacyDeviceTextType textType, String text)
        {
            // Overwrites the file of that type in the folder, named by textType.FileName, e.g.
            // "SOLRIDEX.TXT".
            File.WriteAllText(Path.Combine(directoryPath, textType.FileName), text);
        }

        public static void RemoveLegacyDirectoryFiles(String directoryPath)
        {
            foreach (var textType in LegacyDeviceTextType.All)
            {
                // File.Delete does nothing when the file is absent, so this can run on folders
                // that were never configured.
                File.Delete(Path.Combine(directoryPath, textType.FileName));
            }
        }

        public static void CreateLegacyVolumeFile(String volume, LegacyDeviceVolumeType volumeType)
        {
            // The marker's presence alone names the recorder type, so the file is written empty.
            File.WriteAllText(Path.Combine(volume, volumeType.FileName), String.Empty);
        }

        public static void RemoveLegacyVolumeFiles(String volume)
        {
            // Removes the marker of every known type, so a volume marked as one type can be marked
            // as another without leftovers.
            foreach (var volumeType in LegacyDeviceVolumeType.All)
            {
                File.Delete(Path.Combine(volume, volumeType.FileName));
            }
        }
    }
}
