using System;
using System.Threading;
using HidSharp;

namespace Solridex.FootPedals
{
	/// <summary>
	/// A connected foot pedal. Its input reports are read on a thread of its own; each button bit
	/// that turns on is reported as pressed, each that turns off as released. Buttons are named
	/// by their bit in the report, after the report id: "Button1" is the lowest bit of the first
	/// byte.
	/// </summary>
	public class Device
	{
		internal Device(DeviceManager manager, HidDevice hidDevice)
		{
			this.manager = manager;
			this.hidDevice = hidDevice;
		}

		/// <summary>
		/// The device path the system gives the pedal.
		/// </summary>
		public string Id
		{
			get { return this.hidDevice.DevicePath; }
		}

		internal void Open()
		{
			this.stream = this.hidDevice.Open();
			this.stream.ReadTimeout = Timeout.Infinite;

			Thread thread = new Thread(this.ReadReports) { IsBackground = true, Name = "Foot pedal " + this.Id };
			thread.Start();
		}

		/// <summary>
		/// Ends the reading; the read that is waiting fails, and that failure is not reported.
		/// </summary>
		internal void Close()
		{
			this.isClosed = true;
			this.stream?.Dispose();
		}

		private void ReadReports()
		{
			byte[] report = new byte[this.hidDevice.GetMaxInputReportLength()];
			byte[] previous = new byte[report.Length];

			try
			{
				while (true)
				{
					int count = this.stream.Read(report, 0, report.Length);

					for (int index = 1; index < count; index++)
					{
						for (int bit = 0; bit < 8; bit++)
						{
							int mask = 1 << bit;
							if ((report[index] & mask) == (previous[index] & mask))
							{
								continue;
							}

							string button = "Button" + ((index - 1) * 8 + bit + 1);
							if ((report[index] & mask) != 0)
							{
								this.manager.OnPressedButton(this, button);
							}
							else
							{
								this.manager.OnReleasedButton(this, button);
							}
						}
					}

					Array.Copy(report, previous, count);
				}
			}
			catch (Exception exc)
			{
				if (!this.isClosed)
				{
					this.manager.OnDeviceError(this, exc);
				}
			}
		}

		private readonly DeviceManager manager;
		private readonly HidDevice hidDevice;
		private HidStream stream;
		private volatile bool isClosed;
	}
}
