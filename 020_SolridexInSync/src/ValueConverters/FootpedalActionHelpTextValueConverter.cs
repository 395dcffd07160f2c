/*
 * Gives a one-sentence help text describing how a foot pedal action responds to a tap or a hold,
 * for display beside the action. A null value gives null. Each named FootPedalAction case has its
 * own fixed text, and any other value of the enum falls back to its name from ToString. If the
 * cast from object throws, the bare catch swallows the exception and null is returned, so a
 * wrong-typed binding shows nothing instead of failing. ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Solridex.InSync.Subsystems.Preferences;

namespace Solridex.InSync.ValueConverters
{
    public class FootpedalActionHelpTextValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            else
            {

                try
                {
                    // Unboxing to the enum is the step that can throw here; a value of an
                    // incompatible type lands in the catch.
                    FootPedalAction footpedalActionValue = (FootPedalAction)value;

                    switch (footpedalActionValue)
                    {
                        // FootpedalActionNameValueConverter covers the same set of actions with
                        // short labels. An action that has a case in only one of the two
                        // converters falls to that converter's default and shows its raw enum
                        // name.
                        case FootPedalAction.CompleteOrNewDictation:
                            return "Tap to start a new dictation, tap again to complete the dictation.";

                        case FootPedalAction.CompleteDictation:
                            return "Tap to complete the current dictation.";

                        case FootPedalAction.Forward:
                            return "Tap to skip forward, hold to continue fast forwarding.";

                        case FootPedalAction.JumpToStart:
                            return "Tap to jump to the start of the dictation.";

                        case FootPedalAction.JumpToEnd:
                            return "Tap to jump to the end of the dictation.";

                        case FootPedalAction.NewDictation:
                            return "Tap to start a new dictation.";

                        case FootPedalAction.HoldPlay:
                            return "Hold down to play, let go to pause.";

                        case FootPedalAction.TogglePlay:
                            return "Tap to play, tap again to pause.";

                        case FootPedalAction.HoldRecord:
                            return "Hold down to record, let go to pause.";

                        case FootPedalAction.ToggleRecord:
                            return "Tap to record, tap again to pause.";

                        case FootPedalAction.Rewind:
                            return "Tap to skip backward, hold to continue rewinding.";

                        case FootPedalAction.ToggleStat:
                            return "Tap to toggle stat.";

                        case FootPedalAction.TogglePlayHoldRewind:
                            return "Tap to play, tap again to pause. Hold down to rewind.";
                        // Values with no case here show their enum name as the help text.
                        default:
                            return footpedalActionValue.ToString();
                    }
                }
                catch
                {
                    return null;
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
