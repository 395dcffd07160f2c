namespace Solridex.InSync.Microphones
{
    /// <summary>
    /// What a pressed microphone button means. The PowerMic reports the named values; the RecMic
    /// and SpeechMike report their own button enums cast into this one.
    /// </summary>
    public enum MicrophoneDeviceButtonFunction
    {
        Transcribe,
        TabBackward,
        Dictate,
        TabForward,
        Rewind,
        FastForward,
        TogglePlay,
        CustomLeft,
        Select,
        CustomRight,
        Scan,

        SkipForward,
        SkipBackward,
        NavigateForward,
        NavigateBackward,
        PlayPause,
        Action1,
        Record,
        Pedal1,
        Spare,

        // The program reads the PowerMic's buttons under these names.
        FastFoward = FastForward,
        Play = TogglePlay,
        Custom1 = CustomLeft,
        Custom2 = CustomRight,
    }
}
