/*
 * Turns a FootPedalAction into the short label shown for it, such as "Play (Hold)" for HoldPlay or
 * "Play (Toggle)" for TogglePlay. The value is unboxed directly, with no null check or catch as in
 * the help-text converter, so a null or incompatible value throws out of Convert. ConvertBack
 * throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Solridex.InSync.Subsystems.Preferences;

namespace Solridex.InSync.ValueConverters
{
    public class FootpedalActionNameValueConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing null throws NullReferenceException, and a value of an incompatible type
            // throws InvalidCastException.
            FootPedalAction footpedalActionValue= (FootPedalAction)value;

            switch (footpedalActionValue)
            {
                case FootPedalAction.CompleteDictation:
                    return "Complete dictation";

                case FootPedalAction.CompleteOrNewDictation:
                    return "Start or complete dictation";

                case FootPedalAction.Forward:
                    return "Fast-forward";

                case FootPedalAction.JumpToStart:
                    return "Jump to start";

                case FootPedalAction.JumpToEnd:
                    return "Jump to end";

                case FootPedalAction.NewDictation:
                    return "New dictation";

                case FootPedalAction.HoldPlay:
                    return "Play (Hold)";

                case FootPedalAction.TogglePlay:
                    return "Play (Toggle)";

                case FootPedalAction.HoldRecord:
                    return "Record (Hold)";

                case FootPedalAction.ToggleRecord:
                    return "Record (Toggle)";

                case FootPedalAction.Rewind:
                    return "Rewind";

                case FootPedalAction.ToggleStat:
                    return "Stat (Toggle)";

                case FootPedalAction.TogglePlayHoldRewind:
                    return "Play and Rewind";
                // Values with no case here show their enum member name unchanged.
                default:
                    return footpedalActionValue.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
