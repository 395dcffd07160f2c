/*
 * Translates PowerMic COM button codes, in two steps, into the device-neutral button functions
 * that microphone listeners receive. ToPowerMicButtonFunction turns a PMII_MICBUTTONS code into a
 * PowerMicButtonFunction and gives null for codes it has no case for.
 * ToMicrophoneDeviceButtonFunction then maps that value one to one onto
 * MicrophoneDeviceButtonFunction and throws for any value it has no case for.
 */
using System;
using System.Runtime.CompilerServices;
using PIA.POWERMICCTRLLib;

using MICBUTTONS = PIA.POWERMICCTRLLib.PMII_MICBUTTONS;

namespace Solridex.InSync.PowerMic
{
    using Microphones;

    public static class PowerMicExtensions
    {
        /// <summary>
        /// Each listed COM code has exactly one case. Any other code skips the switch and gets
        /// null, so a caller can tell an unmapped button from a mapped one without catching an
        /// exception.
        /// </summary>
        internal static PowerMicButtonFunction? ToPowerMicButtonFunction(this PIA.POWERMICCTRLLib.PMII_MICBUTTONS button)
        {
            switch(button)
            {
                case PIA.POWERMICCTRLLib.PMII_MICBUTTONS.BTN_TRANSCRIBE:        /// aka Transcribe / Record
                    return PowerMicButtonFunction.Transcribe;

                case PIA.POWERMICCTRLLib.PMII_MICBUTTONS.BTN_TABBACKWARD:       /// aka TabBackward
                    return PowerMicButtonFunction.TabBackward;

                case PIA.POWERMICCTRLLib.PMII_MICBUTTONS.BTN_DICTATE:           /// aka Dictate
                    return PowerMicButtonFunction.Dictate;

                case PIA.POWERMICCTRLLib.PMII_MICBUTTONS.BTN_TABFORWARD:        /// aka TabForward
                    return PowerMicButtonFunction.TabForward;

                case PIA.POWERMICCTRLLib.PMII_MICBUTTONS.BTN_REWIND:                /// aka Rewind
                    return PowerMicButtonFunction.Rewind;

                case PIA.POWERMICCTRLLib.PMII_MICBUTTONS.BTN_FASTFORWARD:       /// aka FastForward
                    return PowerMicButtonFunction.FastForward;

                // The single stop/play button is reported as one toggle function rather than as
                // separate stop and play functions.
                case PIA.POWERMICCTRLLib.PMII_MICBUTTONS.BTN_STOPPLAY:
                    return PowerMicButtonFunction.TogglePlay;

                case PIA.POWERMICCTRLLib.PMII_MICBUTTONS.BTN_CUSTOMLEFT:
                    return PowerMicButtonFunction.CustomLeft;

                case PIA.POWERMICCTRLLib.PMII_MICBUTTONS.BTN_ENTERSELECT:
                    return PowerMicButtonFunction.Select;

                case PIA.POWERMICCTRLLib.PMII_MICBUTTONS.BTN_CUSTOMRIGHT:
                    return PowerMicButtonFunction.CustomRight;

                case PIA.POWERMICCTRLLib.PMII_MICBUTTONS.BTN_SCAN:
                    return PowerMicButtonFunction.Scan;
            }

            // Reached by any code not listed above, so null here means only that the button has no
            // mapping.
            return null;
        }

        /// <summary>
        /// Maps each of the eleven PowerMicButtonFunction members to the
        /// MicrophoneDeviceButtonFunction member of the same name. This lets the manager report
        /// buttons without exposing the PowerMic-specific enum to listeners.
        /// </summary>
        internal static MicrophoneDeviceButtonFunction ToMicrophoneDeviceButtonFunction(this PowerMicButtonFunction buttonFunction)
        {
            switch (buttonFunction)
            {
                case PowerMicButtonFunction.Transcribe:     return MicrophoneDeviceButtonFunction.Transcribe;
                case PowerMicButtonFunction.TabBackward:    return MicrophoneDeviceButtonFunction.TabBackward;
                case PowerMicButtonFunction.Dictate:        return MicrophoneDeviceButtonFunction.Dictate;
                case PowerMicButtonFunction.TabForward:     return MicrophoneDeviceButtonFunction.TabForward;
                case PowerMicButtonFunction.Rewind:         return MicrophoneDeviceButtonFunction.Rewind;
                case PowerMicButtonFunction.FastForward:    return MicrophoneDeviceButtonFunction.FastForward;
                case PowerMicButtonFunction.TogglePlay:     return MicrophoneDeviceButtonFunction.TogglePlay;
                case PowerMicButtonFunction.CustomLeft:     return MicrophoneDeviceButtonFunction.CustomLeft;
                case PowerMicButtonFunction.Select:         return MicrophoneDeviceButtonFunction.Select;
                case PowerMicButtonFunction.CustomRight:    return MicrophoneDeviceButtonFunction.CustomRight;
                case PowerMicButtonFunction.Scan:           return MicrophoneDeviceButtonFunction.Scan;
                default:
                    // Reachable only for a value outside the eleven cases, such as an integer cast
                    // to the enum. The exception goes back to the code that asked for the button
                    // notification.
                    throw new ArgumentOutOfRangeException(string.Format("Unknown buttonFunction: {0}", buttonFunction));
            }
        }
    }
}
