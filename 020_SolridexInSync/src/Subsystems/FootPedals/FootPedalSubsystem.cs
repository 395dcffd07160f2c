using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Solridex.FootPedals;

namespace Solridex.InSync.Subsystems.FootPedals
{
	/// <summary>
	/// Manages the footpedal subsystem.
	/// </summary>
	public class FootPedalSubsystem : IDeviceManagerSink
	{
		private class GetNextButtonSink : IFootPedalSubsystemSink
		{
			/// <summary>
			/// Returns the next sent button from any of the managed footpedals. <paramref name="cancellationToken"/> can be used
			/// to cancel waiting for the next button press.
			/// </summary>
			public async Task<Tuple<Device, string>> GetNextButtonAsync(CancellationToken cancellationToken)
			{
				// The registration is disposed when the await ends, so a cancel that comes later
				// does not touch this TaskCompletionSource. If the token is already cancelled, the
				// callback runs at once and the task is cancelled straight away.
				using (cancellationToken.Register(() => tcs.TrySetCanceled()))
				{
					return await tcs.Task;
				}
			}

			public void DeviceConnected(Device device)
			{
			}

			public void DeviceDisconnected(Device device)
			{
			}

			public void DeviceEnumerationError(Exception exc)
			{
			}

			public void DeviceError(Device device, Exception exc)
			{
			}

			public void PressedButton(Device device, string button)
			{
				// TrySetResult is used because further presses may arrive before the listener is
				// removed. Only the first press sets the result and later ones are ignored.
				this.tcs.TrySetResult(Tuple.Create(device, button));
			}

			public void ReleasedButton(Device device, string button)
			{
			}

			private TaskCompletionSource<Tuple<Device, string>> tcs = new TaskCompletionSource<Tuple<Device, string>>();
		}

		/// <summary>
		/// Constructor of FootPedalSubsystem.
		/// </summary>
		public FootPedalSubsystem()
		{
			// Listeners and devices are kept in plain collections without locking, so every
			// callback and public call must come from the same thread, for example the window's
			// dispatcher thread.
			this.traceSource = new TraceSource(typeof(FootPedalSubsystem).FullName);

			this.allDevices = new List<Device>();
			this.observers = new HashSet<IFootPedalSubsystemSink>();

			this.deviceManager = new DeviceManager();
			this.deviceManager.AddListener(this);
		}

		/// <summary>
		/// Initializes the FootPedalSubsystem. <paramref name="window"/> must be the window that is
		/// handling the messages of the array of footpedals.
		/// </summary>
		public void Initialize(Window window)
		{
			// The device manager is set up, then hooked into the window's message loop and
			// registered for notifications before it enumerates devices, so no plug-in message is
			// missed in between.
			deviceManager.Initialize();

			HwndSource source = PresentationSource.FromVisual(window) as HwndSource;
			source.AddHook(this.deviceManager.WndProc);
			this.deviceManager.RegisterForDeviceNotification(source.Handle);

			this.deviceManager.EnumerateDevices();
		}

		/// <summary>
		/// Returns the list of connected devices. Conserves the order
		/// of connection.
		/// </summary>
		public IEnumerable<Device> ConnectedDevices
		{
			get
			{
				// A copy is returned, so callers cannot change the internal list and can iterate
				// it while devices come and go.
				return this.allDevices.ToList();
			}
		}

		/// <summary>
		/// Adds a listener to the queue.
		/// </summary>
		public void AddListener(IFootPedalSubsystemSink sink)
		{
			traceSource.TraceEvent(TraceEventType.Start, 0, "AddListener");
			try
			{
				// A duplicate sink is ignored, so each listener receives every event only once.
				if (observers.Contains(sink))
				{
					traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot add listener. It is already in queue.");
					return;
				}

				observers.Add(sink);
			}
			finally
			{
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		/// <summary>
		/// Removes a listener from the queue.
		/// </summary>
		public void RemoveListener(IFootPedalSubsystemSink sink)
		{
			traceSource.TraceEvent(TraceEventType.Start, 0, "RemoveListener");
			try
			{
				if (!observers.Remove(sink))
				{
					traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot remove listener. It does not exist in queue.");
					return;
				}
			}
			finally
			{
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		/// <summary>
		/// Waits until any of the connected footpedals sends a button and the button press is received.
		/// <paramref name="cancellationToken"/> may be used to cancel the operation.
		/// </summary>
		public async Task<Tuple<Device, string>> GetNextButtonAsync(CancellationToken cancellationToken)
		{
			GetNextButtonSink sink = new GetNextButtonSink();

			// A new sink is made for each call, so each waiter gets its own task. The finally
			// block unregisters it after a press, a cancellation or an exception.
			AddListener(sink);
			try
			{
				return await sink.GetNextButtonAsync(cancellationToken);
			}
			finally
			{
				RemoveListener(sink);
			}
		}

		void IDeviceManagerSink.DeviceConnected(Device device)
		{
			allDevices.Add(device);
			// The observers are copied before the loop so that a listener may add or remove itself
			// from inside its callback, as GetNextButtonSink does when its await resumes, without
			// breaking the enumeration.
			observers.ToList().ForEach(i => i.DeviceConnected(device));
		}

		void IDeviceManagerSink.DeviceDisconnected(Device device)
		{
			allDevices.Remove(device);
			observers.ToList().ForEach(i => i.DeviceDisconnected(device));
		}

		void IDeviceManagerSink.DeviceEnumerationError(Exception exc)
		{
			observers.ToList().ForEach(i => i.DeviceEnumerationError(exc));
		}

		void IDeviceManagerSink.DeviceError(Device device, Exception exc)
		{
			observers.ToList().ForEach(i => i.DeviceError(device, exc));
		}

		void IDeviceManagerSink.PressedButton(Device device, string button)
		{
			observers.ToList().ForEach(i => i.PressedButton(device, button));
		}

		void IDeviceManagerSink.ReleasedButton(Device device, string button)
		{
			observers.ToList().ForEach(i => i.ReleasedButton(device, button));
		}

		private TraceSource traceSource;

		private DeviceManager deviceManager;

		private List<Device> allDevices;
		private HashSet<IFootPedalSubsystemSink> observers;
	}
}
