/*
 * Maps each OptionTypes value to its fixed English caption, returning an empty string for any
 * value without a case, including an undefined integer cast to the enum.
 */
namespace Solridex.InSync.Subsystems.Home
{
    public static class OptionTypesExtensions
    {
        public static string ToDisplayText(this OptionTypes option)
        {
            switch (option)
            {
                case OptionTypes.WorkstationDefaults:
                    return "Workstation Defaults";
                case OptionTypes.WorkstationSettings:
                    return "Workstation Settings";
                case OptionTypes.RecordingSettings:
                    return "Recording Settings";
                case OptionTypes.PACS:
                    return "PACS";
                case OptionTypes.SecuritySettings:
                    return "Security and File Name Options";
                case OptionTypes.MyFavorites:
                    return "My Favorites";
                case OptionTypes.PowerMicSettings:
                    return "PowerMic Settings";
                case OptionTypes.RecMicSettings:
                    return "RecMic Settings";
                case OptionTypes.SpeechMikeSettings:
                    return "SpeechMike Settings";
                case OptionTypes.FootPedalSettings:
                    return "Foot Pedal Settings";
                case OptionTypes.MyAccountInformation:
                    return "My Account Information";
                // Unmapped values produce an empty string rather than an exception, so an enum
                // member with no case here shows a blank caption.
                default:
                    return string.Empty;
            }
        }
    }
}
