// Schedule and tray helpers of another version, split from App.RecordingCompactWindow.cs. They stand on a
// dictation model this version lacks (categories, sync status, tray task pairs) and nothing
// calls them, so this file is kept out of the build.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using Solridex.DataFlow;
using Solridex.FootPedals;
using Solridex.InSync.Common;
using Solridex.InSync.Core;
using Solridex.InSync.Packages;
using Solridex.InSync.Recording;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.ServiceProxy.JSON.v3;
using Solridex.InSync.ServiceProxy.JSON.v3.Responses;
using Solridex.InSync.ServiceProxy.v3;
using Solridex.InSync.Subsystems.Analytic;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.DeviceManagement;
using Solridex.InSync.Subsystems.FootPedals;
using Solridex.InSync.Subsystems.Home;
using Solridex.InSync.Subsystems.Job;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.Subsystems.Network;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.PACS;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.SystemTrayManagement;
using Solridex.InSync.Subsystems.Tickets;
using Solridex.InSync.Subsystems.UploadManagement;
using Solridex.InSync.Subsystems.Versions;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.Utility;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.InSync.Windows.Versions.ViewModels;
using Solridex.WpfDockLibrary;

namespace Solridex.InSync
{
    public partial class App
    {
        /// <summary>
        /// Keeps every local dictation and every non-local one whose appointment date falls on the
        /// schedule date, or has no date. The three local queries overlap, so the result keeps each
        /// dictation once.
        /// </summary>
        private List<InSyncDictationInfo> FilterOutMatchingScheduleAppointment(
            IEnumerable<InSyncDictationInfo> source,
            DateTime scheduleDate)
        {
            // A null date counts as a match, so undated appointments and dictations are kept on
            // every schedule day. Only calendar dates are compared, using the offset's own date
            // without converting to local time. So an appointment at 23:30 +02:00 counts on that
            // day even where local time is already the next day.
            bool IsScheduleMatch(DateTimeOffset? appointmentDate)
            {
                if (appointmentDate == null)
                {
                    return true;
                }

                if (appointmentDate.Value.Date.Date == scheduleDate.Date)
                {
                    return true;
                }

                return false;
            }

            // Local means category DictationLocal. The three queries below look only at local
            // dictations, while the final query takes the non-local ones and checks their own
            // dates.
            Func<InSyncDictationInfo, bool> localDictationFilter = i => i.Category == DictationCategory.DictationLocal;

            // Pairs each patient in the session's patient panel with each of its appointments on
            // the schedule day. ToList runs the join once, since the queries below call Any on it
            // for every dictation they test.
            var matchingScheduleAppointments =
                (from p in currentSession.ListPatientsPanel
                 from a in p.Appointments
                 where IsScheduleMatch(a.When)
                 select
                     new Tuple<PatientViewModel, AppointmentViewModel>(p, a))
                .ToList();

            // Find the recordings that are filtered by a patient
            var dictationsFilteredByPatient =
                source
                    .Where(i => localDictationFilter(i))
                    .Where(i => 
                        matchingScheduleAppointments.Any(j => j.Item1.Id == i.Patient));

            // Find the recordings that are filtered by an appointment
            var dictationsFilteredByAppointment =
                source
                    .Where(i => localDictationFilter(i))
                    .Where(i =>
                        i.Appointment != default(Uri) &&
                        matchingScheduleAppointments.Any(j => j.Item2.Id == i.Appointment));

            // Find the recordings that are not filtered by a patient or an appointment
            var dictationsWithoutPatientOrAppointment =
                source
                    .Where(i => localDictationFilter(i))
                    .Where(i => 
                        i.Appointment == default(Uri) ||
                        !matchingScheduleAppointments.Any(j => j.Item2.Id == i.Appointment));

            // The query of dictations without patient or appointment keeps local ones with no
            // appointment or one outside the matching list. The appointment query keeps those with
            // a matching one, so between them every local dictation is kept and the patient query
            // adds only repeats. Uri's == compares by value, and against default(Uri) it is a null
            // test. source is read four times, so it must yield the same items on each pass.
            var validDictations =
                source
                    .Where(i => !localDictationFilter(i))
                    .Where(i => IsScheduleMatch(i.AppointmentDate))
                    .Concat(dictationsFilteredByPatient)
                    .Concat(dictationsFilteredByAppointment)
                    .Concat(dictationsWithoutPatientOrAppointment)
                    .Distinct()
                    .ToList();

            // Non-local matches come first, in source order, then the local dictations in the
            // order the queries found them. A local dictation found by both the patient and the
            // appointment query is listed once, at its first place.
            return validDictations;
        }

        /// <summary>
        /// Keeps all non-local dictations, plus local ones on the given appointment. A primary
        /// dictation on that appointment matches more than one query, so the result keeps each
        /// dictation once.
        /// </summary>
        private List<InSyncDictationInfo> FilterMatchingScheduleAppointment(
            IEnumerable<InSyncDictationInfo> source,
            AppointmentViewModel appointmentViewModel)
        {
            // The same local test as above; here it pairs with an exact appointment match instead
            // of a schedule date.
            Func<InSyncDictationInfo, bool> localDictationFilter = i => i.Category == DictationCategory.DictationLocal;

            // Find the recordings that are filtered by a patient
            var dictationsFilteredByPatient =
                source
                    .Where(i => localDictationFilter(i))
                    .Where(i => i.Appointment == appointmentViewModel.Id);

            // Find the recordings that are filtered by an appointment
            var dictationsFilteredByAppointment =
                source
                    .Where(i =>
                        i.Appointment == appointmentViewModel.Id && 
                        i.IsPrimary.GetValueOrDefault());

            // Find the recordings that are not filtered by a patient or an appointment
            var dictationsWithoutPatientOrAppointment =
                source
                    .Where(i => 
                        localDictationFilter(i) &&
                        i.Appointment == appointmentViewModel.Id);

            // The patient query and the last query test the same condition: a local dictation
            // whose Appointment equals the view model's Id. The primary query finds only
            // dictations already in another query; a null IsPrimary counts as false. With Uri's
            // ==, two nulls also match, so a local dictation without an appointment is kept when
            // the view model's Id is null. Every non-local dictation is kept whatever its
            // appointment.
            var validDictations =
                source
                    .Where(i => !localDictationFilter(i))
                    .Concat(dictationsFilteredByPatient)
                    .Concat(dictationsFilteredByAppointment)
                    .Concat(dictationsWithoutPatientOrAppointment)
                    .Distinct()
                    .ToList();

            // The result lists all non-local dictations in source order, then the local ones on
            // the appointment, each once.
            return validDictations;
        }

        /// <summary>
        /// Returns true when the dictation is one the recording controller has recorded, after
        /// copying the info onto that recorded item. The match is its FilePath against the items'
        /// FileName. A false result leaves the recorded items untouched.
        /// </summary>
        private bool UpdateDictationIfRecording(InSyncDictationInfo dictation)
        {
            var currentDictation =
                recordingController.CurrentDictation;

            var recordedDictations = recordingController.RecordedDictations;

            // With no current dictation the answer is false even when recorded items exist. The
            // match is then searched among all recorded items, not only the current one.
            if (currentDictation == null || !recordedDictations.Any())
            {
                return false;
            }

            // Holds the first recorded item with that file name, or null. String == is ordinal and
            // case-sensitive, so a FileName that differs from FilePath only in letter case does
            // not match.
            var isSameDictation =
                recordedDictations.FirstOrDefault(
                    i => i.FileName == dictation.FilePath);

            if (isSameDictation == null)
            {
                return false;
            }

            isSameDictation.UpdateFromDictationInfo(dictation);

            // Only Completed and Uploading raise DictationStateChanged, after the update above,
            // with the recorded item's ResourceId and the user of the controller's current
            // session. Every other status only updates the item and still returns true.
            switch (dictation.SyncStatus)
            {
                case SyncStatusType.Completed:
                case SyncStatusType.Uploading:
                    DictationStateChanged(
                        recordingController,
                        isSameDictation.ResourceId,
                        recordingController.CurrentSession.User);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Builds one tray task per dictation pair, each with a LaunchParameter holding that
        /// dictation and its session. The tasks are sorted into three lists by category and, for
        /// transcriptionist work, by stage. The returned collection is the general list, with the
        /// editor list and then the transcriptionist list passed to AddAll. editorDictationCount
        /// reports only the editor entries.
        /// </summary>
        private ObservableCollection<ISystemTrayManagementSinkViewModelPair>
            CreateSystemTrayDictationListing(
                ObservableCollection<IPair<UserSessionViewModel, InSyncDictationInfo>> dictations,
                out int editorDictationCount)
        {
            var taskList =
                new ObservableCollection<ISystemTrayManagementSinkViewModelPair>();

            var editorList =
                new ObservableCollection<ISystemTrayManagementSinkViewModelPair>();

            var transcriptionistList =
                new ObservableCollection<ISystemTrayManagementSinkViewModelPair>();

            // In each pair First is the user session and Second the dictation. The session goes
            // only into the LaunchParameter, while the dictation's category and stage decide the
            // list.
            foreach (var d in dictations)
            {
                switch (d.Second.Category)
                {
                    case DictationCategory.EditorOrSecretaryContinue:
                    case DictationCategory.EditorOrSecretaryFinal:
                        // Both editor categories return to the EditorOrSecretaryContinue path;
                        // every other entry built in this method returns to
                        // TranscriptionistContinue.
                        editorList.Add(
                            new SystemTrayManagementSinkTaskViewModelPair
                            {
                                TaskViewModel =
                                    new SystemTrayManagementTaskViewModel
                                    {
                                        Dictation = d.Second,
                                        LaunchParameter = new Subsystems.SystemTrayManagement.LaunchParameter
                                        {
                                            Dictation = d.Second,
                                            Session = d.First
                                        },
                                    },
                                ReturnToPath =
                                    new[] {
                                        DictationCategory.EditorOrSecretaryContinue.DisplayText,
                                    },
                            });
                        break;

                    case DictationCategory.TranscriptionistContinue:
                    case DictationCategory.TranscriptionistFinal:
                        // Transcriptionist dictations must have an InSyncPath, since its stage is
                        // read here. The listed review and correction stages go to the
                        // transcriptionist list. Any other stage falls to the general list, while
                        // still returning to TranscriptionistContinue.
                        switch(d.Second.InSyncPath.InSyncStage)
                        {
                            case InSyncStageTypes.Redifolist:
                            case InSyncStageTypes.Correcting:
                            case InSyncStageTypes.EditorReview:
                            case InSyncStageTypes.QualityReview:
                            case InSyncStageTypes.AutoEditorReview:
                            case InSyncStageTypes.AutoQualityReview:
                            case InSyncStageTypes.ClinicianReview:
                                transcriptionistList.Add(
                                    new SystemTrayManagementSinkTaskViewModelPair
                                    {
                                        TaskViewModel =
                                            new SystemTrayManagementTaskViewModel
                                            {
                                                Dictation = d.Second,
                                                LaunchParameter = new Subsystems.SystemTrayManagement.LaunchParameter
                                                {
                                                    Dictation = d.Second,
                                                    Session = d.First
                                                },
                                            },
                                        ReturnToPath =
                                            new[] {
                                                DictationCategory.TranscriptionistContinue.DisplayText,
                                            },
                                    });
                                break;
                            default:
                                taskList.Add(
                                    new SystemTrayManagementSinkTaskViewModelPair
                                    {
                                        TaskViewModel =
                                            new SystemTrayManagementTaskViewModel
                                            {
                                                Dictation = d.Second,
                                                LaunchParameter = new Subsystems.SystemTrayManagement.LaunchParameter
                                                {
                                                    Dictation = d.Second,
                                                    Session = d.First
                                                },
                                            },
                                        ReturnToPath =
                                            new[] {
                                                DictationCategory.TranscriptionistContinue.DisplayText,
                                            },
                                    });
                                break;
                        }
                        break;

                    default:
                        // Dictations of any other category, DictationLocal included, go to the
                        // general list.
                        taskList.Add(
                            new SystemTrayManagementSinkTaskViewModelPair
                            {
                                TaskViewModel =
                                    new SystemTrayManagementTaskViewModel
                                    {
                                        Dictation = d.Second,
                                        LaunchParameter = new Subsystems.SystemTrayManagement.LaunchParameter
                                        {
                                            Dictation = d.Second,
                                            Session = d.First
                                        },
                                    },
                                ReturnToPath =
                                    new[] {
                                        DictationCategory.TranscriptionistContinue.DisplayText,
                                    },
                            });
                        break;
                }
            }

            // Counted before the lists are merged. For example, two editor pairs among five give
            // editorDictationCount 2, whatever the other three are.
            editorDictationCount = editorList.Count();
            taskList.AddAll(editorList.Concat(transcriptionistList));
            return taskList;
        }
    }
}
