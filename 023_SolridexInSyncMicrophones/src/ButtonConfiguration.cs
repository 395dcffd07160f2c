namespace Solridex.InSync.Microphones
{
    /// <summary>
    /// A physical button of a microphone and the function it sends.
    /// </summary>
    public class ButtonConfiguration
    {
        public MicrophoneDeviceButton? Button { get; set; }

        public MicrophoneDeviceButtonFunction? ButtonFunction { get; set; }
    }
}
