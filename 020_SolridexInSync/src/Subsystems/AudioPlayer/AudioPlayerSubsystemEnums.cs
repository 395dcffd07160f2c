namespace Solridex.InSync.Subsystems.AudioPlayer
{
    /// <summary>
    /// Modes that the player can be in.
    /// </summary>
    public enum PlaybackMode : int { Play = 0, PauseOrStop, Record }

    /// <summary>
    /// The mode that Record refers to in <see cref="PlaybackMode"/>.
    /// </summary>
    public enum RecordingMode : int { Append = 0, Insert, Overwrite }
}
