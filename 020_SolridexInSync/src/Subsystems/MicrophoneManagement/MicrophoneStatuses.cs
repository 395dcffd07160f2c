namespace Solridex.InSync.Subsystems.MicrophoneManagement
{
    /// <summary>
    /// The numeric values are explicit, so keep them when adding members.
    /// </summary>
    public enum MicrophoneStatuses : int
    {
        /// <summary>
        /// The microphone is not recording and playback of the microphone is not possible. 
        /// </summary>
        NotReady = 0,

        /// <summary>
        /// The microphone is recording. 
        /// </summary>
        Recording = 1,

        /// <summary>
        /// The microphone is not recording but is available for playback. 
        /// </summary>
        Ready = 2,
    }
}
