using System;
using System.Runtime.InteropServices;

namespace Solridex.InSync.Subsystems.WindowsHook
{
    internal static class PInvokeSessions
    {
        /// <summary>
        /// Flags for WTSRegisterSessionNotification: 0 limits notifications to this session, 1
        /// covers all sessions.
        /// </summary>
        public const int NOTIFY_FOR_THIS_SESSION = 0;
        public const int NOTIFY_FOR_ALL_SESSIONS = 1;

        /// <summary>
        /// Window message sent on session changes; its wParam holds a WTSMessage value.
        /// </summary>
        public const int WM_WTSSESSION_CHANGE = 0x02B1;

        public enum WTSMessage
        {
            /// <summary>
            /// A session was connected to the console terminal.
            /// </summary>
            WTS_CONSOLE_CONNECT = 0x1,

            /// <summary>
            /// A session was disconnected from the console terminal.
            /// </summary>
            WTS_CONSOLE_DISCONNECT = 0x2,

            /// <summary>
            /// A session was connected to the remote terminal.
            /// </summary>
            WTS_REMOTE_CONNECT = 0x3,

            /// <summary>
            /// Arrives when a remote client has disconnected from the session.
            /// </summary>
            WTS_REMOTE_DISCONNECT = 0x4,

            /// <summary>
            /// The user has logged on to the session.
            /// </summary>
            WTS_SESSION_LOGON = 0x5,

            /// <summary>
            /// The user has logged off the session.
            /// </summary>
            WTS_SESSION_LOGOFF = 0x6,

            /// <summary>
            /// The session has been locked.
            /// </summary>
            WTS_SESSION_LOCK = 0x7,

            /// <summary>
            /// The session has been unlocked.
            /// </summary>
            WTS_SESSION_UNLOCK = 0x8,

            /// <summary>
            /// The session has changed its remote controlled status. To
            /// determine the status, call GetSystemMetrics (SM_REMOTECONTROL).
            /// </summary>
            WTS_SESSION_REMOTE_CONTROL = 0x9
        }

        /// <summary>
        /// A successful registration for a window should be paired with
        /// WTSUnRegisterSessionNotification before that window is destroyed, or notifications keep
        /// targeting it.
        /// </summary>
        [DllImport("WtsApi32.dll")]
        public static extern bool WTSRegisterSessionNotification(IntPtr hWnd, [MarshalAs(UnmanagedType.U4)] int dwFlags);

        [DllImport("WtsApi32.dll")]
        public static extern bool WTSUnRegisterSessionNotification(IntPtr hWnd);

        /// <summary>
        /// Returns the session attached to the physical console, which can differ from the caller's
        /// session; returns -1 when no session is attached.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int WTSGetActiveConsoleSessionId();
    }
}
