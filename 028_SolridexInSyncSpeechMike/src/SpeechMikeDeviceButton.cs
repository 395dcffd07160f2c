namespace Solridex.InSync.SpeechMike
{
    /// <summary>
    /// The buttons of the SpeechMike family, numbered as the SpeechMike device library reports
    /// them. They reach listeners cast into MicrophoneDeviceButtonFunction.
    /// </summary>
    public enum SpeechMikeDeviceButton
    {
        Backward,
        Forward,
        Pause,
        Play,
        Record,
        RecordMode,
        Command,
        FunctionK1,
        FunctionK2,
        FunctionK3,
        FunctionK4,
        FunctionK5,
        FunctionK6,
        FunctionK7,
        FunctionK8,
        FunctionK9,
        FunctionK10,
        FunctionK11,
        FunctionK12,
        FunctionK13,
        FunctionK14,
        FunctionK15,
    }
}
