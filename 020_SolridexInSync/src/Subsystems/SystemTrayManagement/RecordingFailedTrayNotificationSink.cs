/*
 * Tray notification handler for a failed recording. It holds no fields, the constructor is empty,
 * showing and closing do nothing, and a click returns a completed task without doing any work.
 */
using System.Threading.Tasks;

namespace Solridex.InSync.Subsystems.SystemTrayManagement
{
    class RecordingFailedTrayNotificationSink : ITrayNotificationSink
    {
        #region Constructors

        public RecordingFailedTrayNotificationSink()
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
