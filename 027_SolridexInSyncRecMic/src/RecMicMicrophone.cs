/*
 * Presents one RecMic device from the RecMic library as an IConfigurableMicrophone. Identity, name
 * and slide switch are read from the device on each access. The supported buttons and their
 * defaults come from one static table shared by every instance. Resetting and the status light are
 * passed straight to the device. RecMicManager creates one for each device it adds and hands it to
 * listeners.
 */
using RecMicSdk;
using Solridex.InSync.Microphones;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Solridex.InSync.RecMic
{
    internal class RecMicMicrophone : IConfigurableMicrophone
    {
        /// <summary>
        /// The physical buttons of a RecMic and the button code each sends as it leaves the
        /// factory. The other codes of RecMicDeviceButton are not offered for setting up.
        /// </summary>
        private static readonly (MicrophoneDeviceButton Button, RecMicDeviceButton Function)[] defaultConfiguration =
        {
            (MicrophoneDeviceButton.Record, RecMicDeviceButton.Red),
            (MicrophoneDeviceButton.Play, RecMicDeviceButton.Play),
            (MicrophoneDeviceButton.Stop, RecMicDeviceButton.Stop),
            (MicrophoneDeviceButton.Rewind, RecMicDeviceButton.Rewind),
            (MicrophoneDeviceButton.FastForward, RecMicDeviceButton.Forward),
            (MicrophoneDeviceButton.New, RecMicDeviceButton.New),
            (MicrophoneDeviceButton.Insert, RecMicDeviceButton.Insert),
            (MicrophoneDeviceButton.Review, RecMicDeviceButton.Review),
            (MicrophoneDeviceButton.Command, RecMicDeviceButton.Command),
            (MicrophoneDeviceButton.Select, RecMicDeviceButton.Select),
            (MicrophoneDeviceButton.Function1, RecMicDeviceButton.F1),
            (MicrophoneDeviceButton.Function2, RecMicDeviceButton.F2),
            (MicrophoneDeviceButton.Function3, RecMicDeviceButton.F3),
        };

        /// <summary>
        /// The library's device object; this class keeps no copy of its values, so each property
        /// reads it afresh.
        /// </summary>
        private readonly RecMicDevice device;

        internal RecMicMicrophone(RecMicDevice device)
        {
            this.device = device;
        }

        public string Id => device.SerialNumber;

        public MicrophoneType MicrophoneType => MicrophoneType.RecMic;

        public bool HasSlideButton => device.HasSlideSwitch;

        public string Name => device.ProductName;

        /// <summary>
        /// Follows the table's order, Record first and Function3 last, the same order
        /// GetDefaultConfigurationAsync gives.
        /// </summary>
        public IEnumerable<MicrophoneDeviceButton> SupportedButtons => defaultConfiguration.Select(i => i.Button);

        public Task<IEnumerable<ButtonConfiguration>> GetDefaultConfigurationAsync()
        {
            // The cast keeps the number: Red is 9 in RecMicDeviceButton, so Record defaults to the
            // MicrophoneDeviceButtonFunction member with value 9, the same value the manager
            // reports when the device sends code 9.
            return Task.FromResult<IEnumerable<ButtonConfiguration>>(defaultConfiguration
                .Select(i => new ButtonConfiguration { Button = i.Button, ButtonFunction = (MicrophoneDeviceButtonFunction)i.Function })
                .ToList());
        }

        public Task ResetAsync()
        {
            // ResetAsync is not async, so an exception from the library is thrown to the caller
            // directly instead of being held in the returned task.
            device.ResetButtonConfiguration();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Recording shows red, Ready and Playing show green; any other status turns the light off.
        /// </summary>
        public void SetMicrophoneStatus(MicrophoneStatus microphoneStatus)
        {
            switch (microphoneStatus)
            {
                case MicrophoneStatus.Recording:
                    device.SetLedState(LedState.Red);
                    break;
                case MicrophoneStatus.Ready:
                case MicrophoneStatus.Playing:
                    device.SetLedState(LedState.Green);
                    break;
                default:
                    device.SetLedState(LedState.Off);
                    break;
            }
        }
    }
}
