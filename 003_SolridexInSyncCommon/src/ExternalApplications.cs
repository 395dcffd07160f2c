/*
 * Declares three enums: process exit codes, startup argument names and negative default markers.
 */
namespace Solridex.InSync.Common
{
    /// <summary>
    /// Based off of http://connect.microsoft.com/VisualStudio/feedback/details/763920/exit-codes-of-external-processes-and-applications.
    /// </summary>
    public enum ExitCodes
    {
        /// <summary>
        /// Only Default is numbered and the rest follow implicitly, so AuthorizeResponse is 8 and
        /// inserting a member shifts every later code.
        /// </summary>
        Default = 0,
        AnotherInstanceRunning,
        PreviousInSyncVersionRunning,
        RunAtStartupCompleted,
        UpgradeRequired,
        DoUpgrade,
        UploadCompleted,
        Error,
        AuthorizeResponse
    }

    public enum StartupArguments
    {
        RUNATSTARTUP,
        ADMINRUNATSTARTUP,
        REMOVERUNATSTARTUP,
        DISPLAYHOME,
        Upload,
        CHANGE_SERVER
    }

    public enum DefaultsEnumeration
    {
        ClientDefault = -1,
        UserDefault = -2,
        WorkstationDefault = -3,
        PromptForValue = -4
    }
}
