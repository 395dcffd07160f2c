/*
 * Handles the recording and schedule side of the application: it resets recording hot keys to
 * their defaults, fetches the signed-in user's appointments for one date and turns them into
 * patient and appointment view models, and picks default locations and document types for a
 * dictation. It also switches the active dictation and puts the cursor in the prompt text box.
 * Finally, it either resets a dictation in the schedule list or removes it from that list. These
 * methods share the App's subsystem fields (preferences, databaseSubsystem, serviceProxy,
 * cacheManagement, jobSubsystem, operationSubsystem) and the home and compact recording windows.
 * Each traced method pairs a Start event with a Stop event written in a finally block, so the Stop
 * event is logged even when the method throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.IO;

using Solridex.Veracode.Cleansers;
using Solridex.InSync.Common;
using Solridex.InSync.Windows.Recording.ViewModels;
using Solridex.InSync.ViewModels;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.DeviceManagement;
using Solridex.InSync.Subsystems.FootPedals;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.UploadManagement;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.Subsystems.Versions;
using Solridex.InSync.Subsystems.Job;
using Solridex.InSync.Subsystems.Database;
using Solridex.InSync.Subsystems.SystemTrayManagement;
using Solridex.InSync.Subsystems.Tickets;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.Network;
using Solridex.InSync.Subsystems.PACS;


namespace Solridex.InSync
{
    public partial class App : Application,
		IArchiveManagementSink,
		ICacheManagementSink,
		IDeviceManagementSink,
		IAudioPlayerSubsystemListenerSink,
		IFootPedalSubsystemSink,
		IHomeControllerSink,
		IJobSubsystemListener,
		INetworkSubsystemListener,
		IOperationSubsystemSink,
		IPACSSubsystemListenerSink,
		IPreferencesListenerSink,
		ISessionListenerSink,
		IUploadListenerSink,
		IUploadManagementSink,
		IMicrophoneManagementSubsystemListenerSink,
		IPreferencesSink,
		ISystemTrayManagementSink,
		ITicketSubsystemSink,
		IVersionSubsystemSink,
		IWindowsHookSink
    {
		/// <summary>
		/// Looks up each of the eleven hot key properties in SupportedHotKeys by matching Value
		/// against the stored defaults. FirstOrDefault returns null when a default value is not
		/// among the supported keys, so that property is cleared rather than left at its old
		/// setting.
		/// </summary>
		public void OnResetHotKeys(RecordingPreferencesViewModel recordingPreferences) {
			traceSource.TraceEvent(TraceEventType.Start, 0, "OnResetHotKeys");
			try {
				var defaultHotKeys = preferences.GetDefaultRecordingHotKeys();

				recordingPreferences.RecordHotKey = recordingPreferences.SupportedHotKeys.Where(
					i => i.Value == defaultHotKeys.RecordHotKey).FirstOrDefault();

				recordingPreferences.PlayHotKey = recordingPreferences.SupportedHotKeys.Where(
					i => i.Value == defaultHotKeys.PlayHotKey).FirstOrDefault();

				recordingPreferences.FastForwardHotKey = recordingPreferences.SupportedHotKeys.Where(
					i => i.Value == defaultHotKeys.FastForwardHotKey).FirstOrDefault();

				recordingPreferences.RewindHotKey = recordingPreferences.SupportedHotKeys.Where(
					i => i.Value == defaultHotKeys.RewindHotKey).FirstOrDefault();

				recordingPreferences.PauseHotKey = recordingPreferences.SupportedHotKeys.Where(
					i => i.Value == defaultHotKeys.PauseHotKey).FirstOrDefault();

				recordingPreferences.PlaceOnHoldHotKey = recordingPreferences.SupportedHotKeys.Where(
					i => i.Value == defaultHotKeys.PlaceOnHoldHotKey).FirstOrDefault();

				recordingPreferences.CompleteHotKey = recordingPreferences.SupportedHotKeys.Where(
					i => i.Value == defaultHotKeys.CompleteHotKey).FirstOrDefault();

				recordingPreferences.RecordingModeHotKey = recordingPreferences.SupportedHotKeys.Where(
					i => i.Value == defaultHotKeys.RecordingModeHotKey).FirstOrDefault();

				recordingPreferences.StatHotKey = recordingPreferences.SupportedHotKeys.Where(
					i => i.Value == defaultHotKeys.StatHotKey).FirstOrDefault();

				recordingPreferences.NewDictationHotKey = recordingPreferences.SupportedHotKeys.Where(
					i => i.Value == defaultHotKeys.NewDictationHotKey).FirstOrDefault();

				recordingPreferences.RecordingWindowHotKey = recordingPreferences.SupportedHotKeys.Where(
					i => i.Value == defaultHotKeys.RecordingWindowHotKey).FirstOrDefault();
			} finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}




		/// <summary>
		/// Validates the session, builds a search query, posts it to the login's appointment search
		/// URL and maps each result to a tuple of patient and appointment view models. Item1 of a
		/// tuple is null when the visit carries no patient. Any missing session, token, user,
		/// login, URL or client throws InvalidOperationException before a request is sent.
		/// </summary>
		private async Task<List<Tuple<PatientViewModel, AppointmentViewModel>>> SearchScheduleAppointmentsAsync(
			UserSessionViewModel currentSession, DateTime scheduleDate, CancellationToken cancellationToken) {

			traceSource.TraceEvent(TraceEventType.Start, 0, "SearchScheduleAppointmentsAsync");
			try {
				if (currentSession == null) {
					throw new InvalidOperationException("currentSession is null");
				}

				var sessionToken = currentSession.SessionToken;
				if (sessionToken == null) {
					throw new InvalidOperationException("sessionToken is null");
				}

				var user = currentSession.User;
				var entityUser = databaseSubsystem.GetUser(currentSession);
				var entityLogin = databaseSubsystem.GetLogin(currentSession);
				// A single message covers all three null checks, so a null login or database user
				// is also reported as "user is null".
				if (user == null || entityUser == null || entityLogin == null) {
					throw new InvalidOperationException("user is null");
				}
				if (databaseSubsystem.GetLogin(currentSession)?.AppointmentsSearchURL == null) {
					throw new InvalidOperationException("appointmentsSearchUri is null");
				}

				var client = user.Client;
				var entityClient = databaseSubsystem.GetClient(currentSession);
				if (client == null || entityClient == null) {
					throw new InvalidOperationException("client is null");
				}

				// The two parameters limit the search to visits whose scheduling resource is the
				// current session's UserId and whose appointment date is scheduleDate. The columns
				// list fixes which fields come back for the visitor to read.
				var searchQuery = new Solridex.Model.HeaderConfiguration.Searching.Query {
					Sources = new List<string> { "PatientVisit" },
					Columns = new List<Solridex.Model.HeaderConfiguration.Field> {
						Model.HeaderConfiguration.Fields.PatientField.Birthdate.ToField(),
						Model.HeaderConfiguration.Fields.PatientField.Id.ToField(),
						Model.HeaderConfiguration.Fields.PatientField.FullName.ToField(),
						Model.HeaderConfiguration.Fields.PatientField.FirstName.ToField(),
						Model.HeaderConfiguration.Fields.PatientField.LastName.ToField(),
						Model.HeaderConfiguration.Fields.PatientField.Gender.ToField(),
						Model.HeaderConfiguration.Fields.PatientVisitField.SchedulingResource.ToField(),
						Model.HeaderConfiguration.Fields.PatientVisitField.AppointmentDateAndTime.ToField(),
						Model.HeaderConfiguration.Fields.PatientVisitField.Description.ToField(),
						Model.HeaderConfiguration.Fields.PatientVisitField.OrderNumber.ToField(),
						Model.HeaderConfiguration.Fields.PatientVisitField.UserField1.ToField(),
						Model.HeaderConfiguration.Fields.PatientVisitField.UserField2.ToField(),
						Model.HeaderConfiguration.Fields.PatientVisitField.UserField3.ToField(),
						Model.HeaderConfiguration.Fields.PatientVisitField.UserField4.ToField(),
						Model.HeaderConfiguration.Fields.PatientVisitField.UserField5.ToField(),
						Model.HeaderConfiguration.Fields.PatientVisitField.DictationCount.ToField()},
					Filters = null,
					Parameters = new List<Solridex.Model.HeaderConfiguration.QueryParameterFieldData> {
						new Solridex.Model.HeaderConfiguration.QueryParameterFieldData{
							Field = Model.HeaderConfiguration.Fields.PatientVisitField.SchedulingResource.ToField(),
							Data = new Solridex.Model.HeaderConfiguration.UriData {
								Data = currentSession.UserId
							}
						},
						new Solridex.Model.HeaderConfiguration.QueryParameterFieldData{
							Field = Model.HeaderConfiguration.Fields.PatientVisitField.AppointmentDate.ToField(),
							Data = new Solridex.Model.HeaderConfiguration.DateData {
								Data = scheduleDate
							}
						}
					}
				};


				// The session token authenticates the post, and the URL comes from the database
				// login entity rather than from the session's user.
				var searchResult = await this.serviceProxy.PostArtifactSearchAsync(searchQuery,
					entityLogin.AppointmentsSearchURL, sessionToken, cancellationToken);

				// Checked again after the response, so a search cancelled while the request was in
				// flight builds no view models and writes no caches.
				cancellationToken.ThrowIfCancellationRequested();

				var matchingScheduleAppointments = new List<Tuple<PatientViewModel, AppointmentViewModel>>();
				foreach (var item in searchResult) {
					// A new visitor is created for each result, and its Appointment is read only
					// after every field of that result has been applied, so one result's fields
					// cannot carry into the next.
					var vis = new HeaderConfigurations.AppointmentFieldVisitor();
					item.Content.Fields.ForEach(i => {
						i.Field.ApplyVisitor(vis, i.Data);
					});
					var patientVisit = vis.Appointment;

					PatientViewModel patient = null;
					if (patientVisit.Patient != null)
						patient = ViewModelFactory.CreatePatient(patientVisit.Patient,
							item.PatientLink, client.Id, cacheManagement, addToCache: false);


					// View models are created with addToCache set to false, and the three caches
					// are saved once after the loop. An exception inside the loop leaves them
					// unsaved.
					var appointment = ViewModelFactory.CreateAppointment(item.Id, item.PatientVisitLink, client.Id, patientVisit, 
						cacheManagement, addToCache: false);
					matchingScheduleAppointments.Add(Tuple.Create(patient, appointment));
				}
				
				// The saves run one after another; if one throws, the later caches are not saved
				// and the list is not returned.
				await cacheManagement.SaveToDiskAsync(CacheTypes.Appointments);
				await cacheManagement.SaveToDiskAsync(CacheTypes.Patients);
				await cacheManagement.SaveToDiskAsync(CacheTypes.ScheduleResources);

				return matchingScheduleAppointments;
			} finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}



		/// <summary>
		/// Returns the first candidate, in priority order (the document type's location, then the
		/// current location, then the appointment's location, then the default location), that is
		/// non-null and whose Id appears in locations. For example, if the document type points to
		/// location 5, which is not in the list, and the current location is 3, which is, the
		/// result is location 3. The returned object is the candidate itself, not the matching
		/// entry from locations, and the result is null when no candidate qualifies.
		/// </summary>
		private LocationViewModel GetDefaultDictationLocation(DocumentTypeViewModel documentType,
			LocationViewModel currentLocation, AppointmentViewModel appointment, LocationViewModel defaultLocation, 
			IEnumerable<LocationViewModel> locations) {

			Func<LocationViewModel, bool> isValid = (k) => k != null &&
				locations.Any(j => j.Id == k.Id);

			var matchingLocationList = new List<LocationViewModel> {
				documentType?.Location, 
				currentLocation, 
				appointment?.Location, 
				defaultLocation
			};
			return matchingLocationList.Where(isValid).FirstOrDefault();
		}




		private DocumentTypeViewModel GetDefaultDictationDocumentType(DocumentTypeViewModel currentDocumentType, 
			DocumentTypeViewModel defaultDocumentType, IEnumerable<DocumentTypeViewModel> documentTypes) {

			// A candidate counts as valid only if an entry with the same Id exists and that entry
			// is not flagged IsUserDefault. For example, if the current type matches only a
			// flagged entry, it is skipped and the default type is tried; if neither qualifies,
			// the result is null.
			Func<DocumentTypeViewModel, bool> isValid = (k) => k != null &&
				documentTypes.Any(j => j.Id == k.Id && !j.IsUserDefault);

			var matchingDocumentTypeList = new List<DocumentTypeViewModel> { currentDocumentType, defaultDocumentType };
			return matchingDocumentTypeList.Where(isValid).FirstOrDefault();
		}




		/// <summary>
		/// Does nothing when no dictation is active. Otherwise a dictation with recorded data is
		/// put on hold, and one without data is deleted, both under the caller's operation.
		/// </summary>
		private async Task SuspendActiveDictationAsync(RecordingControllerViewModel recordingController, Operation operation) {
			traceSource.TraceEvent(TraceEventType.Start, 0, "SuspendActiveDictationAsync");
			try {
				var recordedDictation = recordingController.CurrentDictation;
				if (recordedDictation == null) 
					return;

				if (recordingController.HasData) {
					await HoldRecordedDictationAsync(recordingController, recordedDictation, operation);
				} else {
					await DeleteRecordedDictationAsync(recordingController, recordedDictation, operation);
				}
			} finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}




		private async Task SelectDictationAsync(RecordingControllerViewModel recordingController) {
			traceSource.TraceEvent(TraceEventType.Start, 0, "SelectDictationAsync");
			try {
				var selectedDictation = recordingController.SelectedScheduleDictation;
				var currentDictation = recordingController.CurrentDictation;

				// The first check returns when there is nothing to deselect or select, and the
				// second returns when the selection already is the active dictation.
				if (selectedDictation == null && currentDictation == null)
					return;
				if (selectedDictation != null && currentDictation != null && currentDictation == selectedDictation)
					return;

				// The flag is raised only while the compact window exists and a dictation is being
				// selected, and the finally block lowers it however the lambda exits. The current
				// dictation is suspended before the selected one is activated. When
				// selectedDictation is null, the lambda only suspends, which deselects.
				Func<Operation, Task> selectDictationAsync = async (op) => {
					recordingController.DisableAutomaticNewDictationInCompactMode =
						(recordingCompactWindow != null && selectedDictation != null);
					try {
						if (currentDictation != null) {
							await SuspendActiveDictationAsync(recordingController, op);
						}

						if (selectedDictation != null) {
							// The wrapped token is disposed as soon as activation completes or
							// throws.
							using (var wrappedCancellationToken = CreateWrappedDictationCancellationToken()) {
								await jobSubsystem.ActivateDictationAsync(selectedDictation,
									op, wrappedCancellationToken.CancellationToken);
							}
							return;
						}
					} finally {
						recordingController.DisableAutomaticNewDictationInCompactMode = false;
					}
				};

				// On success the method returns here and skips the restore step. Cancellation and
				// a failed operation start are logged only as warnings, while any other exception
				// also shows an error message box.
				var operation = new Operation { Description = "Selecting Dictation" };
				try {
					await operationSubsystem.ExecuteAsync(operation,
						async op => await selectDictationAsync(op));
					return;
				} catch (OperationCanceledException) {
					traceSource.TraceEvent(TraceEventType.Warning, 0, "SelectDictation was cancelled.");
				} catch (OperationTransitionException) {
					traceSource.TraceEvent(TraceEventType.Warning, 0, "Select Dictation was unable to start the operation.");
				} catch (Exception ex) {
					traceSource.TraceEvent(TraceEventType.Error, 0, 
						"Exception in {0}: {1}", nameof(SelectDictationAsync), ex);
					DisplayMessage("An error occurred while selecting the dictation.", "Load Error",
						MessageBoxImage.Error);
				}

				// At this point the UI is probably in an inconsistent state,
				// so we'll try to bail out here by setting the selected dictation to the current one, or maybe null.
				await Dispatcher.BeginInvoke((System.Action) (() => {
					try {
						var restore = recordingController.CurrentDictation;
						if (restore == null) {
							recordingController.SelectedScheduleDictation = null;
						} else {
							recordingController.SelectedScheduleDictation = restore;
						}
					} catch (Exception ex) {
						traceSource.TraceEvent(TraceEventType.Error, 0, 
							"Could not fix inconsistent state: {0}", ex);
					}
				}));
			} finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}

		}




		/// <summary>
		/// Does nothing unless the prompt text can be changed. It prefers the home window's prompt
		/// box and, in that case, first runs FixIsVisible on its parent controls, outer control
		/// before inner. Otherwise it falls back to the compact window's prompt box and returns if
		/// there is none. FixIsVisible runs on the box itself before Focus is called.
		/// </summary>
		private async Task FocusInitialRecordingFieldAsync(RecordingControllerViewModel recordingController) {
			if (!recordingController.CanChangePromptText)
				return;

			var recordingControl = homeWindow?.recordingControl;
			var recordingDetailControl = recordingControl?.recordingDetailControl;
			var promptTextBox = recordingDetailControl?.promptTextBox;
			if (promptTextBox != null) {
				await FixIsVisible(recordingControl);
				await FixIsVisible(recordingDetailControl);
			} else {
				promptTextBox = recordingCompactWindow?.promptTextBox;
				if (promptTextBox == null)
					return;
			}
			await FixIsVisible(promptTextBox);
			promptTextBox.Focus();
		}



		/// <summary>
		/// A primary dictation outside the on-hold view stays in the schedule list and is reset in
		/// place to a blank, new dictation. Any other dictation is removed from the list.
		/// DoFilterSchedule runs in both cases.
		/// </summary>
		private void RemoveDictationFromSchedule(RecordingControllerViewModel recordingController,
			RecordedDictationViewModel recordedDictation, Operation operation) {

			if (!recordingController.IsOnHoldScheduleView && recordedDictation.IsPrimary) {
				// Becomes Server when the appointment already has a dictation, and None when it
				// has none or there is no appointment.
				recordedDictation.DictationStatus = (recordedDictation.Appointment?.HasDictation ?? false) ?
					DictationStatuses.Server : DictationStatuses.None;
				// Resetting these fields, together with the fresh file name below, means the next
				// recording for this schedule entry starts from zero length with no date and no
				// orders, and does not reuse the previous file.
				recordedDictation.IsNew = true;
				recordedDictation.DateDictated = null;
				recordedDictation.DictationLength = TimeSpan.FromSeconds(0);
				recordedDictation.SourceMachine = Environment.MachineName;
				recordedDictation.FileName = GetDictationFileName(this.RecordingFolderPath, this.preferences.UseEncryption);
				recordedDictation.Orders.Clear();
			} else {
				var fileName = recordedDictation?.FileName;
				if (fileName != null) {
					// Matches by FileName rather than by reference and removes only the first
					// match. The null-conditional operator lets null entries in the list be
					// skipped. Nothing is removed when the file name is null.
					var found = recordingController.ScheduleDictations.Where(i =>
						i?.FileName == fileName).FirstOrDefault();
					if (found != null) {
						recordingController.ScheduleDictations.Remove(found);
					}
				}
			}
            DoFilterSchedule(recordingController,operation);
		}

		/// <summary>
		/// Builds a path of the form
		/// folder\&lt;machine&gt;_yyyyMMdd_HHmmss_fffffff_&lt;guid&gt;&lt;ext&gt; from local time,
		/// with seven fractional-second digits and a new GUID. The extension is .enc when
		/// encryption is on and .zip otherwise. The name passes through
		/// FilePathCleanser.AssertNuanceSafe before being combined with the folder.
		/// </summary>
		private static string GetDictationFileName(string recordingFolderPath, bool useEncryption) {
			var dictationFileExtension = useEncryption ? ".enc" : ".zip";
			var filename = FilePathCleanser.AssertNuanceSafe(
				$"{Environment.MachineName}_" +
				$"{DateTimeOffset.Now:yyyyMMdd_HHmmss_fffffff}_" +
				$"{Guid.NewGuid()}{dictationFileExtension}");
			return Path.Combine(recordingFolderPath, filename);
		}
	}
}
