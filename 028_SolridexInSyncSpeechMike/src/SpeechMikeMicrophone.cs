/*
 * Presents one SpeechMike device from the SpeechMike library as an IConfigurableMicrophone, in the
 * same shape as the RecMic microphone but with its own button table. The factory code of its Stop
 * button is Pause, that of its Rewind button is Backward, and it offers eight function keys.
 * Properties read from the device on each access. Reset and the status light are forwarded to the
 * device, and SpeechMikeManager creates one instance per added device.
 */
using SpeechMikeSdk;
using Solridex.InSync.Microphones;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Solridex.InSync.SpeechMike
{
    internal class SpeechMikeMicrophone : IConfigurableMicrophone
    {
        /// <summary>
        /// The physical buttons of a SpeechMike and the button code each sends as it leaves the
        /// factory. The other codes of SpeechMikeDeviceButton are not offered for setting up.
        /// </summary>
        private static readonly (MicrophoneDeviceButton Button, SpeechMikeDeviceButton Function)[] defaultConfiguration =
        {
            (MicrophoneDeviceButton.Record, SpeechMikeDeviceButton.Record),
            (MicrophoneDeviceButton.Play, SpeechMikeDeviceButton.Play),
            (MicrophoneDeviceButton.Stop, SpeechMikeDeviceButton.Pause),
            (MicrophoneDeviceButton.Rewind, SpeechMikeDeviceButton.Backward),
            (MicrophoneDeviceButton.FastForward, SpeechMikeDeviceButton.Forward),
            (MicrophoneDeviceButton.Command, SpeechMikeDeviceButton.Command),
            (MicrophoneDeviceButton.Function1, SpeechMikeDeviceButton.FunctionK1),
            (MicrophoneDeviceButton.Function2, SpeechMikeDeviceButton.FunctionK2),
            (MicrophoneDeviceButton.Function3, SpeechMikeDeviceButton.FunctionK3),
            (MicrophoneDeviceButton.Function4, SpeechMikeDeviceButton.FunctionK4),
            (MicrophoneDeviceButton.Function5, SpeechMikeDeviceButton.FunctionK5),
            (MicrophoneDeviceButton.Function6, SpeechMikeDeviceButton.FunctionK6),
            (MicrophoneDeviceButton.Function7, SpeechMikeDeviceButton.FunctionK7),
            (MicrophoneDeviceButton.Function8, SpeechMikeDeviceButton.FunctionK8),
        };

        /// <summary>
        /// Every member reads or drives this device object; no value of it is copied here.
        /// </summary>
        private readonly SpeechMikeDevice device;

        internal SpeechMikeMicrophone(SpeechMikeDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// The device's serial number serves as the Id.
        /// </summary>
        public string Id => device.SerialNumber;

        public MicrophoneType MicrophoneType => MicrophoneType.SpeechMike;

        public bool HasSlideButton => device.HasSlideSwitch;

        public string Name => device.ProductName;

        /// <summary>
        /// Fourteen buttons, in table order from Record to Function8.
        /// </summary>
        public IEnumerable<MicrophoneDeviceButton> SupportedButtons => defaultConfiguration.Select(i => i.Button);

        public Task<IEnumerable<ButtonConfiguration>> GetDefaultConfigurationAsync()
        {
            // Each function keeps its number: Pause is 2 in SpeechMikeDeviceButton, so Stop
            // defaults to MicrophoneDeviceButtonFunction value 2, and FunctionK8 is 14, so
            // Function8 defaults to value 14.
            return Task.FromResult<IEnumerable<ButtonConfiguration>>(defaultConfiguration
                .Select(i => new ButtonConfiguration { Button = i.Button, ButtonFunction = (MicrophoneDeviceButtonFunction)i.Function })
                .ToList());
        }

        public Task ResetAsync()
        {
            // Not async, so a library exception reaches the caller directly rather than through
            // the returned task.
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
