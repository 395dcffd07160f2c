/*
 * Declares the options page's actions: saving with an Operation, changing the options type,
 * deleting dictations, resetting hot keys, validating an audio cue as bool, custom file name text,
 * and a failure callback.
 */
using System;
using System.Threading.Tasks;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Sinks
{
    public interface IOptionsSink
    {
        Task OnSaveOptionsAsync(OptionsViewModel option, Operation operation);
        Task OnSelectedOptionsTypeChangedAsync(OptionsViewModel options);
        Task OnDeleteDictationsAsync();
        void OnResetHotKeys(RecordingPreferencesViewModel recordingPreferences);
        bool OnValidateAudioCue(string filename);
        void OnOptionsChangeFailed(Exception e);
        void OnGetCustomFileNameOptionText(SecuritySettingsViewModel securitySettings);
    }
}
