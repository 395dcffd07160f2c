/*
 * Tray notification handler for a received PACS dictation that carries no state. Its constructor
 * is empty, its show and close hooks do nothing, and a click returns an already completed task, so
 * clicking the notification has no effect.
 */
using System.Threading.Tasks;

namespace Solridex.InSync.Subsystems.SystemTrayManagement
{
    class PACSDictationReceivedTrayNotificationSink : ITrayNotificationSink
    {
        #region Fields

        #endregion

        #region Constructors

        public PACSDictationReceivedTrayNotificationSink()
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
