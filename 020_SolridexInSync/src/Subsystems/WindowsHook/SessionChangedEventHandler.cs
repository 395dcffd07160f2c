/*
 * Event delegate in the standard sender-and-args shape, for session changes.
 */
namespace Solridex.InSync.Subsystems.WindowsHook
{
    public delegate void SessionChangedEventHandler(object sender, SessionChangedEventArgs e);
}
