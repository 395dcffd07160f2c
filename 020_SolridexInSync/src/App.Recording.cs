/*
 * Fills the recording screen from stored data and saves the options back to the preferences. The
 * document type and location lists, the favourites and the defaults come from the user's view
 * model and the preferences. The prompt label and length come from the default document type and
 * the client's labels. A day's schedule joins the server appointments with the cached recording,
 * uploading and archived dictations, then refreshes the archived ones from the server. The partial
 * class also switches between the compact and full recording windows and checks whether a
 * recording window may close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Solridex.InSync.Common;
using Solridex.InSync.Subsystems.Database.Entities;
using Solridex.InSync.Subsystems.Home;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.InSync.Windows.Recording.ViewModels;

namespace Solridex.InSync
{
    /// <summary>
    /// The recording screen's prompt, lists, schedule and views, and the saving of the options.
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// The longest text the prompt takes for its type. A prompt without a type takes a
        /// patient ID.
        /// </summary>
        private int GetPromptTextLength(DocumentTypePromptType promptType)
        {
            // Keeps the same cases as GetPromptTypeLabel. Any type other than AccountNumber or
            // OrderNumber, PatientID included, takes the patient code length, so a new enum value
            // would get that length until a case is added here.
            switch (promptType)
            {
                case DocumentTypePromptType.AccountNumber:
                    return FieldLengths.ACCOUNT_NUMBER_MAX_LENGTH;
                case DocumentTypePromptType.OrderNumber:
                    return FieldLengths.ORDER_NUMBER_MAX_LENGTH;
                default:
                    return FieldLengths.PATIENT_CODE_MAX_LENGTH;
            }
        }

        /// <summary>
        /// The client's name for the prompt's field, or the built-in one when the client has none
        /// or there are no labels.
        /// </summary>
        private string GetPromptTypeLabel(DocumentTypePromptType promptType, Labels labels)
        {
            switch (promptType)
            {
                case DocumentTypePromptType.AccountNumber:
                    // A null labels object and a null field both give the built-in name. The ??
                    // operator only tests for null, so an empty string stored for the client is
                    // kept and shown as an empty label.
                    return labels?.AccountNumber ?? "Account Number";
                case DocumentTypePromptType.OrderNumber:
                    return labels?.OrderNumber ?? "Order";
                default:
                    return labels?.PatientId ?? "ID";
            }
        }

        /// <summary>
        /// Fills the document type and location lists of the recording screen for the user, the
        /// favourites among them, and the user's defaults. As in the options, an item counts as a
        /// favourite unless it is stored as not one.
        /// </summary>
        private void PopulateUserLists(RecordingControllerViewModel recordingController, UserViewModel user, Operation operation)
        {
            // Favourites and defaults are stored per user ID. The session's user ID wins, and the
            // passed user is used only when there is no session.
            var userId = recordingController.CurrentSession?.UserId ?? user.Id;

            var availableDocumentTypes = user.AvailableDocumentTypes ?? new ObservableCollection<DocumentTypeViewModel>();
            // When no favourites are stored, the empty sequence makes every available document
            // type a favourite under the rule below.
            var userFavoriteDocumentTypes = this.preferences.GetFavoriteDocumentTypes(userId) ?? Enumerable.Empty<UserFavorite>();
            // OrderBy builds a sorted copy, so the view model gets its own collection and the
            // order of the user's collection is left as it was.
            recordingController.AvailableDocumentTypes = new ObservableCollection<DocumentTypeViewModel>(availableDocumentTypes.OrderBy(i => i.Name));
            // Example: stored entries A=true and B=false, with A, B and C available, give
            // favourites A and C. C has no entry, so FirstOrDefault yields null, and null != false
            // is true. Entries with a null FavoriteId never match.
            recordingController.FavoriteDocumentTypes = new ObservableCollection<DocumentTypeViewModel>(recordingController.AvailableDocumentTypes
                .Where(i => userFavoriteDocumentTypes.FirstOrDefault(j => j.FavoriteId != null && j.FavoriteId == i.Id)?.IsFavorite != false));
            // The shown list is one of the two collections itself, not a copy, chosen by the
            // display flag as it stands at this call.
            recordingController.DocumentTypeList = recordingController.DisplayFavoriteDocumentTypes ? recordingController.FavoriteDocumentTypes : recordingController.AvailableDocumentTypes;

            var availableLocations = user.AvailableLocations ?? new ObservableCollection<LocationViewModel>();
            var userFavoriteLocations = this.preferences.GetFavoriteLocations(userId) ?? Enumerable.Empty<UserFavorite>();
            recordingController.AvailableLocations = new ObservableCollection<LocationViewModel>(availableLocations.OrderBy(i => i.Name));
            recordingController.FavoriteLocations = new ObservableCollection<LocationViewModel>(recordingController.AvailableLocations
                .Where(i => userFavoriteLocations.FirstOrDefault(j => j.FavoriteId != null && j.FavoriteId == i.Id)?.IsFavorite != false));
            recordingController.LocationsList = recordingController.DisplayFavoriteLocations ? recordingController.FavoriteLocations : recordingController.AvailableLocations;

            // A stored default the user can no longer use gives the user default.
            var defaultDocumentTypeId = this.preferences.GetDefaultDocumentType(userId);
            // The Id != null test keeps a missing stored default, which would be null, from
            // matching an item whose Id is also null.
            recordingController.DefaultDocumentType = recordingController.AvailableDocumentTypes.FirstOrDefault(i => i.Id != null && i.Id == defaultDocumentTypeId)
                ?? this.cacheManagement.GetDocumentType(Uris.UserDefault);
            var defaultLocationId = this.preferences.GetDefaultLocation(userId);
            recordingController.DefaultLocation = recordingController.AvailableLocations.FirstOrDefault(i => i.Id != null && i.Id == defaultLocationId)
                ?? this.cacheManagement.GetLocation(Uris.UserDefault);
        }

        /// <summary>
        /// The prompt before a dictation is open follows the default document type, named with the
        /// labels of the session's client.
        /// </summary>
        private void SetDefaultPromptForUserSession(RecordingControllerViewModel recordingController)
        {
            // With no default document type the prompt is the patient ID one.
            var promptType = recordingController.DefaultDocumentType?.PromptType ?? DocumentTypePromptType.PatientID;
            Labels labels = null;
            var session = recordingController.CurrentSession;
            if (session != null)
            {
                // Labels stay null when there is no session or no client. GetPromptTypeLabel then
                // falls back to its built-in names.
                var client = this.databaseSubsystem.GetClient(session);
                if (client != null)
                {
                    this.databaseSubsystem.TryGetLabelsForClient(client.Id, out labels);
                }
            }

            // The label and the length come from the same prompt type, so they always describe the
            // same field.
            recordingController.PromptLabel = this.GetPromptTypeLabel(promptType, labels);
            recordingController.PromptTextLength = this.GetPromptTextLength(promptType);
        }

        /// <summary>
        /// Text typed into the prompt but not yet applied to the current dictation is stored on it
        /// before the dictation is put aside. True when the dictation had to be changed.
        /// </summary>
        private Task<bool> TryTriggerDictationPromptCommitAsync(RecordedDictationViewModel recordedDictation, RecordingControllerViewModel recordingController, Operation operation)
        {
            // Only the dictation on screen has typed prompt text, and only while the prompt can be
            // edited. Any other call changes nothing.
            if (recordedDictation != recordingController.CurrentDictation || !recordingController.CanChangePromptText)
            {
                return Task.FromResult(false);
            }

            var promptType = recordedDictation.DocumentType?.PromptType ?? DocumentTypePromptType.PatientID;
            // A null prompt counts as empty, so an untouched empty prompt equals a dictation with
            // no value.
            var typedText = recordingController.PromptText ?? string.Empty;
            // Shows what the dictation holds; when that is what was typed, nothing is pending.
            UpdatePromptText(recordingController, recordedDictation, promptType);
            // UpdatePromptText has overwritten PromptText with the dictation's value, and the
            // typed value survives only in typedText. Example: the dictation holds "123" and the
            // user typed "1234", so the prompt shows "123", the texts differ, and "1234" is
            // applied below.
            if (recordingController.PromptText == typedText)
            {
                return Task.FromResult(false);
            }

            // The work is synchronous, so the result is wrapped in a completed task.
            this.ApplyPromptToJob(recordingController, recordedDictation, promptType, typedText, operation);
            return Task.FromResult(true);
        }

        /// <summary>
        /// The schedule of a day: for each appointment, its dictations on this workstation (being
        /// recorded, uploading or sent) and a blank primary dictation when none of them is primary;
        /// then the dictations of the day that have no appointment. The sent ones then take their
        /// status from the server; a failed refresh only logs.
        /// </summary>
        private async Task<List<RecordedDictationViewModel>> GetScheduleDictationsAsync(UserSessionViewModel currentSession, DateTime scheduleDate, Operation operation, CancellationToken cancellationToken)
        {
            // The Start event here pairs with the Stop event in the finally block, so every exit,
            // including the throw below, closes the trace.
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(GetScheduleDictationsAsync));
            try
            {
                // Without a session or a user the call throws before any search is made.
                var user = currentSession?.User ?? throw new InvalidOperationException("user is null");
                var matchingScheduleAppointments = await this.SearchScheduleAppointmentsAsync(currentSession, scheduleDate, cancellationToken);
                // A null result from the preferences means no appointment is hidden.
                var hiddenAppointmentIDs = this.preferences.GetHiddenAppointments(user.Id) ?? new List<Uri>();
                // The recording, uploading and archived dictations form one pool for matching. The
                // archived list is also kept on its own for the server refresh at the end.
                var localDictations = this.cacheManagement.FindRecordingDictations(user, true).ToList();
                localDictations.AddRange(this.cacheManagement.FindUploadingDictations(user, null, true));
                var archivedDictations = this.cacheManagement.FindArchivedDictations(null, null, user, null, true).ToList();
                localDictations.AddRange(archivedDictations);
                // Every entry of the schedule, blank primaries included, gets this tracking value.
                const string trackDictation = "Scheduled";

                var scheduleDictations = new List<RecordedDictationViewModel>();
                foreach (var appointmentMatch in matchingScheduleAppointments)
                {
                    var patient = appointmentMatch.Item1;
                    var appointment = appointmentMatch.Item2;
                    // The hidden flag is decided per appointment and passed to all of its
                    // dictations and to its blank primary.
                    var isHidden = hiddenAppointmentIDs.Any(id => id == appointment.Id);
                    // Dictations belong to an appointment by its ID, and those with no appointment
                    // are handled in the loop further down.
                    var appointmentDictations = localDictations.Where(d => d.Appointment != null && d.Appointment == appointment.Id).ToList();
                    foreach (var dictation in appointmentDictations)
                    {
                        var orders = ViewModelFactory.Create<InSyncOrderInfo, OrderViewModel>(dictation.Orders, ViewModelFactory.CreateOrder);
                        var recordedDictation = ViewModelFactory.CreateRecordedDictation(dictation, patient, appointment, orders, isHidden, this.cacheManagement);
                        recordedDictation.TrackDictation = trackDictation;
                        scheduleDictations.Add(recordedDictation);
                    }

                    // IsPrimary == true treats null as not primary. Example: an appointment with
                    // two non-primary dictations yields three entries, the two plus a blank
                    // primary.
                    if (!appointmentDictations.Any(d => d.IsPrimary == true))
                    {
                        // As when a primary dictation is reset: Server when the appointment already
                        // has a dictation, None when it has none.
                        var dictationStatus = (appointment.HasDictation ?? false) ? DictationStatuses.Server : DictationStatuses.None;
                        // Each blank primary gets its own file name, built from the recording
                        // folder and the encryption choice.
                        var fileName = GetDictationFileName(this.RecordingFolderPath, this.preferences.UseEncryption);
                        var primaryDictation = ViewModelFactory.CreateNewRecordedDictation(fileName, dictationStatus, user, patient, appointment, appointment.AppointmentDate, true, isHidden);
                        primaryDictation.TrackDictation = trackDictation;
                        scheduleDictations.Add(primaryDictation);
                    }
                }

                // Only the date part is compared, so a dictation dated 9:30 on the schedule day
                // matches. A null AppointmentDate never matches.
                foreach (var dictation in localDictations.Where(d => d.Appointment == null && d.AppointmentDate?.Date == scheduleDate.Date))
                {
                    // The patient is looked up only when the dictation has a patient ID. These
                    // dictations are never marked hidden.
                    var patient = dictation.PatientID != null ? this.cacheManagement.GetPatient(dictation.PatientID) : null;
                    var orders = ViewModelFactory.Create<InSyncOrderInfo, OrderViewModel>(dictation.Orders, ViewModelFactory.CreateOrder);
                    var recordedDictation = ViewModelFactory.CreateRecordedDictation(dictation, patient, null, orders, false, this.cacheManagement);
                    recordedDictation.TrackDictation = trackDictation;
                    scheduleDictations.Add(recordedDictation);
                }

                try
                {
                    // A missing login passes a null search URL on to the archive refresh.
                    var workflowSearchURL = this.databaseSubsystem.GetLogin(currentSession)?.WorkflowSearchURL;
                    // Only archived dictations that made it into the schedule are refreshed,
                    // matched by file path. The query is deferred and runs when the refresh reads
                    // it.
                    var scheduledArchivedDictations = archivedDictations.Where(d => scheduleDictations.Any(i => i.FileName == d.FilePath));
                    // currentSession cannot be null here, because the user check above would have
                    // thrown.
                    foreach (var archivedDictation in await this.archiveManagement.UpdateArchivedDictationsAsync(currentSession.SessionToken, workflowSearchURL, scheduledArchivedDictations))
                    {
                        var scheduleDictation = scheduleDictations.FirstOrDefault(i => i.FileName == archivedDictation.FilePath);
                        if (scheduleDictation != null)
                        {
                            // The server's status replaces the cached one on the matching schedule
                            // entry.
                            scheduleDictation.DictationStatus = archivedDictation.DictationStatus.GetValue();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On failure the schedule is still returned with the statuses taken from the
                    // cache.
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(GetScheduleDictationsAsync), ex);
                }

                return scheduleDictations;
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The home window closes without prompting, and the compact window takes the recording
        /// screen over.
        /// </summary>
        private Task SwitchToCompactRecordingScreenViewAsync(RecordingControllerViewModel recordingController, Operation operation)
        {
            // The mode is stored before the window changes, so the stored choice already names the
            // compact window when DisplayCompactRecordingScreen runs.
            this.preferences.UseCompactRecordingWindow = true;
            this.homeWindow?.Close();
            this.DisplayCompactRecordingScreen(recordingController, operation);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The compact window closes without prompting, and the home window opens on the Record
        /// tab.
        /// </summary>
        private async Task SwitchToFullRecordingScreenViewAsync(RecordingControllerViewModel recordingController)
        {
            // Cleared before the Close below, so RecordingCompactWindow_Closing sees compact mode
            // off. It then lets the window close instead of cancelling and running the readiness
            // check.
            this.preferences.UseCompactRecordingWindow = false;
            this.recordingCompactWindow?.Close();
            // The home window opens straight on the Record tab.
            await this.DisplayHomeWindowAsync(HomeTabs.Record);
        }

        /// <summary>
        /// A recording window may close once its dictation is put aside. The user is asked about a
        /// changed one; true when no recording stays open.
        /// </summary>
        private async Task<bool> IsRecordingWindowReadyToCloseAsync(RecordingControllerViewModel recordingController, Operation operation)
        {
            // With no controller or no session there is no dictation to put aside.
            if (recordingController?.CurrentSession == null)
            {
                return true;
            }

            // The outcome is read from HasData afterwards rather than from this call, so whatever
            // the user chose is judged by what is left on the controller.
            await this.UnfinishedDictationRequestAsync(recordingController, "This dictation has not been uploaded.", true, false, null, null, operation);
            // HasData still true means the user kept the recording, so the close is refused.
            return !recordingController.HasData;
        }

        /// <summary>
        /// This is an async void handler, so the catch below is the only place its failures are
        /// seen. The controller field is read once into a local.
        /// </summary>
        private async void OnRecordingControlRequestFocus()
        {
            try
            {
                var recordingController = this.recordingControllerViewModel;
                if (recordingController != null)
                {
                    await this.FocusInitialRecordingFieldAsync(recordingController);
                }
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(OnRecordingControlRequestFocus)}: {ex}");
            }
        }

        /// <summary>
        /// Writes every page of the options to the preferences; the reverse of
        /// PopulateOptionsFromPreferences.
        /// </summary>
        private void SaveOptionsToPreferences(OptionsViewModel options, Operation operation)
        {
            // The recording page is stored as one object.
            this.preferences.SetRecordingPreferences(options.RecordingSettings.RecordingPreferences);

            // A cleared client or location stores a null ID, which removes the workstation
            // default.
            this.preferences.DefaultWorkstationClientId = options.WorkstationDefaults.DefaultClient?.Id;
            this.preferences.DefaultWorkstationLocationId = options.WorkstationDefaults.DefaultLocation?.Id;

            var securitySettings = options.SecuritySettings;
            // The == true tests turn an unset check box (null) into false.
            this.preferences.UseCustomUploadFileName = securitySettings.UseCustomFileName == true;
            this.preferences.UseEncryption = securitySettings.EnableEncryption == true;
            this.preferences.EnableSaveDictation = securitySettings.EnableSaveDictation == true;
            this.preferences.CustomUploadFileNameTextOptionText = securitySettings.CustomFileNameTextOptionText;
            // A missing option list stores null rather than an empty list.
            this.preferences.CustomUploadFileNameList = securitySettings.CurrentFileNamingOptionList?.Select(i => i.Value).ToList();

            var workstationSettings = options.WorkstationSettings;
            this.preferences.ShowHomeWindowOnStartup = workstationSettings.ShowHomeWindowOnStartup == true;
            this.preferences.SuppressPromptToConfigure = workstationSettings.NoPromptToConfigureWhenConnected == true;
            this.preferences.HideAvailableUpgrades = workstationSettings.HideAvailableUpgrades == true;
            // Unlike the check boxes, an empty number keeps the stored value. Example: RetainDays
            // null with 30 stored leaves 30.
            this.preferences.DaysToRetainDictations = workstationSettings.RetainDays ?? this.preferences.DaysToRetainDictations;
            this.preferences.DaysToRetainDictationLog = workstationSettings.RetainLogDays ?? this.preferences.DaysToRetainDictationLog;
            this.preferences.UploadLimit = workstationSettings.UploadLimit ?? this.preferences.UploadLimit;

            var powerMicSettings = options.PowerMicSettings;
            // A new object replaces the stored PowerMic settings as a whole.
            this.preferences.PowerMicSettings = new PowerMicSettings
            {
                DictateButton = powerMicSettings.DictateButton,
                TabBackwardButton = powerMicSettings.TabBackwardButton,
                TabForwardButton = powerMicSettings.TabForwardButton,
                RewindButton = powerMicSettings.RewindButton,
                FastForwardButton = powerMicSettings.FastForwardButton,
                PlayButton = powerMicSettings.PlayButton,
                CustomLeftButton = powerMicSettings.CustomLeftButton,
                CustomRightButton = powerMicSettings.CustomRightButton,
                TranscribeButton = powerMicSettings.TranscribeButton,
                SelectButton = powerMicSettings.SelectButton,
                AutoSearchOnScan = powerMicSettings.AutoSearchOnScan,
            };
            // The microphone page is written by its own helper into the same preferences.
            SaveMicrophoneSettings(options, this.preferences);

            var pacsSettings = options.PACSSettings;
            // Without a PACS page the stored PACS settings are left as they were.
            if (pacsSettings != null)
            {
                // A null port is saved as 0.
                this.preferences.PACSSettings = new PACSSettings
                {
                    PACSCommunicationType = pacsSettings.SelectedPACSCommunication,
                    PACSPort = pacsSettings.PACSPort ?? 0,
                    ClosePACSPort = pacsSettings.ClosePACSPort == true,
                    PACSFolder = pacsSettings.PACSFolder,
                    DefaultPACSPortAction = pacsSettings.SelectedPACSPortAction,
                    DefaultPACSXmlAction = pacsSettings.SelectedPACSXmlAction,
                    UseUserForUndefinedPACSMessage = pacsSettings.UseUserForUndefinedPACSMessage == true,
                    FieldMappings = pacsSettings.PACSFields?.Select(i => new PACSMessageFieldMapping { Field = i.Field, Value = i.FieldMapping }).ToList(),
                };
            }

            // The foot pedal page is written by its own helper.
            SaveFootPedalSettings(options, this.preferences);

            var myFavorites = options.MyFavorites;
            // Favourites are saved only for a session's user. Each item stores its IsSelected
            // value, so an unticked item is saved as not a favourite, which PopulateUserLists then
            // leaves out.
            if (myFavorites.UserSession != null)
            {
                this.preferences.UpdateFavorites(
                    myFavorites.UserSession.UserId,
                    myFavorites.FavoriteDocumentTypes?.Select(i => new UserFavorite { FavoriteId = i.Value.Id, IsFavorite = i.IsSelected }).ToList(),
                    myFavorites.FavoriteLocations?.Select(i => new UserFavorite { FavoriteId = i.Value.Id, IsFavorite = i.IsSelected }).ToList(),
                    myFavorites.DefaultDocumentType?.Id,
                    myFavorites.DefaultLocation?.Id,
                    operation);
            }

            // Last: the change starts the elevated copy, which throws when elevation is refused,
            // and only this choice is then lost.
            this.preferences.RunOnStartup = workstationSettings.RunOnStartup == true;
        }
    }
}
