namespace Solridex.InSync.Microphones
{
    /// <summary>
    /// A connected dictation microphone of any family.
    /// </summary>
    public interface IMicrophone
    {
        /// <summary>
        /// Identifies the device; saved button mappings are keyed by it.
        /// </summary>
        string Id { get; }

        MicrophoneType MicrophoneType { get; }

        /// <summary>
        /// True when record and play sit on one slide switch rather than on separate buttons.
        /// </summary>
        bool HasSlideButton { get; }

        /// <summary>
        /// Shows the program's state on the device's light.
        /// </summary>
        void SetMicrophoneStatus(MicrophoneStatus microphoneStatus);
    }
}
