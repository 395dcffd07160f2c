/*
 * Tray notification handler for a disconnected device. The constructor takes no arguments and does
 * nothing, the show and close hooks are empty, and a click returns a completed task.
 */
using System.Threading.Tasks;

namespace Solridex.InSync.Subsystems.SystemTrayManagement
{
    class DeviceDisconnectedTrayNotificationSink : ITrayNotificationSink
    {
        #region Constructors

        public DeviceDisconnectedTrayNotificationSink()
        {
        }

        #endregion

        #region ITrayNotificationSink

        public void OnNotificationShown()
        { }

        public void OnNotificationClosed()
        { }

        public Task OnNotificationClickedAsync()
        {
            return Task.FromResult(0);
        }

        #endregion

        #region Helpers

        #endregion
    }
}
