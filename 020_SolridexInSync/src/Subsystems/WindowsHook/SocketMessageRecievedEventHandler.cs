/*
 * Event delegate in the standard sender-and-args shape, for received socket messages.
 */
namespace Solridex.InSync.Subsystems.WindowsHook
{
    public delegate void SocketMessageRecievedEventHandler(object sender, SocketMessageRecievedEventArgs e);
}
