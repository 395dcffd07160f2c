/*
 * Declares what a microphone reports: connect and disconnect, each with a synchronous failure
 * callback, button press and release, and the start and completion of a scan with its data.
 */
using Solridex.InSync.Microphones;
using System.Threading.Tasks;

namespace Solridex.InSync.Subsystems.MicrophoneManagement
{
    public interface IMicrophoneManagementSubsystemListenerSink
    {
        Task OnMicrophoneConnectedAsync(IMicrophone device);
        /// <summary>
        /// The failure callbacks return void, not Task, so callers cannot await them.
        /// </summary>
        void OnMicrophoneConnectedFailed();
        Task OnMicrophoneDisconnectedAsync(IMicrophone device);
        void OnMicrophoneDisconnectedFailed();
        Task OnMicrophoneButtonPressedAsync(IMicrophone device, MicrophoneButton button);
        Task OnMicrophoneButtonReleasedAsync(IMicrophone device, MicrophoneButton button);
        Task OnMicrophoneScanStartedAsync(IMicrophone device);
        Task OnMicrophoneScanCompletedAsync(IMicrophone device, string scannedData);
    }
}
