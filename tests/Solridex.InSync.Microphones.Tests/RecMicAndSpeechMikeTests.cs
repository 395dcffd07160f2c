/*
 * Checks that the RecMic and SpeechMike managers report connection, button presses and releases to
 * a listener, and that a SpeechMike offers a default button configuration. The RecMic manager is
 * handed a Dispatcher running on its own background thread, while the SpeechMike manager takes
 * none. Devices are attached through each SDK's device manager and detached in finally blocks so
 * no device stays attached for the next test.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using RecMicSdk;
using Solridex.InSync.RecMic;
using Solridex.InSync.SpeechMike;
using SpeechMikeSdk;
using Xunit;

namespace Solridex.InSync.Microphones.Tests
{
    public class RecMicAndSpeechMikeTests
    {
        [Fact]
        public async Task RecMicButtonsReachTheListener()
        {
            // The TaskCompletionSource hands the thread's Dispatcher back before Dispatcher.Run
            // starts the loop that serves work queued to it until InvokeShutdown.
            var started = new TaskCompletionSource<Dispatcher>();
            // IsBackground keeps the thread from holding the test process open if the loop is
            // never shut down.
            var thread = new Thread(() => { started.SetResult(Dispatcher.CurrentDispatcher); Dispatcher.Run(); }) { IsBackground = true };
            thread.Start();
            var dispatcher = await started.Task;

            var listener = new RecordingListener();
            var manager = new RecMicManager(dispatcher);
            var device = new RecMicDevice("RM-1", false);
            try
            {
                manager.AddListener(listener);
                await manager.InitializeAsync();
                RecMicDeviceManager.Attach(device);
                // The RecMic is attached after InitializeAsync, so the connected event comes from
                // the attach.
                Assert.Equal(RecordingListener.Line("connected", MicrophoneType.RecMic), listener.Next());

                device.Press((int)RecMicDeviceButton.Red);
                device.Release((int)RecMicDeviceButton.Red);
                // The expected function is the RecMic button cast to the function enum, so the
                // test requires the two to share a number.
                Assert.Equal(RecordingListener.Line("pressed", (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Red), listener.Next());
                Assert.Equal(RecordingListener.Line("released", (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Red), listener.Next());

                // Detaching while the manager still runs must raise disconnected, the last event
                // this test takes.
                RecMicDeviceManager.Detach(device);
                Assert.Equal(RecordingListener.Line("disconnected", MicrophoneType.RecMic), listener.Next());
            }
            finally
            {
                RecMicDeviceManager.Detach(device);
                manager.Dispose();
                // InvokeShutdown ends Dispatcher.Run, letting the background thread finish.
                dispatcher.InvokeShutdown();
            }
        }

        [Fact]
        public async Task SpeechMikeButtonsReachTheListener()
        {
            var listener = new RecordingListener();
            var device = new SpeechMikeDevice("SM-1", true);
            // Attached before the manager exists, so InitializeAsync itself must find the
            // SpeechMike and raise connected.
            SpeechMikeDeviceManager.Attach(device);
            try
            {
                using (var manager = new SpeechMikeManager())
                {
                    manager.AddListener(listener);
                    await manager.InitializeAsync();
                    Assert.Equal(RecordingListener.Line("connected", MicrophoneType.SpeechMike), listener.Next());

                    device.Press((int)SpeechMikeDeviceButton.FunctionK6);
                    device.Release((int)SpeechMikeDeviceButton.FunctionK6);
                    // As with the RecMic, FunctionK6 is expected under its own number as a
                    // function.
                    Assert.Equal(RecordingListener.Line("pressed", (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.FunctionK6), listener.Next());
                    Assert.Equal(RecordingListener.Line("released", (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.FunctionK6), listener.Next());
                }
            }
            finally
            {
                SpeechMikeDeviceManager.Detach(device);
            }
        }

        [Fact]
        public async Task SpeechMikeIsConfigurableWithEachSupportedButtonInItsDefaultConfiguration()
        {
            // The third argument becomes the microphone's Name, as the first assertion below
            // checks.
            var device = new SpeechMikeDevice("SM-2", false, "SpeechMike Premium");
            SpeechMikeDeviceManager.Attach(device);
            try
            {
                using (var manager = new SpeechMikeManager())
                {
                    await manager.InitializeAsync();
                    // IsAssignableFrom fails the test unless the SpeechMike microphone implements
                    // IConfigurableMicrophone, and returns it typed that way.
                    var microphone = Assert.IsAssignableFrom<IConfigurableMicrophone>(manager.Microphones.Single(i => i.Id == "SM-2"));
                    var configuration = (await microphone.GetDefaultConfigurationAsync()).ToList();

                    Assert.Equal("SpeechMike Premium", microphone.Name);
                    // Sequence equality is order-sensitive, so the default configuration must hold
                    // one entry per supported button in the same order; Button.Value throws if any
                    // entry has no button.
                    Assert.Equal(microphone.SupportedButtons, configuration.Select(i => i.Button.Value));
                    // The Record button's default function must carry the number of
                    // SpeechMikeDeviceButton.Record.
                    Assert.Equal((MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.Record,
                        configuration.Single(i => i.Button == MicrophoneDeviceButton.Record).ButtonFunction);
                    // ResetAsync only has to complete without throwing; its effect is not checked.
                    await microphone.ResetAsync();
                }
            }
            finally
            {
                SpeechMikeDeviceManager.Detach(device);
            }
        }
    }
}
