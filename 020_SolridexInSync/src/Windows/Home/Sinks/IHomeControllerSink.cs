/*
 * Declares the home window's actions in one contract: dictation log actions, saving, cancelling
 * and switching options, deleting dictations, resetting hot keys, checking audio cues, device
 * actions, favorites, removing logins and email updates. It repeats the signatures of
 * IDictationLogSink and IConnectedDevicesSink and most of IOptionsSink without inheriting them, so
 * each is edited separately. OnDeleteDictationsAsync here takes a HomeControllerViewModel, where
 * IOptionsSink's version takes none.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Sinks
{
    public interface IHomeControllerSink
    {
        Task OnSearchDictationsAsync(DictationLogViewModel dictationLog);
        void OnLoadDictationUsers(DictationLogViewModel dictationLog);
        void OnPrintDictations(DictationLogViewModel dictationLog);
        void OnUploadDictations(DictationLogViewModel dictationLog);
        void OnSendDictationToSupport(DictationLogViewModel dictationLog);
        Task OnSaveDictationAsync(DictationLogViewModel dictationLog);

        Task OnSaveOptionsAsync(OptionsViewModel options, Operation operation);
        Task OnCancelOptionsAsync(OptionsViewModel options);
        Task OnSelectedOptionsTypeChangedAsync(OptionsViewModel options);
        Task OnDeleteDictationsAsync(HomeControllerViewModel homeController);
        void OnOptionsChangeFailed(Exception e);
        void OnResetHotKeys(RecordingPreferencesViewModel recordingPreferences);
        /// <summary>
        /// The only member here that returns a result: it reports synchronously whether the given
        /// audio cue file name is accepted.
        /// </summary>
        bool OnValidateAudioCue(string filename);
        void OnGetCustomFileNameOptionText(SecuritySettingsViewModel securitySettings);
        Task OnUploadFilesAsync();
        Task OnRecordDictationAsync();
        void OnUpdateHomeFailed(Exception e);
        void OnGetUserFavorites(MyFavoritesViewModel myFavorites);
        Task OnConfigureDeviceAsync(DeviceViewModel device);
        void OnIgnoreDevice(DeviceViewModel device);
        void OnUnignoreDevice(DeviceViewModel device);
        void OnExploreDevice(DeviceViewModel device);
        void OnRemoveLogin(LoginCredentialsViewModel loginCredentials);
        void OnSaveDictationFailed(Exception e);
        void OnUpdateDictationLogFailed(Exception e);
        /// <summary>
        /// The two email calls are the only members here that take a cancellation token.
        /// </summary>
        Task OnUpdateEmailAsync(MyAccountInformationViewModel myAccountInformationViewModel, CancellationToken cancellationToken);
        Task OnUnverifiedEmailNotificationAsync(MyAccountInformationViewModel myAccountInformationViewModel, CancellationToken cancellationToken);
    }
}
