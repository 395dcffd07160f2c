/*
 * Handles the tray notification for a finished device configuration. Showing and closing it do
 * nothing, while a click opens the home window on its connected devices tab.
 */
using System;
using System.Threading.Tasks;

namespace Solridex.InSync.Subsystems.SystemTrayManagement
{
    class DeviceConfigurationCompleteTrayNotificationSink : ITrayNotificationSink
    {
        #region Fields

        /// <summary>
        /// The application object used to open the home window.
        /// </summary>
        App app;

        #endregion

        #region Constructors

        public DeviceConfigurationCompleteTrayNotificationSink(App app)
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
            // Any exception from opening the window is swallowed, so the click task never faults.
            try
            {
                // OPEN CONNECTED DEVICE VIEW IN HOME WINDOW
                await app.DisplayHomeWindowAsync(Home.HomeTabs.ConnectedDevices);
            }
            catch { }
        }

        #endregion

        #region Helpers

        #endregion
    }
}
