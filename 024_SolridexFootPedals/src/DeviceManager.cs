using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using HidSharp;

namespace Solridex.FootPedals
{
	/// <summary>
	/// Finds the foot pedals among the HID devices and reports their buttons. Device changes come
	/// as WM_DEVICECHANGE to the window registered with RegisterForDeviceNotification, whose
	/// messages must pass through WndProc. Sinks are called on the thread that ran Initialize.
	/// </summary>
	public class DeviceManager
	{
		/// <summary>
		/// USB vendor and product ids of the pedals handled.
		/// </summary>
		private static readonly int[][] knownPedals =
		{
			new[] { 0x05F3, 0x00FF },	// VEC Infinity
		};

		public DeviceManager()
		{
		}

		internal DeviceManager(DeviceList deviceList)
		{
			this.deviceList = deviceList;
		}

		public void AddListener(IDeviceManagerSink sink)
		{
			this.sinks.Add(sink);
		}

		/// <summary>
		/// Takes the system's HID device list, unless one was given, and the calling thread's
		/// synchronization context, on which the sinks are called from then on.
		/// </summary>
		public void Initialize()
		{
			this.deviceList = this.deviceList ?? DeviceList.Local;
			this.context = SynchronizationContext.Current;
		}

		/// <summary>
		/// Asks for WM_DEVICECHANGE messages about HID devices to be sent to the window.
		/// </summary>
		public void RegisterForDeviceNotification(IntPtr hwnd)
		{
			DEV_BROADCAST_DEVICEINTERFACE filter = new DEV_BROADCAST_DEVICEINTERFACE
			{
				dbcc_size = Marshal.SizeOf(typeof(DEV_BROADCAST_DEVICEINTERFACE)),
				dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE,
				dbcc_classguid = GUID_DEVINTERFACE_HID,
			};

			if (RegisterDeviceNotification(hwnd, ref filter, DEVICE_NOTIFY_WINDOW_HANDLE) == IntPtr.Zero)
			{
				throw new Win32Exception(Marshal.GetLastWin32Error());
			}
		}

		/// <summary>
		/// A window message hook: a device arriving or leaving makes the pedals be enumerated
		/// again. The message is left unhandled for others.
		/// </summary>
		public IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == WM_DEVICECHANGE && (wParam.ToInt32() == DBT_DEVICEARRIVAL || wParam.ToInt32() == DBT_DEVICEREMOVECOMPLETE))
			{
				this.EnumerateDevices();
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// Connects the pedals that are present and not yet known, and disconnects the known ones
		/// that are gone. A pedal that can't be opened is reported as a device error and is tried
		/// again at the next enumeration.
		/// </summary>
		public void EnumerateDevices()
		{
			List<HidDevice> present;
			try
			{
				present = this.deviceList.GetHidDevices().Where(i => knownPedals.Any(k => k[0] == i.VendorID && k[1] == i.ProductID)).ToList();
			}
			catch (Exception exc)
			{
				this.ForEachSink(i => i.DeviceEnumerationError(exc));
				return;
			}

			foreach (Device device in this.devices.Where(i => !present.Any(p => p.DevicePath == i.Id)).ToList())
			{
				this.devices.Remove(device);
				device.Close();
				this.ForEachSink(i => i.DeviceDisconnected(device));
			}

			foreach (HidDevice hidDevice in present.Where(p => !this.devices.Any(i => i.Id == p.DevicePath)))
			{
				Device device = new Device(this, hidDevice);
				try
				{
					device.Open();
				}
				catch (Exception exc)
				{
					this.ForEachSink(i => i.DeviceError(device, exc));
					continue;
				}

				this.devices.Add(device);
				this.ForEachSink(i => i.DeviceConnected(device));
			}
		}

		internal void OnPressedButton(Device device, string button)
		{
			this.Post(() => this.ForEachSink(i => i.PressedButton(device, button)));
		}

		internal void OnReleasedButton(Device device, string button)
		{
			this.Post(() => this.ForEachSink(i => i.ReleasedButton(device, button)));
		}

		internal void OnDeviceError(Device device, Exception exc)
		{
			this.Post(() => this.ForEachSink(i => i.DeviceError(device, exc)));
		}

		private void Post(Action action)
		{
			if (this.context != null)
			{
				this.context.Post(_ => action(), null);
			}
			else
			{
				action();
			}
		}

		private void ForEachSink(Action<IDeviceManagerSink> action)
		{
			this.sinks.ToList().ForEach(action);
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct DEV_BROADCAST_DEVICEINTERFACE
		{
			public int dbcc_size;
			public int dbcc_devicetype;
			public int dbcc_reserved;
			public Guid dbcc_classguid;
			public short dbcc_name;
		}

		[DllImport("user32.dll", SetLastError = true)]
		private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, ref DEV_BROADCAST_DEVICEINTERFACE notificationFilter, int flags);

		private const int WM_DEVICECHANGE = 0x0219;
		private const int DBT_DEVICEARRIVAL = 0x8000;
		private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
		private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
		private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
		private static readonly Guid GUID_DEVINTERFACE_HID = new Guid("4D1E55B2-F16F-11CF-88CB-001111000030");

		private DeviceList deviceList;
		private SynchronizationContext context;
		private readonly HashSet<IDeviceManagerSink> sinks = new HashSet<IDeviceManagerSink>();
		private readonly List<Device> devices = new List<Device>();
	}
}
