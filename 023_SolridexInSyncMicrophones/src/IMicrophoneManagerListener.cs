/*
 * Defines the callbacks a microphone manager makes on each registered listener; each returns a
 * Task for the listener's asynchronous handling.
 */
using System.Threading.Tasks;

namespace Solridex.InSync.Microphones
{
    /// <summary>
    /// Receives the events of a microphone manager. Buttons arrive as the family's
    /// MicrophoneDeviceButtonFunction.
    /// </summary>
    public interface IMicrophoneManagerListener
    {
        Task OnMicrophoneConnectedAsync(IMicrophone device);

        /// <summary>
        /// The failure callbacks carry no device.
        /// </summary>
        Task OnMicrophoneConnectFailedAsync();

        Task OnMicrophoneDisconnectedAsync(IMicrophone device);

        Task OnMicrophoneDisconnectFailedAsync();

        /// <summary>
        /// The same function arrives on press and on release, so a listener can match the two to
        /// track a held button.
        /// </summary>
        Task OnMicrophoneButtonPressedAsync(IMicrophone device, MicrophoneDeviceButtonFunction buttonFunction);

        Task OnMicrophoneButtonReleasedAsync(IMicrophone device, MicrophoneDeviceButtonFunction buttonFunction);

        Task OnMicrophoneScanStartedAsync(IMicrophone device);

        /// <summary>
        /// data is the scanned text; the start callback carries none.
        /// </summary>
        Task OnMicrophoneScanFinishedAsync(IMicrophone device, string data);
    }
}
