/*
 * Checks that PowerMicManager turns a PowerMic II's plug-in, button presses, removal and LED
 * requests into listener events and device state. Each test builds a PowerMic2Obj, announces it on
 * the bus through USBDeviceMgr with Plug, and detaches it in a finally block so no device stays
 * attached for the next test. Events are taken in order from a RecordingListener as numbered
 * lines, so each assertion also checks that no other event came first.
 */
using System.Linq;
using System.Threading.Tasks;
using PIA.POWERMICCTRLLib;
using Solridex.InSync.PowerMic;
using Xunit;

namespace Solridex.InSync.Microphones.Tests
{
    public class PowerMicTests
    {
        /// <summary>
        /// What the device library lists on the bus: a device of a type, holding its device object.
        /// </summary>
        private class AttachedDevice : IUSBDevice
        {
            public object USBDeviceObject { get; set; }
            public USBDevicesType USBDeviceType { get; set; }
        }

        /// <summary>
        /// Wraps the microphone as a PowerMic 2 device and attaches it, returning the wrapper
        /// because the caller passes that same object to Detach later.
        /// </summary>
        private static AttachedDevice Plug(PowerMic2Obj microphone)
        {
            var device = new AttachedDevice { USBDeviceObject = microphone, USBDeviceType = USBDevicesType.usbdevPowerMic2 };
            USBDeviceMgr.Attach(device);
            return device;
        }

        [Theory]
        [InlineData(PMII_MICBUTTONS.BTN_DICTATE, MicrophoneDeviceButtonFunction.Dictate)]
        [InlineData(PMII_MICBUTTONS.BTN_STOPPLAY, MicrophoneDeviceButtonFunction.Play)]
        [InlineData(PMII_MICBUTTONS.BTN_CUSTOMLEFT, MicrophoneDeviceButtonFunction.Custom1)]
        [InlineData(PMII_MICBUTTONS.BTN_FASTFORWARD, MicrophoneDeviceButtonFunction.FastFoward)]
        public async Task ButtonPressAndReleaseReachTheListenerAsTheMappedFunction(PMII_MICBUTTONS button, MicrophoneDeviceButtonFunction expected)
        {
            var listener = new RecordingListener();
            var microphone = new PowerMic2Obj("PowerMic II", false);
            using (var manager = new PowerMicManager())
            {
                manager.AddListener(listener);
                await manager.InitializeAsync();
                // Plugging in only after InitializeAsync makes the connected event come from the
                // attach itself, not from initialization.
                var device = Plug(microphone);
                try
                {
                    Assert.Equal(RecordingListener.Line("connected", MicrophoneType.PowerMic), listener.Next());
                    // The mouse-left press precedes the mapped button and must raise no listener
                    // event, since the next line taken has to be the mapped press.
                    microphone.Press((int)PMII_MICBUTTONS.BTN_MOUSELEFT);
                    // Press and release must both reach the listener as the mapped function's
                    // number; for example BTN_STOPPLAY must arrive as the number of Play.
                    microphone.Press((int)button);
                    microphone.Release((int)button);
                    Assert.Equal(RecordingListener.Line("pressed", expected), listener.Next());
                    Assert.Equal(RecordingListener.Line("released", expected), listener.Next());
                }
                finally
                {
                    USBDeviceMgr.Detach(device);
                }
            }
        }

        [Fact]
        public async Task ConnectAndRemovalChangeTheMicrophones()
        {
            var listener = new RecordingListener();
            var microphone = new PowerMic2Obj("PowerMic II", false);
            // Here the device is plugged in before the manager starts, so initialization itself
            // must find it, put it in Microphones and raise the connected event.
            var device = Plug(microphone);
            try
            {
                using (var manager = new PowerMicManager())
                {
                    manager.AddListener(listener);
                    await manager.InitializeAsync();
                    Assert.Single(manager.Microphones);

                    // Detaching from the bus together with the device's own Remove must empty
                    // Microphones and raise disconnected after connected.
                    USBDeviceMgr.Detach(device);
                    microphone.Remove();
                    Assert.Empty(manager.Microphones);
                    Assert.Equal(RecordingListener.Line("connected", MicrophoneType.PowerMic), listener.Next());
                    Assert.Equal(RecordingListener.Line("disconnected", MicrophoneType.PowerMic), listener.Next());
                }
            }
            finally
            {
                USBDeviceMgr.Detach(device);
            }
        }

        [Theory]
        [InlineData(MicrophoneStatus.Ready, MicLedStateType.micLedGreen)]
        [InlineData(MicrophoneStatus.NotReady, MicLedStateType.micLedRed)]
        [InlineData(MicrophoneStatus.None, MicLedStateType.micLedOff)]
        [InlineData(MicrophoneStatus.Recording, MicLedStateType.micLedOff)]
        public async Task TheLedFollowsTheMicrophoneStatus(MicrophoneStatus status, MicLedStateType expected)
        {
            var microphone = new PowerMic2Obj("PowerMic II", true);
            var device = Plug(microphone);
            try
            {
                using (var manager = new PowerMicManager())
                {
                    await manager.InitializeAsync();
                    // Single requires exactly one microphone after initialization; its status must
                    // drive the device LED, so Ready gives green, NotReady red, and both None and
                    // Recording turn it off.
                    manager.Microphones.Single().SetMicrophoneStatus(status);
                    Assert.Equal(expected, microphone.LedState);
                }
            }
            finally
            {
                USBDeviceMgr.Detach(device);
            }
        }
    }
}
