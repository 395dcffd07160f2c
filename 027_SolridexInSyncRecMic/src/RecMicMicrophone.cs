using RecMicSdk;
using Solridex.InSync.Microphones;

namespace Solridex.InSync.RecMic
{
    internal class RecMicMicrophone : IMicrophone
    {
        private readonly RecMicDevice device;

        internal RecMicMicrophone(RecMicDevice device)
        {
            this.device = device;
        }

        public string Id => device.SerialNumber;

        public MicrophoneType MicrophoneType => MicrophoneType.RecMic;

        public bool HasSlideButton => device.HasSlideSwitch;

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
