using System.Linq;

namespace Solridex.InSync.Subsystems.Analytics
{
    /// <summary>
    /// Top-level groupings for analytics records.
    /// </summary>
    public enum AnalyticsCategories : int
    {
        /// <summary>
        /// Classifies actions that InSync has performed.
        /// </summary>
        Actions,

        /// <summary>
        /// Classifies operations that InSync performs.
        /// </summary>
        Operations,

        /// <summary>
        /// Classifies events that occurr in external programs
        /// that interact with InSync.
        /// </summary>
        Events,

        /// <summary>
        /// Classifies exceptions that InSync can handle.
        /// </summary>
        Exceptions,

        /// <summary>
        /// Classifies exceptions that InSync cannot handle.
        /// </summary>
        UnhandledExceptions
    }

    /// <summary>
    /// Names the kind of analytics action that was recorded.
    /// </summary>
    public enum AnalyticsActions : int
    {
        /// <summary>
        /// Started an asynchronous operation.
        /// </summary>
        OperationStarted,

        /// <summary>
        /// Successfully completed an asynchronous operation.
        /// </summary>
        OperationCompleted,

        /// <summary>
        /// Cancelled an asynchronous operation.
        /// </summary>
        OperationCancelled,

        /// <summary>
        /// An asynchronous operation failed to successfully complete.
        /// </summary>
        OperationFailed,

        /// <summary>
        /// Detected and connected to a specific device.
        /// </summary>
        DeviceConnected,

        /// <summary>
        /// Detect and disconnected from a specific device.
        /// </summary>
        DeviceDisconnected,

        /// <summary>
        /// Processed a socket message from an external program.
        /// </summary>
        SocketMessage,

        /// <summary>
        /// Processed a filesystem message from an external program.
        /// </summary>
        FileSystemMessage,

        /// <summary>
        /// Performed an action automatically without direct initiation by a user.
        /// </summary>
        AutomaticAction,

        /// <summary>
        /// InSync received and processed a command.
        /// </summary>
        CommandAction
    }


    /// <summary>
    /// Supplies account, campaign and tracking settings to the analytics subsystem and receives its
    /// failure callbacks.
    /// </summary>
    public interface IAnalyticsSubsystemSink
    {
        string AccountId { get; }
        string AccountDomain { get; }
        string Campaign { get; }
        string Medium { get; }
        string Source { get; }
        string Keyword { get; }
        string TrackingIdentifier { get; }
        bool TrackingEnabled { get; }

        void OnInitializeFailed();
        void OnTrackPageFailed();
        void OnTrackEventFailed();
    }
}
