/*
 * Lists the actions a foot pedal can take. Values are implicit from 0, so inserting a member
 * renumbers those after it.
 */
namespace Solridex.InSync.Subsystems.Preferences
{
    public enum FootPedalAction
    {
        HoldPlay,
        TogglePlay,
        HoldRecord,
        ToggleRecord,
        Rewind,
        Forward,
        ToggleStat,
        JumpToStart,
        JumpToEnd,
        NewDictation,
        CompleteDictation,
        CompleteOrNewDictation,
        TogglePlayHoldRewind
    }
}
