/*
 * Declares synchronous notifications, one for each preference area, each carrying the changed
 * settings: encryption, PACS communication, favorites, recording, security and microphone.
 */
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Subsystems.Preferences
{
    public interface IPreferencesListenerSink
    {
        void OnEncryptionPreferencesChanged(bool useEncryption);
        void OnPACSCommunicationPreferencesChanged(PACSSettings pacsSettings);
        void OnFavoritesChanged(Operation.Operation operation);
        void OnRecordingPreferencesChanged(RecordingPreferencesViewModel recordingPreferences);
        void OnSecurityPreferencesChanged(bool enableSaveDictation);
        /// <summary>
        /// Both microphone setting objects arrive in one call, so a listener sees them change
        /// together.
        /// </summary>
        void OnMicrophoneSettingsChanged(PowerMicSettings powerMicSettings, MicrophoneSettings microphoneSettings);
    }
}
