/*
 * Event delegate in the standard sender-and-args shape, for hot key activity.
 */
namespace Solridex.InSync.Subsystems.WindowsHook
{
    public delegate void HotKeyActivityEventHandler(object sender, HotKeyActivityEventArgs e);
}
