/*
 * Tray notification handler for a failed device connection that takes no action: its show and
 * close hooks are empty, and its click returns a completed task.
 */
using System.Threading.Tasks;

namespace Solridex.InSync.Subsystems.SystemTrayManagement
{
    class DeviceConnectedFailedTrayNotificationSink : ITrayNotificationSink
    {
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
