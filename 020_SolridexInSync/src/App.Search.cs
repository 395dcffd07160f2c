/*
 * Builds the list of dictations shown for one schedule day of the current session's user.
 * Appointments found for that day are paired with local dictations that carry a dropbin, and an
 * appointment with no primary dictation gets a placeholder entry. Local dictations without a
 * dropbin are added when their own date, or their cached appointment's date, falls on that day.
 * Entries of archived type then have their status refreshed through the archive subsystem, and
 * every entry is tagged as Scheduled.
 */
namespace Solridex.InSync {
    using Solridex.InSync.ServiceProxy;
    using Solridex.InSync.Subsystems.Database.Entities;
    using Solridex.InSync.Subsystems.Preferences;
    using Solridex.InSync.ViewModels;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Linq;
    using System;
    using Solridex.InSync.Subsystems;
    using Solridex.InSight.Utility;
    using Solridex.InSync.Common;
    using Solridex.InSync.Subsystems.Logging;
    using System.Diagnostics;
    using System.IO;
    using Solridex.InSync.Subsystems.Network;
    using System.Runtime.Remoting.Contexts;
    using Solridex.InSync.ServiceProxy.Data;
    using Solridex.InSync.Common.Files;
    using Solridex.InSync.Subsystems.MicrophoneManagement;
    using System.Runtime.CompilerServices;
    using System.Windows.Threading;

    partial class App {
        /// <summary>
        /// Throws InvalidOperationException when the session or its user is null, and such
        /// exceptions leave the method. A failure in the archive refresh at the end is only logged,
        /// and the list is still returned.
        /// </summary>
        private async Task<List<RecordedDictationViewModel>> GetScheduleDictationsAsync(UserSessionViewModel currentSession, DateTime scheduleDate, CancellationToken cancellationToken) {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(this.GetScheduleDictationsAsync));
            try {
                if (currentSession == null) {
                    throw new InvalidOperationException($"{nameof(currentSession)} is null");
                }
                UserViewModel user = currentSession.User;
                if (user == null) {
                    throw new InvalidOperationException($"{nameof(user)} is null");
                }
                List<Tuple<InSync.ViewModels.PatientViewModel, InSync.ViewModels.AppointmentViewModel>> matchingScheduleAppointments = await this.SearchScheduleAppointmentsAsync(currentSession, scheduleDate, cancellationToken);
                // searchBaseAddress is null when the database subsystem gives no login for the
                // session; it is only passed on to the archive update.
                Uri searchBaseAddress = this.databaseSubsystem.GetLogin(currentSession)?.WorkflowSearchURL;
                // A null hidden list from preferences is treated as empty, so every appointment
                // then counts as not hidden.
                IEnumerable<Uri> hiddenAppointmentIDs = this.preferences.GetHiddenAppointments(user.Id) ?? new List<Uri>();
                // Local candidates are recording dictations already marked Uploaded, plus
                // uploading and archived entries marked NoDictation; dictations with other
                // statuses are left out.
                var localDictations =
                    this.cacheManagement.FindRecordingDictations(currentSession.User, true)
                    .Where(info => info.status == (byte)DictationStatuses.Uploaded)
                    .ToList();
                localDictations.AddRange(this.cacheManagement.FindUploadingDictations(currentSession.User, null, true)
                    .Where(info => info.status == (byte)DictationStatuses.NoDictation));
                localDictations.AddRange(this.cacheManagement.FindArchivedDictations(null, null, currentSession.User, null, true)
                    .Where(info => info.status == (byte)DictationStatuses.NoDictation));
                // Both queries are deferred and run again over localDictations each time they are
                // enumerated. Entries with a dropbin are matched to appointments by ID; entries
                // without one are matched by date further down.
                var transferDropbins =
                    localDictations
                    .Where(d => d.Dropbin != null);
                var creatorDropbins =
                localDictations
                    .Where(d => d.Dropbin == null);
                string trackDictation = "Scheduled";
                List<RecordedDictationViewModel> scheduleDictations = new List<RecordedDictationViewModel>();
                foreach (Tuple<InSync.ViewModels.PatientViewModel, InSync.ViewModels.AppointmentViewModel> appointmentMatch in matchingScheduleAppointments) {
                    InSync.ViewModels.PatientViewModel patientViewModel = appointmentMatch.Item1;
                    InSync.ViewModels.AppointmentViewModel appointmentViewModel = appointmentMatch.Item2;
                    bool hasDictation = false;
                    // Every matching dictation gets its own entry. hasDictation only records
                    // whether one of them is primary, so an appointment whose matches are all
                    // non-primary also gets a placeholder.
                    foreach (InSyncDictationInfo dictation in transferDropbins.Where(d => d.Appointment == appointmentViewModel.Id)) {
                        if (dictation.IsPrimary == true) {
                            hasDictation = true;
                        }
                        bool isHidden = hiddenAppointmentIDs.Any(id => id == appointmentViewModel.Id);
                        List<InSync.ViewModels.OrderViewModel> orders = ViewModelFactory.Create(dictation.Orders, ViewModelFactory.CreateOrder);
                        RecordedDictationViewModel dictationVM = ViewModelFactory.CreateRecordedDictation(dictation, patientViewModel, appointmentViewModel, orders, isHidden,  this.cacheManagement);
                        dictationVM.TrackDictation = trackDictation;
                        scheduleDictations.Add(dictationVM);
                    }
                    if (!hasDictation) {
                        bool isHidden = hiddenAppointmentIDs.Any(id => id == appointmentViewModel.Id);
                        string dictationFileName = GetDictationFileName(RecordingFolderPath, preferences.UseEncryption);
                        // The placeholder gets a new file name in the recording folder. It shows
                        // Uploaded when the appointment itself reports a dictation and NoDictation
                        // otherwise.
                        DictationStatuses dictationStatus = appointmentViewModel.HasDictation == true ? DictationStatuses.Uploaded : DictationStatuses.NoDictation;
                        var placeholderDictation = ViewModelFactory.CreateNewRecordedDictation(dictationFileName, dictationStatus, null, patientViewModel, appointmentViewModel, null, true, isHidden);
                        placeholderDictation.TrackDictation = trackDictation;
                        scheduleDictations.Add(placeholderDictation);
                    }
                }
                // Compares only the year, month and day of the value as stored, ignoring time of
                // day and offset; a null value never matches.
                Func<DateTimeOffset?, bool> isScheduleMatch = value =>
                    (value.HasValue &&
                    value.Value.Year == scheduleDate.Year &&
                    value.Value.Month == scheduleDate.Month &&
                    value.Value.Day == scheduleDate.Day);
                // A dictation with its own AppointmentDate must fall on the schedule day. One
                // without it is kept only when the appointment looked up from the cache falls on
                // that day, so a dictation with no appointment reference is skipped.
                foreach (var dictation in creatorDropbins.Where(d => !d.AppointmentDate.HasValue || isScheduleMatch(d.AppointmentDate))) {
                    InSync.ViewModels.AppointmentViewModel appointmentViewModel = dictation.Appointment != null ? this.cacheManagement.GetAppointment(dictation.Appointment) : null;
                    if (!dictation.AppointmentDate.HasValue && !isScheduleMatch(appointmentViewModel?.AppointmentDate)) {
                        continue;
                    }
                    InSync.ViewModels.PatientViewModel patientViewModel = dictation.PatientID != null ? this.cacheManagement.GetPatient(dictation.PatientID) : null;
                    bool isHidden = hiddenAppointmentIDs.Any(id => id == appointmentViewModel?.Id);
                    List<InSync.ViewModels.OrderViewModel> orders = ViewModelFactory.Create(dictation.Orders, ViewModelFactory.CreateOrder);
                    RecordedDictationViewModel dictationVM = ViewModelFactory.CreateRecordedDictation(dictation, patientViewModel, appointmentViewModel, orders, isHidden, this.cacheManagement);
                    dictationVM.TrackDictation = trackDictation;
                    scheduleDictations.Add(dictationVM);
                }
                // these archived dictations will update scheduleDictation.DictationStatus
                try {
                    // archivedDictationFiles is deferred and reads scheduleDictations as filled
                    // above. Local infos are selected by exact string match of their fileName
                    // against these file paths.
                    var archivedDictationFiles = scheduleDictations.Where(d => d.Type == RecordedDictationType.Archived).Select(d => d.FilePath);
                    // Only infos whose file belongs to an archived entry in the list are sent
                    // for the server update.
                    List<InSyncDictationInfo> dictationInfos = localDictations.Where(info => archivedDictationFiles.Contains(info.fileName)).ToList();
                    List<InSyncDictationInfo> archivedDictations = await this.archiveManagement.UpdateArchivedDictationsAsync(currentSession.SessionToken, searchBaseAddress, dictationInfos);
                    var scheduleArchiveDictations = scheduleDictations.Where(d => d.Type == RecordedDictationType.Archived);
                    // Each returned info updates the archived entry with the same file path.
                    // Returned infos without such an entry are ignored, and entries with no
                    // returned info keep the status they were built with.
                    foreach (InSyncDictationInfo archivedDictation in archivedDictations) {
                        RecordedDictationViewModel scheduleDictation = (from d in scheduleArchiveDictations where d.FilePath == archivedDictation.fileName select d).FirstOrDefault();
                        if (scheduleDictation != null) {
                            scheduleDictation.DictationStatus = archivedDictation.DictationStatus.GetValue();
                        }
                    }
                } catch (Exception ex) {
                    // The error is logged only, so a failed archive update still returns the list
                    // with the statuses set while it was built.
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(this.GetScheduleDictationsAsync), ex);
                }
                return scheduleDictations;
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
    }
}
