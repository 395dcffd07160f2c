using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Solridex.InSync.Devices;
using Solridex.InSync.Devices.Olympus.Model;
using olydvmgr;

namespace Solridex.InSync.Devices.Olympus
{
	/// <summary>
	/// This is a factory class for Olympus devices.
	/// </summary>
	public class OlympusDeviceFactory : IDeviceFactory
	{
		/// <summary>
		/// This is the cache of devices discovered by this class.
		/// </summary>
		private Dictionary<uint, OlympusDevice> devices;

		/// <summary>
		/// This is a registration class that receives notifications from the OLE-DM 
		/// manager on changes to known devices.
		/// </summary>
		private OlympusNotificationReceiver notificationReceiver;
		
		/// <summary>
		/// This is the current OLE-DM device manager object.
		/// </summary>
		private COLDeviceManager deviceManager;

		/// <summary>
		/// Captured in Initialize so that COM notifications can be posted back to the thread that
		/// initialized the factory; if it is null, connect and disconnect notifications are
		/// dropped.
		/// </summary>
		private SynchronizationContext syncContext;
		private readonly TraceSource traceSource;

		/// <summary>
		/// The disk dirver API for this device
		/// </summary>
		public const string DiskDriveAPI = "Olympus";

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the OlympusDeviceFactory class
		/// </summary>
		public OlympusDeviceFactory()
		{
		    this.traceSource = new TraceSource(this.GetType().FullName);
            this.devices = new Dictionary<uint, OlympusDevice>();
			this.notificationReceiver = new OlympusNotificationReceiver(this);
		}
		#endregion

		#region IDeviceProviderPlugin Members
		/// <summary>
		/// Initializes the current instance of the device provider plug-in.
		/// </summary>
		/// <param name="windowHandle">
		/// The window handle a which notifications should be sent.
		/// </param>
		public void Initialize(IntPtr windowHandle)
		{
		    this.traceSource.TraceEvent(TraceEventType.Start, 0, "Initialize");

		    try
		    {
		        // This must be called on the thread that owns the window or UI context, because
		        // OnDeviceConnected and OnDeviceDisconnected post to this context and do nothing
		        // without one.
		        this.syncContext = SynchronizationContext.Current;
		        var guid = new Guid("BB5A6659-0AE4-4D24-9E84-9B01AA301863");
		        Type type = Type.GetTypeFromCLSID(guid);

		        // The OLE-DM manager is created late-bound from its CLSID, so it is only available
		        // once Initialize has run; PopulateDevices and DeviceConnect dereference it.
		        this.deviceManager = (COLDeviceManager) Activator.CreateInstance(type);

		        // The receiver is started before IsInitialized is set, so a throw here leaves the
		        // factory uninitialized while the manager object stays assigned.
		        this.notificationReceiver.Start(this.deviceManager);
		        this.IsInitialized = true;
		    }
		    finally
		    {
		        this.traceSource.TraceEvent(TraceEventType.Stop, 0);
		    }
		}

		/// <summary>
		/// Releases all resources held by the current instance.
		/// </summary>
		public void Dispose()
		{
			// clear and disconnect all of the devices
			this.ClearDevices();
			
			// stop listening and release the device manager object
			if (this.deviceManager != null)
			{
				// Notifications are stopped before the COM object is released, so the receiver
				// never calls back into a released manager.
				this.notificationReceiver.Stop(this.deviceManager);
				Marshal.ReleaseComObject(this.deviceManager);
				this.deviceManager = null;
			}
		}

        /// <summary>
        /// Gets a flag indicating whether or not the current instance has been 
        /// initialized for use.
        /// </summary>
        public bool IsInitialized { get; private set; }

		/// <summary>
		/// Gets the name of the class implementing this interface.
		/// </summary>
		public string Name
		{
			get { return Solridex.InSync.Devices.Olympus.OlympusDeviceFactory.DiskDriveAPI; }
		}

		/// <summary>
		/// Gets an enumeration of the current devices seen by this plug-in.
		/// </summary>
		public IEnumerable<IDevice> Devices
		{
            get { return (from i in this.devices select (IDevice)i.Value); }
		}
        
		private bool CanClaimDevice(COLDMDevice deviceObject)
		{
			List<StorageOperationVolumeModel> volumes = null;
			
			try
			{
				// The storage operation model is not disposed here, so its COM reference is not
				// released on this path.
				StorageOperationModel storageOperation = new StorageOperationModel(Guids.GetStorageOperation(deviceObject));
				volumes = storageOperation.Volumes.ToList();
			}
			catch (Exception ex)
			{
				this.traceSource.TraceEvent(TraceEventType.Error, 0,
				                            string.Format("Exception in {0}: {1}", "CanClaimDevice", ex));
			}
			
			// A device that has no volumes, or whose volumes could not be read because of an
			// exception, is never claimed.
			if (volumes == null || volumes.Count() <= 0)
			{
				// if the device has no volumes then, then just pass on it
				this.traceSource.TraceEvent(TraceEventType.Information, 0,
				                            "Skipping device since it did not contain any storage volumes");
				return false;
			}

			foreach (StorageOperationVolumeModel volume in volumes)
			{
				// A device is claimed unless one of its mounted volumes reports a disk drive API
				// other than Olympus; volumes with an empty API, or that do not exist as
				// directories, do not block the claim.
				if (volume != null && Directory.Exists(volume.VolumeName))
				{
					string driveAPI = DeviceManager.GetDiskDriveAPI(volume.VolumeName);

					if (!string.IsNullOrEmpty(driveAPI) && driveAPI != Solridex.InSync.Devices.Olympus.OlympusDeviceFactory.DiskDriveAPI)
					{
						return false;
					}
				}
			}

			return true;
		}

		private void AddDevice(uint deviceHandle, OlympusDevice device)
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "AddDevice");

			try
			{
				// Duplicate handles are ignored without raising DeviceConnected, so a device
				// posted twice is announced only once.
				if (this.devices.ContainsKey(deviceHandle))
				{
					return;
				}

				this.devices.Add(deviceHandle, device);
				
				this.traceSource.TraceEvent(TraceEventType.Information, 0,
				                            "Added device with handle: {0}", deviceHandle);
				
				this.OnDeviceConnected(new DeviceConnectedEventArgs(device));
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		private void RemoveDevice(uint deviceHandle)
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "RemoveDevice");

			try
			{
				// if the device does not exist in the device collection, then do nothing
				if (!this.devices.ContainsKey(deviceHandle))
				{
					return;
				}

				OlympusDevice device;
				// Removal happens before Dispose and the event, so a throwing Dispose still leaves
				// the handle out of the cache and DeviceDisconnected is not raised.
				if (!this.devices.TryGetValue(deviceHandle, out device) ||
				    !this.devices.Remove(deviceHandle))
				{
					throw new InvalidOperationException("Device does not exist in device collection");
				}

				device.Dispose();
				this.OnDeviceDisconnected(new DeviceDisconnectedEventArgs(device));
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		/// <summary>
		/// Disconnects and removes all the devices provided by this provider.
		/// </summary>
		public void ClearDevices()
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "ClearDevices");

			try
			{
				// create a copy of the device list
				List<uint> deviceHandles = new List<uint>();
				foreach (KeyValuePair<uint, OlympusDevice> pair in this.devices)
				{
					deviceHandles.Add(pair.Key);
				}

				// loop through the device handles
				foreach (uint deviceHandle in deviceHandles)
				{
					// A failure on one device is reported through DeviceDisconnectedFailed, and
					// the loop moves on so the remaining devices are still cleared.
					try
					{
						this.RemoveDevice(deviceHandle);
					}
					catch (Exception ex)
					{
						this.traceSource.TraceEvent(TraceEventType.Error, 0,
													"An error occured in Olympus device factory while disconnecting a device: {0}", ex);
						
						this.OnDeviceDisconnectedFailed();
					}
				}
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		/// <summary>
		/// Populates the current device cache with all of the current
		/// devices that can be claimed by this current provider.
		/// </summary>
		public void PopulateDevices()
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "PopulateDevices");

			try
			{
				// create an enumerator
				COLDMEnumDevice deviceEnumerator = null;
				this.deviceManager.EnumDevices(out deviceEnumerator);

				// if we didn't get one, stop
				if (deviceEnumerator == null)
				{
					return;
				}

				// get a count of the devices in the enumerator
				uint deviceCount = deviceEnumerator.DeviceCount;
				COLDMDevice device = null;

				// loop until we have gone through all of the devices in the enumerator
				while (deviceCount-- > 0)
				{
					// Each device gets its own try, so one failing recorder raises
					// DeviceConnectedFailed without stopping enumeration of the others.
					try
					{
						deviceEnumerator.Next(out device);

						// if we didn't get one stop
						if (device == null)
						{
							return;
						}

						// ask the device provider if it can claim the device, if not move on to next item
						if (!this.CanClaimDevice(device))
						{
							continue;
						}

						// get the device handle
						uint deviceHandle = device.DeviceHandle;

						// The wrapper is built even when the handle is already cached; in that
						// case it is dropped without being disposed.
						OlympusDevice olympusDevice = new OlympusDevice(device);

						// only add the device if it is not already in our device collection
						if (!this.devices.ContainsKey(deviceHandle))
						{
							this.AddDevice(deviceHandle, olympusDevice);
						}
					}
					catch (Exception ex)
					{
						this.traceSource.TraceEvent(TraceEventType.Error, 0,
							"An error occured in Olympus device factory while connecting a device: {0}", ex);
						
						this.OnDeviceConnectedFailed();
					}
				}
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);

			}
		}
		
		/// <summary>
		/// Occurs when a device has been connected to the system.
		/// </summary>
		public event DeviceConnectedDelegate DeviceConnected;

		/// <summary>
		/// Raises the Connected event.
		/// </summary>
		/// <param name="e">
		/// Event arguments for the event.
		/// </param>
		private void OnDeviceConnected(DeviceConnectedEventArgs e)
		{
			if (this.DeviceConnected != null)
			{
				this.DeviceConnected(this, e);
			}
		}

		/// <summary>
		/// Occurs when a device has been disconnected from the system.
		/// <remarks>
		/// The deviceRemoved flag in the DisconnectedEventArgs class is really only used for
		/// USB devices so it should always be set to true for Olympus recorders.
		/// </remarks>
		/// </summary>
		public event DeviceDisconnectedDelegate DeviceDisconnected;
		
		/// <summary>
		/// Raises the Disconnected event.
		/// </summary>
		/// <param name="e">
		/// Event arguments for the event.
		/// </param>
		private void OnDeviceDisconnected(DeviceDisconnectedEventArgs e)
		{
			if (this.DeviceDisconnected != null)
			{
				this.DeviceDisconnected(this, e);
			}
		}

		public event EventHandler DeviceConnectedFailed;

		private void OnDeviceConnectedFailed()
		{
		    if (this.DeviceConnectedFailed != null)
		    {
		        this.DeviceConnectedFailed(this, EventArgs.Empty);
		    }
		}

		public event EventHandler DeviceDisconnectedFailed;

		private void OnDeviceDisconnectedFailed()
		{
		    if (this.DeviceDisconnectedFailed != null)
		    {
		        this.DeviceDisconnectedFailed(this, EventArgs.Empty);
		    }
		}

		private void DeviceConnect(uint deviceHandle)
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "DeviceConnect, deviceHandler: {0}", deviceHandle);

			try
			{
				// get the specified device from the device manager 
				COLDMDevice districtDevice = null;
				this.deviceManager.GetDevice(deviceHandle, out districtDevice);

				// if it doesn't exist, don't do anything
				if (districtDevice == null)
				{
					return;
				}
				
				// if we can't claim the device, don't do anything
				if (!this.CanClaimDevice(districtDevice))
				{
					return;
				}

				OlympusDevice olypusDevice = new OlympusDevice(districtDevice);
				this.AddDevice(deviceHandle, olypusDevice);
			}
			catch (Exception ex)
			{
				this.traceSource.TraceEvent(TraceEventType.Error, 0,
							"An error occurred in Olympus device factory when connecting a device: {0}", ex);

				this.OnDeviceConnectedFailed();
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		internal void OnDeviceConnected(uint deviceHandle)
		{
			if (this.syncContext != null)
			{
				// COM notification threads are marshalled onto the captured context, so the device
				// cache and the events are only touched there.
				this.syncContext.Post(i => this.DeviceConnect(deviceHandle), null);
			}
		}

		private void DeviceDisconnect(uint deviceHandle)
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "DeviceDisconnect, deviceHandle: {0}", deviceHandle);

			try
			{
				this.RemoveDevice(deviceHandle);
			}
			catch (Exception ex)
			{
				this.traceSource.TraceEvent(TraceEventType.Error, 0, 
							"An error occurred in Olympus device factory when disconnecting a device: {0}", ex);
				this.OnDeviceDisconnectedFailed();
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		internal void OnDeviceDisconnected(uint deviceHandle)
		{
			if (this.syncContext != null)
			{
				this.syncContext.Post(i => this.DeviceDisconnect(deviceHandle), null);
			}
		}

		public void OnDeviceAdded()
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceAdded");

			try
			{
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		public void OnDeviceRemoved()
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceAdded");

			try
			{
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		public void OnDriveAdded(string driveLetter)
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "OnDriveAdded");

			try
			{
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		public void OnDriveRemoved(string driveLetter)
		{
			this.traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceRemoved");

			try
			{
			}
			finally
			{
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}
	#endregion
	}
}
