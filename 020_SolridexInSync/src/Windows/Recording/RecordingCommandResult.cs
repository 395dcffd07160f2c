/*
 * Outcome of a recording command; None is the zero, default value.
 */
namespace Solridex.InSync.Windows.Recording
{
    public enum RecordingCommandResult
    {
        None,
        Hold,
        Complete,
        Delete,
        Cancel
    }
}
