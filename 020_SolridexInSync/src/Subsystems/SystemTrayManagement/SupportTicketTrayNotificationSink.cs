/*
 * Tray notification handler for support tickets. Showing and closing do nothing, and a click
 * returns an already completed task.
 */
using System.Threading.Tasks;

namespace Solridex.InSync.Subsystems.SystemTrayManagement
{
    class SupportTicketTrayNotificationSink : ITrayNotificationSink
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
    }
}
