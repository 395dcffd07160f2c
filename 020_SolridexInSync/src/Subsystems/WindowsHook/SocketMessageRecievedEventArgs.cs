using System;

namespace Solridex.InSync.Subsystems.WindowsHook
{
    /// <summary>
    /// Text received on a listening socket and the port it arrived on.
    /// </summary>
    public class SocketMessageRecievedEventArgs : EventArgs
    {
        public SocketMessageRecievedEventArgs(string message, int port)
        {
            Message = message;
            Port = port;
        }

        public string Message { get; }

        public int Port { get; }
    }
}
