using System;

namespace Solridex.InSync.Subsystems.MicrophoneManagement
{
    /// <summary>
    /// Values follow declaration order, so new buttons go at the end.
    /// </summary>
    public enum MicrophoneButton
    {
        NewDictation,

        /// <summary>
        /// Obsolete members keep their place so that later values do not shift.
        /// </summary>
        [Obsolete("Remove in a later version, deprecated in InSync 6.9")]
        Record,

        [Obsolete("Remove in a later version, deprecated in InSync 6.11")]
        Play,

        JumpToStart,
        Rewind,
        FastFoward,
        JumpToEnd,
        RecordMode, // toggle between typing and recording
        Hold,
        Complete,
        Stat,
        RecordingWindow,
        Scan,

        HoldRecord,
        ToggleRecord,
        TogglePlay,
        PlayOnly,
        RecordOnly,
        Stop
    }
}
