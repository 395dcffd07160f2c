/*
 * Lists four PACS action choices; values are implicit, so Prompt is 0.
 */
namespace Solridex.InSync.Subsystems.Preferences
{
    public enum PACSActionTypes
    {
        Prompt,
        Hold,
        Reject,
        Queue
    }
}
