/*
 * Works out which application action, a MicrophoneButton value, a physical microphone button
 * should trigger, and gives display labels for device buttons. The public ToMicrophoneButton picks
 * a path by microphone type. It first tries the user's configured mapping and falls back through
 * the null-coalescing operator to hardwired per-type defaults. PowerMic settings are read from
 * fixed properties on PowerMicSettings, while RecMic and SpeechMike settings come from the
 * MicrophoneSettings mapping list, keyed by type, device id and button function. No fields are
 * shared, so each call is a lookup that depends only on its arguments.
 */
using Solridex.InSync.Microphones;
using Solridex.InSync.RecMic;
using Solridex.InSync.SpeechMike;
using Solridex.InSync.Subsystems.Preferences;
using System;
using System.Linq;

namespace Solridex.InSync.Subsystems.MicrophoneManagement
{
    public static class MicrophoneExtensions
    {
        #region Methods

        /// <summary>
        /// Entry point for translating a button press. A configured action always wins over the
        /// default. When the configured lookup yields null, the default table is used, so settings
        /// alone cannot map a button to no action unless the default for that button is also null.
        /// For example, a SpeechMike whose Record function has no mapping entry falls through to
        /// NewDictation, or to SlideDown on slide models.
        /// </summary>
        public static MicrophoneButton? ToMicrophoneButton(this MicrophoneDeviceButtonFunction buttonFunction, IMicrophone microphone, PowerMicSettings powerMicSettings, MicrophoneSettings microphoneSettings)
        {
            // The microphone argument is dereferenced here and in every later path, so it must not
            // be null; the settings arguments may be null.
            switch (microphone.MicrophoneType)
            {
                case MicrophoneType.PowerMic:
                    return buttonFunction.ToMicrophoneButton(powerMicSettings)
                        ?? buttonFunction.ToDefaultPowerMicMicrophoneButton(microphone);
                // RecMic and SpeechMike share the same list-based lookup. Overload resolution
                // picks the three-argument private overload from the IMicrophone and
                // MicrophoneSettings argument types.
                case MicrophoneType.RecMic:
                    return buttonFunction.ToMicrophoneButton(microphone, microphoneSettings)
                        ?? buttonFunction.ToDefaultRecMicMicrophoneButton(microphone);
                case MicrophoneType.SpeechMike:
                    return buttonFunction.ToMicrophoneButton(microphone, microphoneSettings)
                        ?? buttonFunction.ToDefaultSpeechMikeMicrophoneButton(microphone);

                // Unrecognised microphone types return null without consulting either settings
                // object or any default table.
                default:
                    return null;
            }
        }

        /// <summary>
        /// PowerMic lookup ties each function to one fixed settings property. If powerMicSettings
        /// is null, every case except Scan yields null, and the caller then uses the PowerMic
        /// defaults. For example, Custom1 returns whatever CustomLeftButton holds.
        /// </summary>
        private static MicrophoneButton? ToMicrophoneButton(this MicrophoneDeviceButtonFunction buttonFunction, PowerMicSettings powerMicSettings)
        {
            switch (buttonFunction)
            {
                case MicrophoneDeviceButtonFunction.TabBackward:
                    return powerMicSettings?.TabBackwardButton;

                case MicrophoneDeviceButtonFunction.Dictate:
                    return powerMicSettings?.DictateButton;

                case MicrophoneDeviceButtonFunction.TabForward:
                    return powerMicSettings?.TabForwardButton;

                case MicrophoneDeviceButtonFunction.Rewind:
                    return powerMicSettings?.RewindButton;

                case MicrophoneDeviceButtonFunction.FastFoward:
                    return powerMicSettings?.FastForwardButton;

                case MicrophoneDeviceButtonFunction.Play:
                    return powerMicSettings?.PlayButton;

                // Scan ignores the settings object and always returns Scan, so this function is
                // not configurable through PowerMicSettings.
                case MicrophoneDeviceButtonFunction.Scan:
                    return MicrophoneButton.Scan;

                case MicrophoneDeviceButtonFunction.Transcribe:
                    return powerMicSettings?.TranscribeButton;

                case MicrophoneDeviceButtonFunction.Select:
                    return powerMicSettings?.SelectButton;

                case MicrophoneDeviceButtonFunction.Custom1:
                    // The two custom functions map to the left and right custom button properties,
                    // in that order.
                    return powerMicSettings?.CustomLeftButton;

                case MicrophoneDeviceButtonFunction.Custom2:
                    return powerMicSettings?.CustomRightButton;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the Action of the first mapping entry that matches on all three of type, device
        /// id and function. When duplicates exist, the earlier entry wins. An entry with the same
        /// device id but a different MicrophoneType is skipped, which keeps RecMic and SpeechMike
        /// mappings apart. A null settings object, a null list or no match all give null.
        /// </summary>
        private static MicrophoneButton? ToMicrophoneButton(this MicrophoneDeviceButtonFunction buttonFunction, IMicrophone microphone, MicrophoneSettings microphoneSettings)
        {
            return microphoneSettings?.DeviceButtonMappings?.FirstOrDefault(i => i.MicrophoneType == microphone.MicrophoneType && i.DeviceId == microphone.Id && i.ButtonFunction == buttonFunction)?.Action;
        }

        /// <summary>
        /// Hardwired PowerMic defaults, used only when the configured lookup produced nothing.
        /// Every function listed here has a non-null default. Only values outside the switch fall
        /// to null.
        /// </summary>
        private static MicrophoneButton? ToDefaultPowerMicMicrophoneButton(this MicrophoneDeviceButtonFunction buttonFunction, IMicrophone microphone)
        {
            switch (buttonFunction)
            {
                case MicrophoneDeviceButtonFunction.TabBackward:
                    return MicrophoneButton.JumpToStart;

                case MicrophoneDeviceButtonFunction.Dictate:
                    // On slide-equipped devices, Dictate maps to SlideDown instead of
                    // NewDictation. Play below swaps to SlideUp the same way, so the two slide
                    // directions pair with dictate and play.
                    return microphone.HasSlideButton ? MicrophoneButton.SlideDown : MicrophoneButton.NewDictation;

                case MicrophoneDeviceButtonFunction.TabForward:
                    return MicrophoneButton.JumpToEnd;

                case MicrophoneDeviceButtonFunction.Rewind:
                    return MicrophoneButton.Rewind;

                case MicrophoneDeviceButtonFunction.FastFoward:
                    return MicrophoneButton.FastFoward;

                case MicrophoneDeviceButtonFunction.Play:
                    return microphone.HasSlideButton ? MicrophoneButton.SlideUp : MicrophoneButton.Play;

                case MicrophoneDeviceButtonFunction.Scan:
                    // Scan is also the default, so Scan resolves to Scan whether or not settings
                    // exist.
                    return MicrophoneButton.Scan;

                case MicrophoneDeviceButtonFunction.Transcribe:
                    return MicrophoneButton.Complete;

                case MicrophoneDeviceButtonFunction.Select:
                    return MicrophoneButton.Stat;

                case MicrophoneDeviceButtonFunction.Custom1:
                    return MicrophoneButton.RecordingWindow;

                case MicrophoneDeviceButtonFunction.Custom2:
                    return MicrophoneButton.RecordMode;

                default:
                    return null;
            }
        }

        /// <summary>
        /// The case labels cast SpeechMikeDeviceButton values to MicrophoneDeviceButtonFunction.
        /// This means buttonFunction is expected to carry the SpeechMike enum's underlying value
        /// here. C# rejects duplicate case constants, so every SpeechMike value listed has a
        /// distinct underlying number.
        /// </summary>
        private static MicrophoneButton? ToDefaultSpeechMikeMicrophoneButton(this MicrophoneDeviceButtonFunction buttonFunction, IMicrophone microphone)
        {
            switch (buttonFunction)
            {
                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.Backward:
                    return MicrophoneButton.Rewind;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.Forward:
                    return MicrophoneButton.FastFoward;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.Pause:
                    return MicrophoneButton.Stop;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.Play:
                    // Play and Record follow the same slide rule as the PowerMic defaults: SlideUp
                    // and SlideDown when HasSlideButton is true, otherwise Play and NewDictation.
                    return microphone.HasSlideButton ? MicrophoneButton.SlideUp : MicrophoneButton.Play;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.Record:
                    return microphone.HasSlideButton ? MicrophoneButton.SlideDown : MicrophoneButton.NewDictation;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.RecordMode:
                    return MicrophoneButton.RecordMode;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.Command:
                    return MicrophoneButton.Stat;

                // Keys that return null explicitly behave exactly like the default branch. Listing
                // them only records that they have no default action.
                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.FunctionK1:
                    return null;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.FunctionK2:
                    return MicrophoneButton.RecordingWindow;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.FunctionK3:
                    return null;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.FunctionK4:
                    return null;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.FunctionK5:
                    return null;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.FunctionK6:
                    // The function keys with defaults are spread across K2, K6, K7, K8, K9 and
                    // K10. Any key that should gain a default is changed in place here.
                    return MicrophoneButton.Complete;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.FunctionK7:
                    return MicrophoneButton.JumpToStart;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.FunctionK8:
                    return MicrophoneButton.NewDictation;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.FunctionK9:
                    return MicrophoneButton.JumpToEnd;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.FunctionK10:
                    return MicrophoneButton.Hold;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.FunctionK11:
                    return null;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.FunctionK12:
                    return null;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.FunctionK13:
                    return null;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.FunctionK14:
                    return null;

                case (MicrophoneDeviceButtonFunction)SpeechMikeDeviceButton.FunctionK15:
                    return null;

                default:
                    return null;
            }
        }

        /// <summary>
        /// RecMic defaults use the same casting pattern, with RecMicDeviceButton values, so each
        /// listed value must have a distinct underlying number. Several physical buttons share an
        /// action. Red and New both give NewDictation, except that Red gives SlideDown on slide
        /// devices. Rewind and Review both give Rewind.
        /// </summary>
        private static MicrophoneButton? ToDefaultRecMicMicrophoneButton(this MicrophoneDeviceButtonFunction buttonFunction, IMicrophone microphone)
        {
            switch (buttonFunction)
            {
                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Auto:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Center:
                    return MicrophoneButton.Complete;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.CentreRec:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Down:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.End:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.F1:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.F2:
                    return MicrophoneButton.RecordMode;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Forward:
                    return MicrophoneButton.FastFoward;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Play:
                    // Play and Red are the only RecMic buttons whose result depends on
                    // HasSlideButton.
                    return microphone.HasSlideButton ? MicrophoneButton.SlideUp : MicrophoneButton.Play;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Red:
                    return microphone.HasSlideButton ? MicrophoneButton.SlideDown : MicrophoneButton.NewDictation;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Rewind:
                    return MicrophoneButton.Rewind;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Select:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.F3:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Start:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Stop:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Up:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Custom1:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Custom2:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Custom3:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Custom4:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Custom5:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Custom6:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Left:
                    return MicrophoneButton.JumpToStart;

                // Left, Middle and Right map to JumpToStart, Stat and JumpToEnd, matching the
                // TabBackward, Select and TabForward defaults on PowerMic.
                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Middle:
                    return MicrophoneButton.Stat;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Right:
                    return MicrophoneButton.JumpToEnd;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Yellow:
                    return MicrophoneButton.Hold;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.CentreLeft:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.CentreRed:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.CentreRight:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Centre:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.New:
                    return MicrophoneButton.NewDictation;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Insert:
                    return null;

                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Review:
                    return MicrophoneButton.Rewind;

                // Command maps to Stop, which is the same action the SpeechMike Pause key gets.
                case (MicrophoneDeviceButtonFunction)RecMicDeviceButton.Command:
                    return MicrophoneButton.Stop;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Produces a fixed English label for a MicrophoneDeviceButton. Most labels insert spaces
        /// between words, so FastForward becomes "Fast Forward" and Function3 becomes "Function 3".
        /// EOL, Index and the single words are returned unchanged.
        /// </summary>
        public static string ToDisplayText(this MicrophoneDeviceButton button)
        {
            switch (button)
            {
                case MicrophoneDeviceButton.Command:
                    return "Command";

                case MicrophoneDeviceButton.CustomLeft:
                    return "Custom Left";

                case MicrophoneDeviceButton.CustomRight:
                    return "Custom Right";

                case MicrophoneDeviceButton.EOL:
                    return "EOL";

                case MicrophoneDeviceButton.FastForward:
                    return "Fast Forward";

                case MicrophoneDeviceButton.Function1:
                    return "Function 1";

                case MicrophoneDeviceButton.Function2:
                    return "Function 2";

                case MicrophoneDeviceButton.Function3:
                    return "Function 3";

                case MicrophoneDeviceButton.Function4:
                    return "Function 4";

                case MicrophoneDeviceButton.Function5:
                    return "Function 5";

                case MicrophoneDeviceButton.Function6:
                    return "Function 6";

                case MicrophoneDeviceButton.Function7:
                    return "Function 7";

                case MicrophoneDeviceButton.Function8:
                    return "Function 8";

                case MicrophoneDeviceButton.Index:
                    return "Index";

                case MicrophoneDeviceButton.Insert:
                    return "Insert";

                case MicrophoneDeviceButton.Instruction:
                    return "Instruction";

                case MicrophoneDeviceButton.New:
                    return "New";

                case MicrophoneDeviceButton.Play:
                    return "Play";

                case MicrophoneDeviceButton.Record:
                    return "Record";

                case MicrophoneDeviceButton.Rewind:
                    return "Rewind";

                case MicrophoneDeviceButton.Review:
                    return "Review";

                case MicrophoneDeviceButton.Scan:
                    return "Scan";

                case MicrophoneDeviceButton.Select:
                    return "Select";

                case MicrophoneDeviceButton.Stop:
                    return "Stop";

                case MicrophoneDeviceButton.TabBackward:
                    return "Tab Backward";

                case MicrophoneDeviceButton.TabForward:
                    return "Tab Forward";

                case MicrophoneDeviceButton.Transcribe:
                    return "Transcribe";

                // Any button without a label, including values added to the enum later, yields
                // null. Callers that display the result have to handle a missing label.
                default:
                    return null;
            }
        }

        #endregion Methods
    }
}
