/*
 * Numbers recording commands from 0 (NewDictation) upward in declaration order. Inserting a member
 * therefore shifts the value of every member after it.
 */
namespace Solridex.InSync
{
    public enum RecordingFunction : int
    {
        NewDictation = 0,
        Record,
        ToggleRecording,
        Play,
        TogglePlayback,
        Pause,
        JumpToStart,
        JumpToEnd,
        Rewind,
        FastFoward,
        RecordMode,
        Hold,
        Complete,
        ToggleStat,
        RecordingWindow,
        Scan,
        CompleteOrNewDictation
    }
}
