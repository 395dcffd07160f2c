/*
 * Runs the lifecycle of a recorded dictation inside the partial App class: placing it on hold,
 * completing it for upload, deleting it, and loading and filtering the schedule that lists
 * dictations. The hold, complete and delete paths share one pattern. Each marks the controller as
 * switching dictation, stops audio, changes packages and cache, then deactivates the dictation
 * through the job subsystem, and clears the switching flag in finally. Every package write goes
 * through SaveDeviceUploadPackageAsync, which writes an encrypted package to a temp file and moves
 * it into place with a hash check, restoring any earlier package on failure. Private helpers throw
 * on failure; the public entry points catch, trace, track analytics and show a message box.
 */
using Solridex.DataFlow;
using Solridex.Encryption;
using Solridex.InSync;
using Solridex.InSync.Common;
using Solridex.InSync.Devices;
using Solridex.InSync.Packages;
using Solridex.InSync.Properties;
using Solridex.InSync.Recording;
using Solridex.InSync.Subsystems.Analytics;
using Solridex.InSync.Subsystems.AudioCues;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.DeviceManagement;
using Solridex.InSync.Subsystems.FootPedals;
using Solridex.InSync.Subsystems.Job;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.Subsystems.Network;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.PACS;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.SystemTrayManagement;
using Solridex.InSync.Subsystems.Tickets;
using Solridex.InSync.Subsystems.Versions;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.UploadManagement;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.InSync.Windows.Recording;
using Solridex.InSync.Windows.Recording.ViewModels;
using Solridex.ShadowSync.Model;
using Solridex.Veracode.Cleansers;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;


namespace Solridex.InSync
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : IArchiveManagementSink, ICacheManagementSink, IDeviceManagementSink, IAudioPlayerSubsystemListenerSink, IFootPedalSubsystemSink, IHomeControllerSink,
                        IJobSubsystemListener, INetworkSubsystemListener, IOperationSubsystemSink, IPACSSubsystemListenerSink, IPreferencesListenerSink,
                        ISessionListenerSink, IUploadListenerSink, IUploadManagementSink, IMicrophoneManagementSubsystemListenerSink, IPreferencesSink,
                        ISystemTrayManagementSink, ITicketSubsystemSink, IVersionSubsystemSink, IWindowsHookSink
    {
        // if this method fails it throws an exception
        private async Task DeleteRecordedDictationAsync(RecordingControllerViewModel recordingController, RecordedDictationViewModel recordedDictation, Operation operation)
        {
            // Any failure propagates to the caller, but the finally below still clears
            // IsSwitchingDictation, so the controller is never left marked as switching.
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(DeleteRecordedDictationAsync));
            try
            {
                // Held for the whole stop, delete and deactivate sequence and released in finally,
                // whether or not a step throws.
                recordingController.IsSwitchingDictation = true;

                // Audio is stopped first, ahead of any file or cache change.
                await audioPlayerSubsystem.StopAudioAsync(operation);

                // Only an unfinished dictation has a package in the recording folder and a
                // recording-cache entry. A completed one was already moved to the upload folder
                // and uploading cache by CompleteRecordedDictationAsync, so it is only
                // deactivated.
                if (!recordedDictation.IsRecordingComplete)
                {
                    await DeleteRecordingPackageAsync(recordedDictation);
                    // Runs after the package and cache entry are gone, so the schedule no longer
                    // lists a dictation whose data has been removed.
                    RemoveDictationFromSchedule(recordingController, recordedDictation, operation);
                }

                // Deactivation runs for both unfinished and completed dictations.
                await jobSubsystem.DeactivateDictationAsync(operation);
            }
            finally
            {
                recordingController.IsSwitchingDictation = false;
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }


        // if this method fails it throws an exception
        private async Task HoldRecordedDictationAsync(RecordingControllerViewModel recordingController, RecordedDictationViewModel recordedDictation, Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(HoldRecordedDictationAsync));
            try
            {
                // Raised for the stop, save and deactivate steps and cleared in finally even when
                // one of them throws.
                recordingController.IsSwitchingDictation = true;

                await audioPlayerSubsystem.StopAudioAsync(operation);

                // Runs before the package is built, so any prompt change it commits comes before
                // the save. A true result is only traced, and the hold continues either way.
                if (await TryTriggerDictationPromptCommitAsync(recordedDictation, recordingController, operation))
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "PlaceDictationOnHoldAsync needed to synchronize prompt type");
                }

                // A completed dictation skips the save because its upload package already exists.
                // Only deactivation follows.
                if (!recordedDictation.IsRecordingComplete)
                {
                    // Reads the audio captured so far from the player after it was stopped above,
                    // so the saved package holds the recording up to this point.
                    var recordedFile = audioPlayerSubsystem.GetCurrentAudioFile(operation);

                    await SaveRecordingPackageAsync(recordedDictation, recordedFile);
                    // Re-applies the schedule filters after the save so the list reflects the
                    // saved dictation.
                    DoFilterSchedule(recordingController, operation);
                }

                // Reached only if the save succeeded; a throwing save leaves the dictation active.
                await jobSubsystem.DeactivateDictationAsync(operation);

            }
            finally
            {
                recordingController.IsSwitchingDictation = false;
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }


        /// <summary>
        /// Public entry point for the hold command. Any exception from the hold is caught here,
        /// traced, tracked and shown to the user, so callers never see it.
        /// </summary>
        public async Task PlaceDictationOnHoldAsync(RecordingControllerViewModel recordingController, Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(PlaceDictationOnHoldAsync));

            try
            {
                analyticsSubsystem.TrackEvent(AnalyticsEvents.Action,
                    AnalyticsPropertyKeys.CommandAction, AnalyticsLabels.HoldDictation);

                // The dictation is read from the recordingControllerViewModel field, not from the
                // recordingController parameter. With no current dictation nothing is held and the
                // selection is left as it is.
                RecordedDictationViewModel recordedDictation = recordingControllerViewModel.CurrentDictation;
                if (recordedDictation == null)
                    return;

                // current flow is the same for recording and recording complete scenarios
                await HoldRecordedDictationAsync(recordingController, recordedDictation, operation);
                // Clears the selection only after a successful hold. On failure the catch below
                // runs instead and the selection stays.
                recordingController.SelectedScheduleDictation = null;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"An error occurred during the recording process: {ex}");

                analyticsSubsystem.TrackException(ex);

                // The message is generic; the full exception goes only to the trace and analytics.
                DisplayMessage("An error occurred while placing the dictation on hold.",
                         "Hold Error", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }


        #region Save dictation

        // if this method fails it throws an exception
        private async Task SaveRecordingPackageAsync(RecordedDictationViewModel recordedDictation, WaveFile recordedFile)
        {
            // Writes or rewrites the in-progress package and recording-cache entry of an
            // unfinished dictation. FileName must be set and the dictation must not be complete,
            // or it throws before touching anything.
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(SaveRecordingPackageAsync));
            try
            {
                var recordedFilePath = recordedDictation.FileName;
                if (recordedFilePath == null)
                    throw new InvalidOperationException($"{nameof(recordedFilePath)} is null");

                if (recordedDictation.IsRecordingComplete)
                    throw new InvalidOperationException("Dictation is complete");

                // Set before the cache model is built from this view model and before any file
                // work. If a later step throws, the status stays Recording.
                recordedDictation.DictationStatus = DictationStatuses.Recording;

                var updateRecordingFolder = false;
                // A missing file means this is the first save of the dictation, which adds one to
                // the uncompleted count, so the counts are refreshed at the end. Rewriting an
                // existing package leaves the count unchanged.
                if (!File.Exists(recordedFilePath))
                {
                    // The existing package stays in place until the new one has been written.
                    updateRecordingFolder = true;
                }

                // Built with false, as in DeleteRecordingPackageAsync.
                // CompleteRecordedDictationAsync passes true once the dictation is marked
                // complete.
                var dictationInfo = ModelFactory.Create(recordedDictation, false);
                // Stamped with this workstation's identifier, the same value
                // SaveDeviceUploadPackageAsync writes into the package itself.
                dictationInfo.DeviceIdentifier = preferences.WorkstationIdentifier;

                // The package is written before the cache entry is updated. If the write throws,
                // the cache is untouched and still matches the earlier package.
                await SaveDeviceUploadPackageAsync(dictationInfo, recordedFile, recordedFilePath);
                cacheManagement.SaveRecordingDictation(dictationInfo);

                // Only the RecordingDictations cache is flushed, since no other cache changed
                // here.
                await cacheManagement.SaveToDiskAsync(CacheTypes.RecordingDictations);
                if (updateRecordingFolder)
                    UpdateRecordingCounts();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #endregion // Save dictation


        #region Complete dictation

        // if this method fails it throws an exception
        private async Task CompleteRecordedDictationAsync(RecordingControllerViewModel recordingController, RecordedDictationViewModel recordedDictation, Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(CompleteRecordedDictationAsync));
            try
            {
                // Covers every step below, including the early return on failed validation, and is
                // cleared in finally.
                recordingController.IsSwitchingDictation = true;

                await audioPlayerSubsystem.StopAudioAsync(operation);
                // Read after the stop so the file holds the complete recording.
                WaveFile recordedFile = audioPlayerSubsystem.GetCurrentAudioFile(operation);
                // These checks run after audio has already been stopped. A failing check throws
                // with nothing archived, written or deleted.
                if (recordedDictation.FileName == null)
                    throw new InvalidOperationException($"Recorded Dictation {nameof(recordedDictation.FileName)} is null");
                if (recordedDictation.IsRecordingComplete)
                    throw new InvalidOperationException("Recorded Dictation is Complete");

                if (recordedFile?.AudioStream == null)
                    throw new InvalidOperationException("No dictation data found.");

                // Commits a pending prompt value before the validation below, which reads
                // PromptText.
                if (await TryTriggerDictationPromptCommitAsync(recordedDictation, recordingController, operation))
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "CompleteRecordedDictationAsync needed to synchronize prompt type");
                }

                // With upload validation enabled, an empty prompt ends completion early. The user
                // is told, the method returns normally, and the dictation stays unfinished and
                // active. A null RecordingPreferences counts as validation disabled.
                if (string.IsNullOrEmpty(recordingController.PromptText) && recordingController.RecordingPreferences?.EnableUploadValidation == true)
                {
                    DisplayMessage($"Please add a value to the {recordingController.PromptLabel} field before completing the dictation.", 
                        "Dictation Validation Failed", MessageBoxImage.Information);
                    return;
                }

                // Swaps the workstation-default placeholder for a concrete location. For example,
                // if the workstation default location has client Id X and the user's client Id is
                // also X, that location is used. If the user's client is Y, either Id is missing,
                // or there is no workstation default, the user default location is used instead.
                if (recordedDictation.Location != null && recordedDictation.Location.Id == Uris.WorkstationDefault)
                {
                    var location = cacheManagement.GetWorkstationLocationDefault();
                    var isUserSiteLocation = false;
                    if (location != null)
                    {
                        var sitePath = location.Client?.Id;
                        if (sitePath != null)
                        {
                            var userSitePath = recordedDictation.User?.Client?.Id;
                            if (userSitePath != null && sitePath == userSitePath)
                                isUserSiteLocation = true;
                        }
                    }

                    recordedDictation.Location = isUserSiteLocation
                        ? location
                        : cacheManagement.GetLocation(Uris.UserDefault);
                }

                // For example, a FileName ending in "d1.pkg" gives "d1.pkg" here and an archive
                // name of "d1.WAV", since ChangeExtension replaces the last extension.
                var dictationFilename = Path.GetFileName(recordedDictation.FileName);
                var archiveFilename = Path.ChangeExtension(dictationFilename, ".WAV");

                // Move the dictation to the upload folder.
                var destinationFolder = Path.Combine(ApplicationDataPath, UploadFolder);
                // CreateDirectory does nothing if the folder already exists, so repeated
                // completions are fine.
                Directory.CreateDirectory(destinationFolder);

                // The upload package keeps the same file name as the recording package but sits in
                // the upload folder.
                var recordedFilePath = Path.Combine(destinationFolder, dictationFilename);

                // The raw audio is archived before any status change. If archiving throws, the
                // dictation is still unfinished and its recording package untouched.
                await archiveManagement.ArchiveDictationFileAsync(archiveFilename, recordedFile.AudioStream);

                // Both flags are set before the model is built, so the package and the
                // uploading-cache entry carry the completed status.
                recordedDictation.DictationStatus = DictationStatuses.RecordingComplete;
                recordedDictation.IsRecordingComplete = true;

                
                // Built with true for the completed state, unlike the false used for recording
                // saves.
                var dictationInfo = ModelFactory.Create(recordedDictation, true);
                dictationInfo.DeviceIdentifier = preferences.WorkstationIdentifier;
                // Save an encrypted version to the upload package
                await SaveDeviceUploadPackageAsync(dictationInfo, recordedFile, recordedFilePath);

                // Set after the package is written, so FilePath reaches the uploading-cache entry
                // but not the DictationInfo model built inside the package.
                dictationInfo.FilePath = recordedFilePath;

                // Save the new Uploading dictation into the cache. Then remove the old recordingDictation
                cacheManagement.SaveUploadingDictation(dictationInfo);

                // The uploading cache is persisted before the recording package is deleted, so a
                // failure between the two steps leaves both copies rather than neither.
                await cacheManagement.SaveToDiskAsync(CacheTypes.UploadingDictations);
                // Delete the old package from the recording folder.
                await DeleteRecordingPackageAsync(recordedDictation);

                // From here on the view model refers to the upload-folder package.
                recordedDictation.FileName = recordedFilePath;
                audioCuesSubsystem.PlayRecordingCompleteCue();

                await jobSubsystem.DeactivateDictationAsync(operation);

                // Uploads start last, after the uploading entry is on disk and the dictation is
                // deactivated.
                uploadManagement.InitiateUploads();
            }
            finally
            {
                recordingController.IsSwitchingDictation = false;
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #endregion


        #region Delete dictation

        // if this method fails it throws an exception
        private async Task DeleteRecordingPackageAsync(RecordedDictationViewModel recordedDictation)
        {
            // A null FileName throws before any file or cache change.
            var recordedFilePath = recordedDictation.FileName;
            if (recordedFilePath == null)
                throw new InvalidOperationException("filename is null"); // This indicates caller error.

            // A missing file is not an error; the cache entry is still removed and the counts
            // refreshed.
            if (File.Exists(recordedFilePath))
            {
                File.Delete(recordedFilePath);
            }

            // The cache entry to remove is identified by a model built from the view model with
            // false, matching how SaveRecordingPackageAsync stored it.
            cacheManagement.DeleteRecordingDictation(ModelFactory.Create(recordedDictation, false));

            await cacheManagement.SaveToDiskAsync(CacheTypes.RecordingDictations);
            // Called on every delete, unlike the save path, which refreshes only when a new
            // package appears.
            UpdateRecordingCounts();
        }

        #endregion // Delete dictation


        #region Recording Refresh

        /// <summary>
        /// Counts the current user's unfinished recording dictations in the cache and pushes the
        /// number into both the home and recording view models. With no session the count is 0.
        /// Errors are only traced, so callers never see a failure here.
        /// </summary>
        private void UpdateRecordingCounts()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(UpdateRecordingCounts));
            try
            {
                var currentSession = sessionSubsystem.GetCurrentSession();
                var recordingDictations = (currentSession != null) ? cacheManagement.FindRecordingDictations(currentSession.User, true).Count() : 0;

                homeViewModel.UncompletedDictations = recordingDictations;
                recordingControllerViewModel.UncompletedDictations = recordingDictations;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Error {nameof(UpdateRecordingCounts)}: {ex}");
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #endregion //Recording Refresh

        // if this method fails it throws an exception
        private async Task SaveDeviceUploadPackageAsync(InSyncDictationInfo dictationInfo, WaveFile recordedFile, string recordedFilePath)
        {


            // create a new temp package
            string tempPackageName =
                Path.Combine(TempFolderPath,
                    FileOperations.GetRandomFileName(Path.GetExtension(recordedFilePath)));

            // seek the recorded audio to the beginning
            recordedFile?.AudioStream?.Seek(0, SeekOrigin.Begin);

            // The package is first written to a random file in TempFolderPath with the same
            // extension as recordedFilePath. The audio stream is rewound to 0 so the whole
            // recording is written whatever its current position, and a null recordedFile or
            // stream passes null audio to the writer.
            byte[] hash;

            // write the package information to a temp file
            using (var crypto = PackageFiles.CreateCryptoProvider(deviceUploadEncryptionSink, recordedFilePath))
            {
        

                // The crypto provider is created for the final recordedFilePath, not the temp
                // name. The package holds the workstation id, patient, internal-recording flag,
                // the dictation model and one entry per order.
                await PackageFiles.SaveDeviceUploadPackageAsync(new DeviceUploadPackage
                {
                    DeviceIdentifier = preferences.WorkstationIdentifier,

                    PatientUri = dictationInfo.PatientID,

                    IsInternalRecording = dictationInfo.IsInternalRecording,

                    DictationInfo = ModelFactory.Create(dictationInfo),
                    OrderInfo = new List<PatientOrder>(dictationInfo.Orders.Select(i => ModelFactory.CreateOrder(i))),

                    DictationAudioType = "AUDIO/X-WAV"
                }, recordedFile?.AudioStream, tempPackageName, crypto);

                // Hashed inside the using block, after the package is fully written to the temp
                // file. The hash is then passed to the move for verification.
                hash = PackageFiles.ComputeFileHash(tempPackageName, hashAlgorithm);
            }
            
            // keep the old package aside until the updated one has been moved in
            string previousPackageName = tempPackageName + ".previous";
            // An existing package is renamed aside next to the temp file, which frees
            // recordedFilePath for the move while keeping the old bytes for a restore.
            if (File.Exists(recordedFilePath))
                File.Move(recordedFilePath, previousPackageName);

            // move the updated package with checksum to the new package path
            try
            {
                // The move checks the moved file against the hash computed above, so a corrupted
                // copy fails here and takes the cleanup path.
                await PackageFiles.MoveFileWithChecksumAsync(tempPackageName, recordedFilePath, hashAlgorithm, hash);
            }
            catch
            {
                // clean up any failures
                if (File.Exists(recordedFilePath))
                    File.Delete(recordedFilePath);
                if (File.Exists(tempPackageName))
                    File.Delete(tempPackageName);
                if (File.Exists(previousPackageName))
                    File.Move(previousPackageName, recordedFilePath);

                // The destination and the temp file have been removed before rethrowing, so a
                // failed save leaves only the old package, if there was one, at recordedFilePath.
                throw;
            }

            // Only after a verified move is the earlier package discarded. When none existed,
            // there is nothing to delete.
            if (File.Exists(previousPackageName))
                File.Delete(previousPackageName);

        }

        #region Display Schedule


        /// <summary>
        /// Public entry point that replaces ScheduleDictations and refreshes the filtered list.
        /// Cancellation is traced only; any other error is traced, tracked and shown.
        /// </summary>
        public async Task LoadScheduleAsync(RecordingControllerViewModel recordingController, UserSessionViewModel currentSession, Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(LoadScheduleAsync));
            try
            {
                // The active dictation is suspended before the schedule it belongs to is replaced.
                await SuspendActiveDictationAsync(recordingController, operation);

                // The wrapped token is disposed when loading ends, whether it completes, fails or
                // is cancelled.
                using (var wrappedCancellationToken = CreateWrappedScheduleCancellationToken())
                {
                    // Cleared in the inner finally, so a cancelled or failed load does not leave
                    // the schedule marked as updating.
                    recordingController.IsUpdatingSchedule = true;

                    try
                    {
                        List<RecordedDictationViewModel> recordedDictations;
                        // The on-hold view is built only from the local recording cache for the
                        // user. The dated view is fetched for CurrentScheduleDate and can be
                        // cancelled through the wrapped token.
                        if (recordingController.IsOnHoldScheduleView)
                        {
                            var user = currentSession.User;
                            // A missing hidden list is treated as empty, so no dictation is
                            // hidden.
                            var hiddenAppointments = preferences.GetHiddenAppointments(user.Id) ??
                                                     new List<Uri>();

                            var dictations = cacheManagement.FindRecordingDictations(user, true);

                            recordedDictations = new List<RecordedDictationViewModel>();
                            foreach (var dictation in dictations)
                            {
                                // Patient and appointment are looked up only when the dictation
                                // refers to one; otherwise null is passed on.
                                var currentPatient = (dictation.PatientID != null)
                                    ? cacheManagement.GetPatient(dictation.PatientID)
                                    : null;
                                var currentAppointment = (dictation.Appointment != null)
                                    ? cacheManagement.GetAppointment(dictation.Appointment)
                                    : null;
                                var currentOrders = ViewModelFactory.Create<InSyncOrderInfo, OrderViewModel>(
                                    dictation.Orders, ViewModelFactory.CreateOrder);

                                // Hidden only when the appointment resolved with an Id that is in
                                // the hidden list and IsPrimary is true. For example, a
                                // non-primary dictation on a hidden appointment, or one with a
                                // null IsPrimary, stays visible.
                                var isHidden = hiddenAppointments.Any(i =>
                                    currentAppointment?.Id != null && i == currentAppointment.Id &&
                                    (dictation.IsPrimary ?? false));

                                var recordedDictation = ViewModelFactory.CreateRecordedDictation(dictation, currentPatient,
                                    currentAppointment, currentOrders, isHidden, cacheManagement);

                                recordedDictations.Add(recordedDictation);
                            }
                        }
                        else
                        {
                            recordedDictations = await GetScheduleDictationsAsync(currentSession, recordingController.CurrentScheduleDate, operation, wrappedCancellationToken.CancellationToken);
                        }
                        // A fresh collection replaces the old one, and the filters are applied to
                        // it straight away.
                        recordingController.ScheduleDictations = new ObservableCollection<RecordedDictationViewModel>(recordedDictations);
                        DoFilterSchedule(recordingController, operation);
                    }
                    finally
                    {
                        recordingController.IsUpdatingSchedule = false;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // A cancelled load shows no message and leaves the previous collections in place.
                traceSource.TraceEvent(TraceEventType.Information, 0, "Schedule Update Canceled");
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(LoadScheduleAsync), ex);

                analyticsSubsystem.TrackException(ex);

                DisplayMessage("An error occurred while loading the schedule.",
                    "Display Error", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Rebuilds FilteredScheduleDictations from ScheduleDictations using the user's
        /// preferences. Errors are caught, traced, tracked and shown, so callers never see them.
        /// </summary>
        private void DoFilterSchedule(RecordingControllerViewModel viewModel, Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(DoFilterSchedule));
            try
            {
                // With no schedule loaded, the filtered list is cleared too.
                if (viewModel.ScheduleDictations == null)
                {
                    viewModel.FilteredScheduleDictations = null;
                    return;
                }

                // The on-hold view shows every loaded dictation, with no preference filters.
                if (viewModel.IsOnHoldScheduleView)
                {
                    viewModel.FilteredScheduleDictations = viewModel.ScheduleDictations;
                    return;
                }

                var showHiddenAppointments = preferences.ShowHiddenAppointments;
                // With no session, user or resource list, the list is empty, and only dictations
                // without a schedule resource pass the filter below.
                var userResourceList = viewModel.CurrentSession?.User?.AvailableResources != null
                    ? viewModel.CurrentSession.User.AvailableResources.Select(i => i.Id).ToList()
                    : new List<Uri>();

                // initially filtered for the following:
                // 1) show 'No Work' (Recording) dictations
                // 2) dictation is not hidden
                // 3) dictation status type is enabled
                // 4) dictation resource is enabled
                // also included here
                // 5) 'AppointmentDefault' (None) case
                var filteredAppointments = viewModel.ScheduleDictations
                    .Select(s => new { s, statusType = s.DictationStatusType })
                    .Select(a => new { amp = a, resourceId = a.s.Appointment?.ScheduleResource?.Id })
                    .Select(amp => new { ams = amp, isHidden = amp.amp.s.IsHidden })
                    .Where(ams => ams.ams.amp.statusType == DictationStatusTypes.None
                                  || ams.ams.amp.statusType == DictationStatusTypes.Recording
                                  || (preferences.GetScheduleDictationStatusType(ams.ams.amp.statusType) ?? true))
                    .Where(ams => ams.ams.resourceId == null
                                  || (userResourceList.Any(i => ams.ams.resourceId == i) &&
                                      (preferences.GetScheduleResource(ams.ams.resourceId) ?? true)))
                    .Where(ams => !ams.isHidden | showHiddenAppointments)
                    .Select(ams => ams.ams.amp.s);

                // The query is deferred and runs when the collection is built here. A status type
                // of None or Recording always passes; any other passes unless its preference is
                // explicitly false, since an unset preference counts as enabled. A resource must
                // be in the user's list and not disabled. For example, a dictation on resource R
                // passes only if R is one of the user's resources, and a hidden one passes only
                // when hidden appointments are shown.
                viewModel.FilteredScheduleDictations =
                    new ObservableCollection<RecordedDictationViewModel>(filteredAppointments);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while searching appointments: {0}", ex);

                analyticsSubsystem.TrackException(ex);

                DisplayMessage("An error occurred while displaying the schedule.",
                    "Schedule Error", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }


        /// <summary>
        /// Public entry point that flips the hidden flag of the current dictation. It persists the
        /// flag per user only when the dictation has an appointment, then refilters.
        /// </summary>
        public async Task ToggleAppointmentHiddenStatusAsync(RecordingControllerViewModel viewModel, Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(ToggleAppointmentHiddenStatusAsync));
            try
            {
                var selection = viewModel.CurrentDictation;
                if (selection == null)
                    return;

                // The view model is flipped before the appointment check. With no appointment Id,
                // the change is not persisted and the list is not refiltered.
                var isHidden = !selection.IsHidden;
                selection.IsHidden = isHidden;

                var appointmentId = selection.Appointment?.Id;
                if (appointmentId == null)
                    return;

                // Stored per user and appointment, which is the list LoadScheduleAsync reads back
                // for the on-hold view.
                preferences.UpdateHiddenAppointment(viewModel.CurrentSession.UserId, appointmentId, isHidden);
                // Hiding also goes through DeleteRecordedDictationAsync, which deletes an
                // unfinished recording's package and cache entry and deactivates the dictation.
                // Unhiding restores nothing.
                if (isHidden) // The appointment just got hidden
                    await DeleteRecordedDictationAsync(viewModel, selection, operation);

                // Refiltered after the change so the entry disappears or reappears according to
                // ShowHiddenAppointments.
                DoFilterSchedule(viewModel, operation);
            }
            catch (Exception ex)
            {
                // Errors here are traced and shown but, unlike the other entry points, not tracked
                // in analytics.
                traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(ToggleAppointmentHiddenStatusAsync), ex);
                DisplayMessage("Unable to change appointment status.", 
                    "Update Error", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #endregion //Display Schedule

        /// <summary>
        /// Decides what happens to the current dictation before it is left: hold, delete or ask the
        /// user. Exceptions from these steps propagate to the caller.
        /// </summary>
        private async Task UnfinishedDictationRequestAsync(RecordingControllerViewModel recordingController, string requestString, bool placeUnchangedOnHold, bool shouldDisplayCancelCommand, string cancelCommandTitle, string cancelCommandDescription, Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(UnfinishedDictationRequestAsync));

            try
            {
                await audioPlayerSubsystem.StopAudioAsync(operation);

                // The current dictation, HasData and HasChanged come from the
                // recordingControllerViewModel field, while the recordingController parameter is
                // passed on to the helpers.
                var recordedDictation = recordingControllerViewModel.CurrentDictation;
                if (recordedDictation == null)
                    return;

                // A completed dictation is never deleted or asked about here; it is always put on
                // hold.
                if (recordedDictation.IsRecordingComplete)
                {
                    await HoldRecordedDictationAsync(recordingController, recordedDictation, operation);
                    return;
                }

                // An unfinished dictation with no recorded data is deleted without asking.
                if (!recordingControllerViewModel.HasData)
                {
                    await DeleteRecordedDictationAsync(recordingController, recordedDictation, operation);
                    return;
                }

                // When the caller allows it, an unchanged dictation with data is held silently
                // instead of asking.
                if (placeUnchangedOnHold && !recordingControllerViewModel.HasChanged)
                {
                    await HoldRecordedDictationAsync(recordingController, recordedDictation, operation);
                    return;
                }

                // Every remaining case, meaning unfinished dictations with data that changed or
                // must not be held silently, is left to the user's answer.
                await AskAboutUnfinishedRecordingAsync(recordingController, recordedDictation, requestString,
                    shouldDisplayCancelCommand, cancelCommandTitle, cancelCommandDescription, operation);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Public entry point for the delete command. It runs the unfinished-dictation decision and
        /// catches, traces, tracks and shows any error.
        /// </summary>
        public async Task DeleteDictationRequestAsync(RecordingControllerViewModel recordingController, Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(DeleteDictationRequestAsync));

            try
            {
                analyticsSubsystem.TrackEvent(AnalyticsEvents.Action,
                    AnalyticsPropertyKeys.CommandAction, AnalyticsLabels.DeleteDictation);

                // Passing false for placeUnchangedOnHold means a dictation with data always
                // reaches the prompt, even if unchanged, and no cancel command is offered.
                await UnfinishedDictationRequestAsync(recordingController, "This dictation is about to be deleted. Are you sure you want to do this?", false, false, null, null, operation);

                // The selection is cleared only when no current dictation remains after the
                // request, so declining at the prompt keeps it.
                if (recordingController.CurrentDictation == null)
                    recordingController.SelectedScheduleDictation = null;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"An error occurred during the recording process: {ex}");

                analyticsSubsystem.TrackException(ex);

                DisplayMessage($"An error occurred while deleting the dictation.",
                    "Delete Error", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
    }
}
