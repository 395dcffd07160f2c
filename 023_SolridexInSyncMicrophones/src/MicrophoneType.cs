namespace Solridex.InSync.Microphones
{
    public enum MicrophoneType
    {
        None,
        PowerMic,
        RecMic,
        SpeechMike,

        /// <summary>
        /// The name the PowerMic part gives its devices; the program handles them as PowerMic.
        /// </summary>
        PowerMic2 = PowerMic,
    }
}
