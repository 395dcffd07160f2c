/*
 * Records every IMicrophoneManagerListener callback as a text line in a BlockingCollection, so
 * tests can wait for events in order and compare them with lines built by Line. Each callback
 * appends synchronously and returns a completed task.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Solridex.InSync.Microphones;

namespace Solridex.InSync.Microphones.Tests
{
    /// <summary>
    /// Writes each manager event as a line, such as "pressed 2", for the tests to take. Enum values
    /// are written as numbers, since several names share one value.
    /// </summary>
    internal class RecordingListener : IMicrophoneManagerListener
    {
        public BlockingCollection<string> Events { get; } = new BlockingCollection<string>();

        /// <summary>
        /// Waits up to 5000 ms for the next line and gives "(none)" on timeout, so a missing event
        /// fails the assertion with a readable value instead of blocking the test.
        /// </summary>
        public string Next()
        {
            return Events.TryTake(out var line, 5000) ? line : "(none)";
        }

        /// <summary>
        /// With no value the line is just the word, such as "connect failed"; an enum value is
        /// converted to its number, so a function whose value is 2 gives "pressed 2".
        /// </summary>
        public static string Line(string what, object value = null)
        {
            return value == null ? what : what + " " + System.Convert.ToInt32(value);
        }

        /// <summary>
        /// Returning Task.CompletedTask lets a manager that awaits the callback continue at once.
        /// </summary>
        private Task Add(string what, object value = null)
        {
            Events.Add(Line(what, value));
            return Task.CompletedTask;
        }

        public Task OnMicrophoneConnectedAsync(IMicrophone device) => Add("connected", device.MicrophoneType);
        public Task OnMicrophoneConnectFailedAsync() => Add("connect failed");
        public Task OnMicrophoneDisconnectedAsync(IMicrophone device) => Add("disconnected", device.MicrophoneType);
        public Task OnMicrophoneDisconnectFailedAsync() => Add("disconnect failed");
        public Task OnMicrophoneButtonPressedAsync(IMicrophone device, MicrophoneDeviceButtonFunction buttonFunction) => Add("pressed", buttonFunction);
        public Task OnMicrophoneButtonReleasedAsync(IMicrophone device, MicrophoneDeviceButtonFunction buttonFunction) => Add("released", buttonFunction);
        public Task OnMicrophoneScanStartedAsync(IMicrophone device) => Add("scan started");
        public Task OnMicrophoneScanFinishedAsync(IMicrophone device, string data) => Add("scan finished");
    }
}
