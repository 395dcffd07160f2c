using System;

namespace Solridex.FootPedals
{
	/// <summary>
	/// Receives the foot pedal events of a DeviceManager, on the thread that initialized it.
	/// </summary>
	public interface IDeviceManagerSink
	{
		void DeviceConnected(Device device);

		void DeviceDisconnected(Device device);

		void DeviceEnumerationError(Exception exc);

		void DeviceError(Device device, Exception exc);

		void PressedButton(Device device, string button);

		void ReleasedButton(Device device, string button);
	}
}
