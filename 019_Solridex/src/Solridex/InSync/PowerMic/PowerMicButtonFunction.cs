#pragma warning disable 1591

namespace Solridex.InSync.PowerMic {

    /// <summary>
    /// Button meanings the sink receives, independent of the raw PMII_MICBUTTONS bit values.
    /// </summary>
    internal enum PowerMicButtonFunction {
        CustomLeft, CustomRight, Dictate, FastForward,
        Rewind, Scan, Select, TabBackward, TabForward,
        TogglePlay, Transcribe
    }

}
