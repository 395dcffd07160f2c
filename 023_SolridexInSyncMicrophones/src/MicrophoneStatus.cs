namespace Solridex.InSync.Microphones
{
    /// <summary>
    /// The program's state as shown on a microphone's light. None, the default, is the state
    /// before the audio player has reported anything.
    /// </summary>
    public enum MicrophoneStatus
    {
        None,
        NotReady,
        Ready,
        Recording,
        Playing,
    }
}
