/*
 * Passes device-manager connection events on to OlympusDeviceFactory. Start registers this
 * receiver through Advise and keeps the returned cookie, and Stop uses that cookie to unregister.
 * OnDeviceNotify forwards connects and disconnects with the device value in Param2.
 */
using System;
using olydvmgr;

namespace Solridex.InSync.Devices.Olympus
{
    internal class OlympusNotificationReceiver : IOLDMDeviceNotification
    {
        private OlympusDeviceFactory factory;
        /// <summary>
        /// Zero means not listening; Start and Stop use it to detect a failed or repeated call.
        /// </summary>
        private uint connectionCookie = 0;

        public OlympusNotificationReceiver(OlympusDeviceFactory factory)
        {
            this.factory = factory;
        }

        internal void Start(COLDeviceManager deviceManager)
        {
            uint cookie;
            deviceManager.Advise(this, out cookie);
            if (cookie == 0) { throw new InvalidOperationException("Unable to start listening for devices"); }
            connectionCookie = cookie;
        }

        public void Stop(COLDeviceManager deviceManager)
        {
            if (connectionCookie == 0) { throw new InvalidOperationException("NotificationReceiver was already stopped"); }
            deviceManager.Unadvise(connectionCookie);
            connectionCookie = 0;
        }

        #region IOLDMDeviceNotification Members

        public void OnDeviceErrorNotify(uint Param1, uint Param2, uint Param3)
        {
        }

        public void OnDeviceNotify(uint Param1, uint Param2, uint Param3)
        {
            // Settings changes and unknown statuses are ignored, like the error and string
            // callbacks.
            switch ((NotificationStatus)Param1)
            {
            case NotificationStatus.Connected: factory.OnDeviceConnected(Param2); break;
            case NotificationStatus.Disconnected: factory.OnDeviceDisconnected(Param2); break;
            case NotificationStatus.SettingsChanged: break;
            }
        }

        public void OnDeviceNotifyString(uint Param1, uint Param2, string Param3)
        {
        }

        #endregion
    }
}
