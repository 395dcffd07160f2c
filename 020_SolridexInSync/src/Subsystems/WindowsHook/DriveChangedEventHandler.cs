/*
 * Event delegate in the standard sender-and-args shape, for drive changes.
 */
namespace Solridex.InSync.Subsystems.WindowsHook
{
    public delegate void DriveChangedEventHandler(object sender, DriveChangedEventArgs e);
}
