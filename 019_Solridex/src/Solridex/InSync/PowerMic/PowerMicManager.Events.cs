using PIA.POWERMICCTRLLib;
using System;

namespace Solridex.InSync.PowerMic
{
    public partial class PowerMicManager
    {
        /// <summary>
        /// Undoes every ConnectEvent; run by Dispose.
        /// </summary>
        private Action                                  disconnectEvents;

        /// <summary>
        /// Connects the handler to the device manager's event of that name. The device library
        /// hands the new device over as IUSBDeviceAttr; it is passed on as the IUSBDevice it is.
        /// </summary>
        private void ConnectEvent(string eventName, _IUSBDeviceMgrEvents_DeviceConnectedEventHandler handler)
        {
            var manager     = deviceManager;
            var eventInfo   = manager.GetType().GetEvent(eventName);
            Action<IUSBDeviceAttr> forward = pDevice => handler((IUSBDevice)pDevice);

            eventInfo.AddEventHandler(manager, forward);
            disconnectEvents += () => eventInfo.RemoveEventHandler(manager, forward);
        }

        /// <summary>
        /// Disconnects from the device manager first, so no device is added while the tracked ones
        /// are disposed. Listeners are not notified.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
                return;

            disconnectEvents?.Invoke();
            disconnectEvents = null;

            ClearPowerMics();
            deviceManager = null;

            isDisposed = true;
        }
    }
}
