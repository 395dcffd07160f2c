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
        Stop,

        // The two positions of a slide switch, for microphones whose record and play sit on one.
        SlideUp,
        SlideDown
    }

    public static class MicrophoneButtonExtensions
    {
        /// <summary>
        /// The name of a command as the options list it. Commands that are not offered for
        /// choosing (the obsolete ones, Scan and the slide positions) give null.
        /// </summary>
        public static string ToDisplayText(this MicrophoneButton button)
        {
            switch (button)
            {
                case MicrophoneButton.NewDictation:
                    return "New Dictation";

                case MicrophoneButton.JumpToStart:
                    return "Jump To Start";

                case MicrophoneButton.Rewind:
                    return "Rewind";

                case MicrophoneButton.FastFoward:
                    return "Fast Forward";

                case MicrophoneButton.JumpToEnd:
                    return "Jump To End";

                case MicrophoneButton.RecordMode:
                    return "Record Mode";

                case MicrophoneButton.Hold:
                    return "Hold";

                case MicrophoneButton.Complete:
                    return "Complete";

                case MicrophoneButton.Stat:
                    return "Stat";

                case MicrophoneButton.RecordingWindow:
                    return "Recording Window";

                case MicrophoneButton.HoldRecord:
                    return "Hold Record";

                case MicrophoneButton.ToggleRecord:
                    return "Toggle Recording";

                case MicrophoneButton.TogglePlay:
                    return "Toggle Playback";

                case MicrophoneButton.PlayOnly:
                    return "Play Only";

                case MicrophoneButton.RecordOnly:
                    return "Record Only";

                case MicrophoneButton.Stop:
                    return "Stop";

                default:
                    return null;
            }
        }
    }
}
