/*
 * Hands this application's own service instances to the archive management subsystem and runs the
 * patient and artifact searches that fill in a dictation job's patient, appointment and orders.
 * Prompt-driven searches (OnDisplayArtifactSearchAsync) and PACS-driven searches
 * (SearchForPacsArtifactsAsync) each build search criteria and preselection delegates. Both then
 * hand off to OnArtifactSearchAsync, which searches first for a patient and then for artifacts of
 * the target type named in the job's header configuration. Every stage writes its outcome straight
 * into the RecordedDictationViewModel, either by clearing fields or through
 * ApplyArtifactSearchSelectionsAsync. SearchForAttachedOrdersAsync skips the patient stage and
 * queries orders for an already known appointment.
 */
using Solridex.InSync.HeaderConfigurations;
using Solridex.InSync.ServiceProxy.Containers;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.Subsystems.Analytics;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.Database;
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
using Solridex.InSync.Subsystems.UploadManagement;
using Solridex.InSync.Subsystems.Versions;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Recording.ViewModels;
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Searching;
using Fields = Solridex.Model.HeaderConfiguration.Fields;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;

namespace Solridex.InSync {
    public partial class App : Application, IArchiveManagementSink, ICacheManagementSink, IDeviceManagementSink, IAudioPlayerSubsystemListenerSink, IFootPedalSubsystemSink, IHomeControllerSink, IJobSubsystemListener, INetworkSubsystemListener, IOperationSubsystemSink, IPACSSubsystemListenerSink, IPreferencesListenerSink, ISessionListenerSink, IUploadListenerSink, IUploadManagementSink, IMicrophoneManagementSubsystemListenerSink, IPreferencesSink, ISystemTrayManagementSink, ITicketSubsystemSink, IVersionSubsystemSink, IWindowsHookSink {
        /// <summary>
        /// Explicit interface members return the app's own fields on each access, so the archive
        /// subsystem uses the same cache, proxy, encryption, hash and analytics instances as the
        /// rest of the application.
        /// </summary>
        CacheManagementSubsystem IArchiveManagementSink.CacheManagementSubsystem => cacheManagement;

        ServiceProxy.ServiceProxy IArchiveManagementSink.ServiceProxy => serviceProxy;

        IEncryptionSinkWithoutSalt IArchiveManagementSink.DeviceUploadEncryptionSink => deviceUploadEncryptionSink;

        HashAlgorithm IArchiveManagementSink.HashAlgorithm => hashAlgorithm;

        AnalyticsSubsystem IArchiveManagementSink.AnalyticsSubsystem => analyticsSubsystem;

        /// <summary>
        /// Looks up the Order artifacts whose patient visit URI equals appointment.Id, asking only
        /// for the order URI column, and replaces the job's orders with the result.
        /// </summary>
        async Task SearchForAttachedOrdersAsync(RecordingControllerViewModel recordingControllerViewModel, RecordedDictationViewModel job, AppointmentViewModel appointment, Operation operation) {
            try {
                // The wrapped token is disposed when the using block ends, so both awaited calls
                // below must complete inside it.
                using (var wrappedCancellationToken = CreateWrappedArtifactSearchCancellationToken()) {
                    var cancellationToken = wrappedCancellationToken.CancellationToken;
                    var session = recordingControllerViewModel.CurrentSession;
                    var sessionToken = session.SessionToken;
                    // The login record for the current session supplies the artifact search
                    // endpoint used for the post.
                    var login = databaseSubsystem.GetLogin(session);
                    var patientVisitID = appointment.Id;
                    var artifactSearchURL = login.ArtifactSearchURL;
                    // A single parameter restricts the Order source to the appointment's visit; no
                    // filters are sent.
                    var query = new Query {
                        Sources = new List<string> {
                            "Order"
                        },
                        Columns = new List<Field> {
                            Fields.OrderField.URI.ToField()
                        },
                        Filters = null,
                        Parameters = new List<QueryParameterFieldData> {
                            new QueryParameterFieldData {
                                Field = Fields.PatientVisitField.URI.ToField(),
                                Data = new UriData {
                                    Data = patientVisitID
                                }
                            }
                        }
                    };
                    var response = await serviceProxy.PostArtifactSearchAsync(query, artifactSearchURL, (ISessionToken) sessionToken, cancellationToken);
                    // A null response and an empty response are treated the same: existing orders
                    // are cleared in place and nothing is applied.
                    if (response is null || response.Count() == 0) {
                        job.Orders.Clear();
                        return;
                    }
                    // The target is passed as "Order" so the returned rows are applied to the job
                    // as orders.
                    await ApplyArtifactSearchSelectionsAsync(sessionToken, job, "Order", response, recordingControllerViewModel, cancellationToken);
                }
            } catch (OperationCanceledException) {
                throw;
            } catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Builds patient criteria from whichever PACS identifiers are present, preselects a
        /// matching patient row, and then runs the two-stage search with
        /// AutomaticallySelectResults.
        /// </summary>
        async Task SearchForPacsArtifactsAsync(RecordingControllerViewModel recordingControllerViewModel, RecordedDictationViewModel job, PACSData data, Operation operation) {
            var recordingPreferences = recordingControllerViewModel.RecordingPreferences;
            // Missing preferences count as search enabled; when search is disabled this returns
            // without touching the job, unlike the prompt path, which still stores the prompt.
            if (recordingPreferences?.IsSearchDisabled ?? false) {
                return;
            }
            var patientSearchCriteria = new List<QueryParameterFieldData>();
            // In the second stage, artifacts are looked up by the chosen patient's Code, sent as
            // PatientField.Id text.
            var artifactSearchCriteriaFunction = new Func<PatientViewModel, List<QueryParameterFieldData>>(entity => {
                return new List<QueryParameterFieldData> {
                    new QueryParameterFieldData {
                        Field = Fields.PatientField.Id.ToField(),
                        Data = new TextData {
                            Data = entity.Code
                        }
                    }
                };
            });
            var additionalPatientSearchResults = new List<Column>();
            var additionalArtifactSearchResults = new List<Column>();
            // Runs before the PACS fields below are read, with the same recording controller, job
            // and data.
            UpdatePacsArtifactSearchCriteria(recordingControllerViewModel, job, data);
            // Each non-empty identifier adds a criterion and also requests a result column for
            // that field, so the preselection function below can find the value in the returned
            // rows.
            if (!string.IsNullOrEmpty(data.PatientID)) {
                var field = Fields.PatientField.Id.ToField();
                patientSearchCriteria.TryAddTextData(field, data.PatientID);
                additionalPatientSearchResults.Add(new Column {
                    Field = field
                });
            }
            if (!string.IsNullOrEmpty(data.AccountNumber)) {
                var field = Fields.PatientVisitField.AccountNumber.ToField();
                patientSearchCriteria.TryAddTextData(field, data.AccountNumber);
                additionalPatientSearchResults.Add(new Column {
                    Field = field
                });
            }
            if (!string.IsNullOrEmpty(data.OrderNumber)) {
                var field = Fields.PatientVisitField.OrderNumber.ToField();
                patientSearchCriteria.TryAddTextData(field, data.OrderNumber);
                additionalPatientSearchResults.Add(new Column {
                    Field = field
                });
            }
            if (!string.IsNullOrEmpty(data.OrderOrderNumber)) {
                var field = Fields.OrderField.OrderNumber.ToField();
                patientSearchCriteria.TryAddTextData(field, data.OrderOrderNumber);
                additionalPatientSearchResults.Add(new Column {
                    Field = field
                });
            }
            // Picks one field by priority: order order number, then visit order number, then
            // account number, then patient ID. A row is preselected only if its source is that
            // field's source and its value for that field equals one of the criteria. For example,
            // with PatientID and AccountNumber both set, AccountNumber wins, so a row that matches
            // only on patient ID is not preselected.
            var patientPreselectionFunction = new Func<HeaderConfigurationSearchRowContainer, bool>(row => {
                var selectionField = default(Field);
                if (patientSearchCriteria.Any(i => i.Field.Equals(Fields.OrderField.OrderNumber.ToField()))) {
                    selectionField = Fields.OrderField.OrderNumber.ToField();
                } else if (patientSearchCriteria.Any(i => i.Field.Equals(Fields.PatientVisitField.OrderNumber.ToField()))) {
                    selectionField = Fields.PatientVisitField.OrderNumber.ToField();
                } else if (patientSearchCriteria.Any(i => i.Field.Equals(Fields.PatientVisitField.AccountNumber.ToField()))) {
                    selectionField = Fields.PatientVisitField.AccountNumber.ToField();
                } else if (patientSearchCriteria.Any(i => i.Field.Equals(Fields.PatientField.Id.ToField()))) {
                    selectionField = Fields.PatientField.Id.ToField();
                } else {
                    // With no criteria at all, no row is preselected.
                    return false;
                }
                if (row.Content.Source != selectionField.Source) {
                    return false;
                }
                var rowFieldData = row.Content.Fields.FirstOrDefault(i => i.Field.Equals(selectionField));
                if (rowFieldData is null) {
                    return false;
                }
                return patientSearchCriteria.Any(i => i.Equals(rowFieldData));
            });
            // An artifact row is preselected when its Id equals the Id of any row chosen in the
            // patient stage.
            var artifactPreselectionFunction = new Func<List<HeaderConfigurationSearchRowContainer>, HeaderConfigurationSearchRowContainer, bool>(
                (rows, row) => rows.Any(i => i.Id == row.Id)
            );
            // With no document type on the job, the prompt type falls back to None.
            await OnArtifactSearchAsync(recordingControllerViewModel, job, promptType: job.DocumentType?.PromptType ?? DocumentTypePromptType.None, promptText: recordingControllerViewModel.PromptText, patientSearchCriteria, additionalPatientSearchResults, patientPreselectionFunction, artifactSearchCriteriaFunction, additionalArtifactSearchResults, artifactPreselectionFunction, criteriaOptions: ArtifactCriteriaOptions.AutomaticallySelectResults, operation);
        }

        /// <summary>
        /// Used when search is disabled. It clears the patient, appointment, orders and all three
        /// identifiers, then stores the prompt text in the one identifier that matches the prompt
        /// type and refreshes the prompt display.
        /// </summary>
        void ApplyPromptToJob(RecordingControllerViewModel recordingControllerViewModel, RecordedDictationViewModel job, DocumentTypePromptType promptType, string promptText, Operation operation) {
            job.Patient = null;
            job.Appointment = null;
            // Orders gets a fresh collection here, while the search paths clear the existing
            // collection in place.
            job.Orders = new ObservableCollection<OrderViewModel>();
            job.PatientCode = null;
            job.AccountNumber = null;
            job.OrderNumber = null;
            switch (promptType) {
                case DocumentTypePromptType.AccountNumber:
                    job.AccountNumber = promptText;
                    break;
                case DocumentTypePromptType.OrderNumber:
                    job.OrderNumber = promptText;
                    break;
                case DocumentTypePromptType.PatientID:
                // PatientID, None and any other unlisted type all store the text as the patient
                // code.
                default:
                    job.PatientCode = promptText;
                    break;
            }
            UpdatePromptText(recordingControllerViewModel, job, promptType);
        }

        /// <summary>
        /// Handles a prompt the user typed. The patient preselection always returns false, so the
        /// user picks the patient, and criteria options are None, so artifact results are not
        /// auto-selected.
        /// </summary>
        async Task OnDisplayArtifactSearchAsync(RecordingControllerViewModel recordingControllerViewModel, RecordedDictationViewModel job, DocumentTypePromptType promptType, string promptText, Operation operation) {
            var recordingPreferences = recordingControllerViewModel.RecordingPreferences;
            if (recordingPreferences?.IsSearchDisabled ?? false) {
                // When search is disabled, the prompt is still recorded on the job, just without a
                // lookup.
                ApplyPromptToJob(recordingControllerViewModel, job, promptType, promptText, operation);
                return;
            }
            var artifactSearchCriteriaFunction = new Func<PatientViewModel, List<QueryParameterFieldData>>(entity => {
                return new List<QueryParameterFieldData> {
                    new QueryParameterFieldData {
                        Field = Fields.PatientField.Id.ToField(),
                        Data = new TextData {
                            Data = entity.Code
                        }
                    }
                };
            });
            var patientPreselectionFunction = new Func<HeaderConfigurationSearchRowContainer, bool>(row => {
                return false;
            });
            var artifactPreselectionFunction = new Func<List<HeaderConfigurationSearchRowContainer>, HeaderConfigurationSearchRowContainer, bool>(
                (rows, row) => rows.Any(i => i.Id == row.Id)
            );
            var patientSearchCriteria = new List<QueryParameterFieldData>();
            var additionalPatientSearchResults = new List<Column>();
            var additionalArtifactSearchResults = new List<Column>();
            // A null or empty prompt adds no criteria. OnArtifactSearchAsync then shows the
            // patient stage with ShowSingleResult instead of HideSearchButton.
            if (!string.IsNullOrEmpty(promptText)) {
                switch (promptType) {
                    case DocumentTypePromptType.AccountNumber:
                        patientSearchCriteria.TryAddTextData(Fields.PatientVisitField.AccountNumber.ToField(), promptText);
                        break;
                    case DocumentTypePromptType.OrderNumber:
                        // An order-number prompt matches the order's own order number, not the
                        // visit's order number that the PACS path can also use.
                        patientSearchCriteria.TryAddTextData(Fields.OrderField.OrderNumber.ToField(), promptText);
                        break;
                    case DocumentTypePromptType.PatientID:
                    default:
                        patientSearchCriteria.TryAddTextData(Fields.PatientField.Id.ToField(), promptText);
                        break;
                }
            }
            await OnArtifactSearchAsync(recordingControllerViewModel, job, promptType, promptText, patientSearchCriteria, additionalPatientSearchResults, patientPreselectionFunction, artifactSearchCriteriaFunction, additionalArtifactSearchResults, artifactPreselectionFunction, criteriaOptions: ArtifactCriteriaOptions.None, operation);
        }

        /// <summary>
        /// Runs the two-stage search: load the job's header configuration, search for and apply a
        /// patient, then search for and apply artifacts for that patient. The user may go back and
        /// restart the patient search from the second stage.
        /// </summary>
        async Task OnArtifactSearchAsync(RecordingControllerViewModel recordingControllerViewModel, RecordedDictationViewModel job, DocumentTypePromptType promptType, string promptText, List<QueryParameterFieldData> patientSearchCriteria, List<Column> additionalPatientSearchResults, Func<HeaderConfigurationSearchRowContainer, bool> patientPreselectionFunction, Func<PatientViewModel, List<QueryParameterFieldData>> artifactSearchCriteriaFunction, List<Column> additionalArtifactSearchResults, Func<List<HeaderConfigurationSearchRowContainer>, HeaderConfigurationSearchRowContainer, bool> artifactPreselectionFunction, ArtifactCriteriaOptions criteriaOptions, Operation operation) {
            try {
                using (var wrappedCancellationToken = CreateWrappedArtifactSearchCancellationToken()) {
                    var cancellationToken = wrappedCancellationToken.CancellationToken;
                    var session = recordingControllerViewModel.CurrentSession;
                    var sessionToken = session.SessionToken;
                    var proxy = serviceProxy;
                    // The header configuration supplies both search definitions, and the artifact
                    // target string is read from it.
                    var dictationHeaderConfiguration = await GetDictationHeaderConfigurationAsync(job, session, cancellationToken);
                    var patientSearching = dictationHeaderConfiguration.Configuration.PatientSearching;
                    var artifactSearching = dictationHeaderConfiguration.Configuration.ArtifactSearching;
                    var artifactSearchTarget = artifactSearching.Target;
                    var client = databaseSubsystem.GetClient(session);
                    var login = databaseSubsystem.GetLogin(session);
                    databaseSubsystem.TryGetLabelsForClient(client.Id, out var labels);
                    // Example: no criteria gives ShowSingleResult; one or more criteria give
                    // HideSearchButton.
                    var patientOptions = patientSearchCriteria.Count == 0 ? ArtifactSearchOptions.ShowSingleResult : ArtifactSearchOptions.HideSearchButton;
                    // Extra result columns are appended to the loaded patient configuration only
                    // when no column with the same field exists yet, and the field's source is
                    // added if it is not already listed.
                    foreach (var column in additionalPatientSearchResults) {
                        var field = column.Field;
                        if (!patientSearching.Columns.Any(i => i.Field.Equals(field))) {
                            patientSearching.Columns.Add(column);
                            if (!patientSearching.Sources.Any(i => i == field.Source)) {
                                patientSearching.Sources.Add(field.Source);
                            }
                        }
                    }
                    // Once this try is entered, the prompt text is refreshed on every exit,
                    // including early returns and exceptions.
                    try {
                        var artifactSearchURL = login.ArtifactSearchURL;
                        var selectedPatient = await SearchForArtifactsAsync(proxy, patientOptions, patientSearching, patientSearchCriteria, patientPreselectionFunction, promptType, promptText, recordingControllerViewModel, job, labels, sessionToken, artifactSearchURL, operation, cancellationToken);
                        // Whether no patient was found or no rows came back, patient, appointment
                        // and orders are all cleared and the artifact stage is skipped.
                        if (selectedPatient.DidNotFindResult) {
                            job.Patient = null;
                            job.Appointment = null;
                            job.Orders.Clear();
                            return;
                        }
                        if (selectedPatient.Rows is null) {
                            job.Patient = null;
                            job.Appointment = null;
                            job.Orders.Clear();
                            return;
                        }
                        // Only the first applied result is used, cast to PatientViewModel; First
                        // throws if the apply step returns no items.
                        var selectedPatientViewModel = (await ApplyArtifactSearchSelectionsAsync(sessionToken, job, patientSearching.Target, selectedPatient.Rows, recordingControllerViewModel, cancellationToken)).Cast<PatientViewModel>().First();
                        // Example: criteria None with target "Order" adds ShowSingleResult and
                        // AllowMultipleSelections; with AutomaticallySelectResults and target
                        // "Order", the result is AutomaticallySelectResults plus
                        // AllowMultipleSelections, without ShowSingleResult.
                        var artifactSearchOptions = ArtifactSearchOptions.ShowRemoveAllButton | ArtifactSearchOptions.ShowGoBackButton | ArtifactSearchOptions.HideSearchButton;
                        if (criteriaOptions.HasFlag(ArtifactCriteriaOptions.AutomaticallySelectResults)) {
                            artifactSearchOptions |= ArtifactSearchOptions.AutomaticallySelectResults;
                        } else if (artifactSearchTarget == "Order") {
                            artifactSearchOptions |= ArtifactSearchOptions.ShowSingleResult;
                        }
                        if (artifactSearchTarget == "Order") {
                            artifactSearchOptions |= ArtifactSearchOptions.AllowMultipleSelections;
                        }
                        // Artifact columns are added only when absent; unlike the patient stage,
                        // sources are left unchanged.
                        foreach (var column in additionalArtifactSearchResults) {
                            var field = column.Field;
                            if (!artifactSearching.Columns.Any(i => i.Field.Equals(field))) {
                                artifactSearching.Columns.Add(column);
                            }
                        }
                        // The criteria come from the patient just applied. The preselection
                        // closure compares each row with the patient-stage rows, copying them to a
                        // list on each call.
                        var selectedArtifact = await SearchForArtifactsAsync(proxy, artifactSearchOptions, artifactSearching, artifactSearchCriteriaFunction.Invoke(selectedPatientViewModel), (row) => {
                            return artifactPreselectionFunction.Invoke(selectedPatient.Rows.ToList(), row);
                        }, promptType, promptText, recordingControllerViewModel, job, labels, sessionToken, artifactSearchURL, operation, cancellationToken);
                        // Going back is checked before the other results and hands off to
                        // RestartPatientSearchAsync with the same configurations and token.
                        if (selectedArtifact.DidUserGoBack) {
                            await RestartPatientSearchAsync(proxy, labels, patientSearching, artifactSearching, promptType, promptText, artifactSearchURL, operation, recordingControllerViewModel, job, sessionToken, cancellationToken);
                            return;
                        }
                        // When no artifact is found, the selected patient is kept but the
                        // appointment and orders are cleared.
                        if (selectedArtifact.DidNotFindResult) {
                            job.Appointment = null;
                            job.Orders.Clear();
                            return;
                        }
                        if (selectedArtifact.Rows is null) {
                            job.Appointment = null;
                            job.Orders.Clear();
                            return;
                        }
                        // The artifact rows are applied under the configured target, for example
                        // as orders when the target is "Order".
                        await ApplyArtifactSearchSelectionsAsync(sessionToken, job, artifactSearchTarget, selectedArtifact.Rows, recordingControllerViewModel, cancellationToken);
                    } finally {
                        // Runs after every outcome of the inner block, so the prompt display
                        // reflects whatever the job now holds.
                        UpdatePromptText(recordingControllerViewModel, job, promptType);
                    }
                }
            } catch (OperationCanceledException) {
                throw;
            } catch (Exception) {
                throw;
            }
        }
    }
}
