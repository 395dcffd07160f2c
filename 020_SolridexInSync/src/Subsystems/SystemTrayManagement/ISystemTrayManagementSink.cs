/*
 * Declares what the system tray needs from its host: the session subsystem, flags for available
 * downloads and uploads and an enabled menu, the actions the tray can trigger, and one failure
 * callback for each tray step. Both interfaces have no access modifier, so they are internal.
 */
using System;
using System.Threading.Tasks;
using Solridex.InSync.Subsystems.Home;
using Solridex.InSync.Subsystems.Session;

namespace Solridex.InSync.Subsystems.SystemTrayManagement
{
    interface ISystemTrayManagementSink
    {
        SessionSubsystem SessionSubsystem { get; }

        bool DownloadsAvailable { get; }
        bool UploadsAvailable { get; }
        bool MenuEnabled { get; }

        Task ShowHomeWindowAsync(HomeTabs tab);
        Task RecordNewDictationAsync();
        void OnOpenWeb(string url);

        Task InitiateDownloadsAsync();
        void InitiateUploads();

        Task ExitAsync();
        void OnInitializationFailed();

        void OnDisplayMenuFailed();
        void OnNavigateMenuFailed();
        void OnDisplayNotificationFailed(ITrayNotificationSink sink);
        void OnCloseNotificationFailed(ITrayNotificationSink sink);
        void OnNotificationClickFailed(ITrayNotificationSink sink);

        void OnDisplayHomeWindowFailed();

        Task OnLogoutAsync();

        string Version { get; }

        void OnException(Exception ex);
    }

    /// <summary>
    /// Each notification has its own sink for shown, closed and clicked; the failure callbacks
    /// above take that sink so the failing notification can be identified.
    /// </summary>
    interface ITrayNotificationSink
    {
        void OnNotificationShown();
        void OnNotificationClosed();
        Task OnNotificationClickedAsync();
    }
}
