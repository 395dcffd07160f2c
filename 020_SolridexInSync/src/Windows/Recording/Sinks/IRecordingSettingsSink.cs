/*
 * Callbacks that receive the recording settings view model when the settings are applied or
 * cancelled.
 */
namespace Solridex.InSync.Windows.Recording.Sinks
{
    public interface IRecordingSettingsSink
    {
        void OnApplyRecordingSettings(Windows.Recording.ViewModels.RecordingSettingsViewModel recordingSettings);
        void OnCancelRecordingSettings(Windows.Recording.ViewModels.RecordingSettingsViewModel recordingSettings);
    }
}
