/*
 * Option page kinds, numbered in declared order from WorkstationSettings as 0 to
 * MyAccountInformation as 10.
 */
namespace Solridex.InSync.Subsystems.Home
{
    public enum OptionTypes : int
    {
        WorkstationSettings = 0,
        WorkstationDefaults,
        RecordingSettings,
        PACS,
        SecuritySettings,
        MyFavorites,
        PowerMicSettings,
        RecMicSettings,
        SpeechMikeSettings,
        FootPedalSettings,
        MyAccountInformation
    }
}
