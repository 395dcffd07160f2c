/*
 * Handles the tray notification for a newly connected device. A click opens the home window on the
 * connected devices tab, and showing or closing the notification does nothing.
 */
using System;
using System.Threading.Tasks;

namespace Solridex.InSync.Subsystems.SystemTrayManagement
{
    class DeviceConnectedTrayNotificationSink : ITrayNotificationSink
    {
        #region Fields

        App app;

        #endregion

        #region Constructors

        public DeviceConnectedTrayNotificationSink(App app)
        {
            this.app = app;
        }

        #endregion

        #region ITrayNotificationSink

        public void OnNotificationShown()
        { }

        public void OnNotificationClosed()
        { }

        public async Task OnNotificationClickedAsync()
        {
            // The empty catch swallows any failure to open the window, so clicking never surfaces
            // an error.
            try
            {
                // OPEN MANAGE DEVICES VIEW IN HOME WINDOW
                await app.DisplayHomeWindowAsync(Home.HomeTabs.ConnectedDevices);
            }
            catch { }
        }

        #endregion

        #region Helpers

        #endregion
    }
}
