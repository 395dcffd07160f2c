using System;

namespace Solridex.InSync.Subsystems.WindowsHook
{
    /// <summary>
    /// This process's session and the session now attached to the console.
    /// </summary>
    public class SessionChangedEventArgs : EventArgs
    {
        public SessionChangedEventArgs(int sessionId, int activeConsoleSessionId)
        {
            SessionId = sessionId;
            ActiveConsoleSessionId = activeConsoleSessionId;
        }

        public int SessionId { get; }

        public int ActiveConsoleSessionId { get; }

        /// <summary>
        /// False once the user switched away from this session, true again when back on it.
        /// </summary>
        public bool IsCurrentSessionActive => SessionId == ActiveConsoleSessionId;
    }
}
