/*
 * Drives the interactive lookup that attaches a patient, then a visit or orders, to a recorded
 * dictation, and fills the prompt text shown in the recording controller.
 * RestartPatientSearchAsync runs two searches in a row through SearchForArtifactsAsync. The first
 * search finds the patient. The second search finds the visit or orders, using the chosen
 * patient's code as its query parameter. QueryArtifactsAsync does one server round trip for a
 * search window: it builds the query, fills the result rows and chooses the preselected row. The
 * chosen rows are written back onto the dictation through ApplyArtifactSearchSelectionsAsync, and
 * the method loops back to the patient search when the user goes back from the second search.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Shell;
using Solridex.InSync.Common;
using Solridex.InSync.Devices;
using Solridex.InSync.HeaderConfigurations;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.Database;
using Solridex.InSync.Subsystems.Database.Entities;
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
using Solridex.InSync.Windows.Home;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Recording;
using Solridex.InSync.Windows.Recording.ViewModels;
using Solridex.InSync.Windows.Tickets;
using Solridex.Model.HeaderConfiguration.Searching;
using Solridex.Veracode.Cleansers;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using NAudio.CoreAudioApi.Interfaces;



namespace Solridex.InSync
{
    public partial class App : Application, IArchiveManagementSink, ICacheManagementSink, IDeviceManagementSink, IAudioPlayerSubsystemListenerSink, IFootPedalSubsystemSink, IHomeControllerSink, IJobSubsystemListener, INetworkSubsystemListener, IOperationSubsystemSink, IPACSSubsystemListenerSink, IPreferencesListenerSink, ISessionListenerSink, IUploadListenerSink, IUploadManagementSink, IMicrophoneManagementSubsystemListenerSink, IPreferencesSink, ISystemTrayManagementSink, ITicketSubsystemSink, IVersionSubsystemSink, IWindowsHookSink
    {
        #region Methods

        /// <summary>
        /// Copies the value matching the prompt type from the job into the controller's prompt
        /// text. A missing value becomes an empty string. Prompt types without a case here, such as
        /// None, leave the existing prompt text unchanged.
        /// </summary>
        private static void UpdatePromptText(RecordingControllerViewModel recordingControllerViewModel, RecordedDictationViewModel job, DocumentTypePromptType promptType)
        {
            switch (promptType)
            {
                case DocumentTypePromptType.PatientID:
                    {
                        // The code typed on the job takes priority over the code of the attached
                        // patient entity.
                        recordingControllerViewModel.PromptText = job.PatientCode ?? job.Patient?.Code ?? string.Empty;
                        break;
                    }
                case DocumentTypePromptType.AccountNumber:
                    {
                        recordingControllerViewModel.PromptText = job.AccountNumber ?? job.Appointment?.AccountNumber ?? string.Empty;
                        break;
                    }
                case DocumentTypePromptType.OrderNumber:
                    {
                        var orders = job.Orders;
                        // A null order list counts as zero orders.
                        switch (orders?.Count ?? 0)
                        {
                            case 0:
                                {
                                    // With no order entities attached, the order number stored on
                                    // the job itself is used.
                                    recordingControllerViewModel.PromptText = job.OrderNumber ?? string.Empty;
                                    break;
                                }
                            case 1:
                                {
                                    recordingControllerViewModel.PromptText = orders.First().OrderNumber ?? string.Empty;
                                    break;
                                }
                            default:
                                {
                                    // With two or more orders there is no single number to show,
                                    // so the prompt is blanked.
                                    recordingControllerViewModel.PromptText = string.Empty;
                                    break;
                                }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs the patient search and then the dependent visit or order search. If the user
        /// presses Go Back in the second search, the method calls itself and starts again from the
        /// patient search, so each Go Back adds one more level of await. When a search ends without
        /// a selection, only the data tied to that step is cleared.
        /// </summary>
        private async Task RestartPatientSearchAsync(
            ServiceProxy.ServiceProxy proxy,
            Labels labels,
            Solridex.Model.HeaderConfiguration.Searching.SearchingConfiguration patientSearching,
            Solridex.Model.HeaderConfiguration.Searching.SearchingConfiguration artifactSearching,
            DocumentTypePromptType promptType,
            string promptText,
            Uri artifactSearchURL,
            Subsystems.Operation.Operation operation,
            RecordingControllerViewModel controller,
            RecordedDictationViewModel job,
            ISessionToken sessionToken,
            CancellationToken cancellationToken)
        {
            // Perform patient search.
            var patientSearchResult = await this.SearchForArtifactsAsync(
                proxy,
                ArtifactSearchOptions.ShowWindowBeforeSearching |
                    ArtifactSearchOptions.ShowRemoveAllButton |
                    ArtifactSearchOptions.ShowEmptyResults,
                patientSearching,
                null,
                null,
                promptType,
                promptText,
                controller,
                job,
                labels,
                sessionToken,
                artifactSearchURL,
                operation,
                cancellationToken);
            // No result, or a null row list, means no patient was chosen. The appointment and
            // orders hang off the patient, so they are cleared together with it.
            if (patientSearchResult.DidNotFindResult)
            {
                // Clear selected patient.
                job.Patient = null;
                job.Appointment = null;
                job.Orders.Clear();
                return;
            }
            else if (patientSearchResult.Rows == null)
            {
                job.Patient = null;
                job.Appointment = null;
                job.Orders.Clear();
                return;
            }

            // Get search results
            Func<ServiceProxy.Containers.HeaderConfigurationSearchRowContainer, bool> isPatientPreselectionFunction =
                (row) => patientSearchResult.Rows.Any((i) => i.Id == row.Id);
            // Writes the selected patient rows onto the job and takes the first resulting entity.
            // The second search needs this patient because it is keyed by the patient's code.
            var patient = (await this.ApplyArtifactSearchSelectionsAsync(
                sessionToken,
                job,
                patientSearching.Target,
                patientSearchResult.Rows,
                recordingControllerViewModel,
                cancellationToken)).Cast<PatientViewModel>().First();

            // Perform artifact search.
            var options = ArtifactSearchOptions.ShowRemoveAllButton |
                ArtifactSearchOptions.ShowGoBackButton |
                ArtifactSearchOptions.ShowSingleResult |
                ArtifactSearchOptions.HideSearchButton;
            // Only order searches allow several rows to be checked, because a job can hold many
            // orders but only one appointment.
            if (artifactSearching.Target == "Order")
            {
                options = options | ArtifactSearchOptions.AllowMultipleSelections;
            }
            // Builds the fixed query for the second search: a single parameter that matches the
            // patient Id field against the selected patient's code. Because QueryArtifactsAsync
            // receives non-null parameters, it uses them instead of the on-screen criteria.
            Func<PatientViewModel, List<Solridex.Model.HeaderConfiguration.QueryParameterFieldData>> createPatientParameters =
                (entity) => new List<Solridex.Model.HeaderConfiguration.QueryParameterFieldData>()
                {
                    new Solridex.Model.HeaderConfiguration.QueryParameterFieldData
                    {
                        Field = Solridex.Model.HeaderConfiguration.Fields.PatientField.Id.ToField(),
                        Data = new Solridex.Model.HeaderConfiguration.TextData{Data= entity.Code},
                    },
                };
            // The preselection function checks rows whose Id equals the Id of any row returned by
            // the patient search.
            var artifactSearchResult = await this.SearchForArtifactsAsync(
                proxy,
                options,
                artifactSearching,
                createPatientParameters(patient),
                isPatientPreselectionFunction,
                promptType,
                promptText,
                controller,
                job,
                labels,
                sessionToken,
                artifactSearchURL,
                operation,
                cancellationToken);
            // Go Back discards the second search and repeats the whole flow with the same prompt
            // and tokens.
            if (artifactSearchResult.DidUserGoBack)
            {
                await RestartPatientSearchAsync(
                    proxy,
                    labels,
                    patientSearching,
                    artifactSearching,
                    promptType,
                    promptText,
                    artifactSearchURL,
                    operation,
                    controller,
                    job,
                    sessionToken,
                    cancellationToken);
                return;
            }
            else if (artifactSearchResult.DidNotFindResult)
            {
                // Clear artifact.
                job.Appointment = null;
                job.Orders.Clear();
                return;
            }
            else if (artifactSearchResult.Rows == null)
            {
                job.Appointment = null;
                job.Orders.Clear();
                return;
            }

            // Process selected artifact.
            await this.ApplyArtifactSearchSelectionsAsync(
                sessionToken,
                job,
                artifactSearching.Target,
                artifactSearchResult.Rows,
                recordingControllerViewModel,
                cancellationToken);
        }

        /// <summary>
        /// Runs one search request for a search window and loads the results into the view model.
        /// It returns the raw row containers from the server. While the request runs, IsSearching
        /// stays true. Afterwards the view model's SelectedResult holds the preselected row, and
        /// SearchMessage holds either a count summary or an error text.
        /// </summary>
        private async Task<List<Solridex.InSync.ServiceProxy.Containers.HeaderConfigurationSearchRowContainer>> QueryArtifactsAsync(
            ArtifactSearchViewModel searchViewModel,
            ServiceProxy.ServiceProxy proxy,
            Solridex.Model.HeaderConfiguration.Searching.SearchingConfiguration searchConfiguration,
            List<Solridex.Model.HeaderConfiguration.QueryParameterFieldData> initialQueryParameters,
            Func<ServiceProxy.Containers.HeaderConfigurationSearchRowContainer, bool> isPreselectionFunction,
            DocumentTypePromptType promptType,
            String promptText,
            RecordingControllerViewModel recordingController,
            RecordedDictationViewModel currentDictation,
            Labels labels,
            ISessionToken sessionToken,
            Uri artifactSearchURL,
            Subsystems.Operation.Operation operation,
            CancellationToken cancellationToken)
        {
            // Filter by patient visit parameters set in session detail form.
            var patientVisitFilters = new List<Solridex.Model.HeaderConfiguration.FieldData>();
            // Adds a filter only for values the dictation actually has, so a dictation with no
            // location, for example, is not narrowed by location.
            Action<Solridex.Model.HeaderConfiguration.Fields.HeaderFieldProperty, Uri> addUriFilterIfValid = (field, data) =>
            {
                if (data != null)
                {
                    patientVisitFilters.Add(new Solridex.Model.HeaderConfiguration.FieldData
                    {
                        Field = new Solridex.Model.HeaderConfiguration.Fields.HeaderField { Property = field }.ToField(),
                        Data = new Solridex.Model.HeaderConfiguration.UriData { Data = data },
                    });
                }
            };
            addUriFilterIfValid(Solridex.Model.HeaderConfiguration.Fields.HeaderFieldProperty.Clinician, currentDictation.User?.Id);
            addUriFilterIfValid(Solridex.Model.HeaderConfiguration.Fields.HeaderFieldProperty.Location, currentDictation.Location?.Id);
            addUriFilterIfValid(Solridex.Model.HeaderConfiguration.Fields.HeaderFieldProperty.DocumentType, currentDictation.DocumentType?.Id);

            // Build query.
            var parameters = initialQueryParameters;
            // Caller-supplied parameters replace the search form entirely. Only when none are
            // given are the form's valid criteria turned into parameters; invalid criteria are
            // skipped.
            if (parameters == null)
            {
                parameters = new List<Solridex.Model.HeaderConfiguration.QueryParameterFieldData>();
                foreach (var criterion in searchViewModel.Criteria)
                {
                    if (criterion.IsValid)
                    {
                        var field = criterion.GetField();
                        var data = criterion.GetData();
                        var parameter = new Solridex.Model.HeaderConfiguration.QueryParameterFieldData { Field = field, Data = data };
                        parameters.Add(parameter);
                    }
                }
            }
            var query = new Solridex.Model.HeaderConfiguration.Searching.Query
            {
                Sources = searchConfiguration.Sources,
                Columns = searchConfiguration.Columns.Select((i) => i.Field).ToList(),
                Parameters = parameters,
                Filters = patientVisitFilters,
            };

            // Starts as an empty list so that a failed or cancelled request still returns an empty
            // list rather than null.
            var rows = new List<Solridex.InSync.ServiceProxy.Containers.HeaderConfigurationSearchRowContainer>();
            searchViewModel.IsSearching = true;
            searchViewModel.SearchMessage = string.Empty;
            try
            {
                // Old rows are removed before the request, so a failure leaves the window empty
                // rather than showing stale results.
                searchViewModel.Results.Clear();
                var containers = await proxy.PostArtifactSearchAsync(
                    query,
                    artifactSearchURL,
                    sessionToken,
                    cancellationToken);

                // Process response.
                RawDataVisitor visitor = new RawDataVisitor();
                Solridex.Model.HeaderConfiguration.FieldVisitors.StringHashFieldVisitor tagFieldVisitor =
                    new Solridex.Model.HeaderConfiguration.FieldVisitors.StringHashFieldVisitor();
                bool didFindPreselection = false;
                rows = containers.ToList();
                foreach (var container in rows)
                {
                    // Create result.
                    var result = new ArtifactSearchRowViewModel
                    {
                        Id = container.Content.Id,
                        PatientLink = container.PatientLink,
                        PatientVisitLink = container.PatientVisitLink,
                        PatientOrderLink = container.PatientOrderLink,
                    };

                    // Set preselection
                    if (isPreselectionFunction(container))
                    {
                        result.IsChecked = true;
                        didFindPreselection = true;
                    }

                    // Add missing columns.
                    foreach (var column in searchConfiguration.Columns)
                    {
                        // Every configured column gets a null entry first, so each row has a key
                        // for every column even when the server sent no value for it. The date
                        // lookup further down relies on this when it indexes FieldValues directly.
                        var columnTag = column.Field.ApplyVisitor(tagFieldVisitor);
                        result.FieldValues[columnTag] = null;
                    }

                    // Add columns with data.
                    foreach (var field in container.Content.Fields)
                    {
                        var fieldTag = field.Field.ApplyVisitor(tagFieldVisitor);
                        // Server values overwrite the null placeholders. Fields outside the
                        // configured columns are also added under their own tags.
                        result.FieldValues[fieldTag] = field.Data?.ApplyVisitor(visitor);
                    }

                    // Add result.
                    searchViewModel.Results.Add(result);
                }

                // Preselect prompt
                if (!didFindPreselection && promptType != DocumentTypePromptType.None && !string.IsNullOrEmpty(promptText))
                {
                    foreach (var result in searchViewModel.Results)
                    {
                        string promptFieldTag;
                        switch (promptType)
                        {
                            case DocumentTypePromptType.PatientID:
                                promptFieldTag = Solridex.Model.HeaderConfiguration.Fields.PatientField.Id.ApplyVisitor(tagFieldVisitor);
                                break;
                            case DocumentTypePromptType.AccountNumber:
                                promptFieldTag = Solridex.Model.HeaderConfiguration.Fields.PatientVisitField.AccountNumber.ApplyVisitor(tagFieldVisitor);
                                break;
                            case DocumentTypePromptType.OrderNumber:
                                promptFieldTag = Solridex.Model.HeaderConfiguration.Fields.OrderField.OrderNumber.ApplyVisitor(tagFieldVisitor);
                                break;
                            default:
                                promptFieldTag = null;
                                break;
                        }
                        if (result.FieldValues.TryGetValue(promptFieldTag, out object promptFieldValue))
                        {
                            if (promptFieldValue is string resultValue)
                            {
                                result.IsChecked = string.Equals(resultValue, promptText, StringComparison.InvariantCultureIgnoreCase);
                            }
                        }
                    }
                }

                // Get search target translation.
                var translation = GetSearchTargetLabel(searchConfiguration.Target, labels, false);
                // If the target has no label, the status message stays empty.
                if (translation != null)
                {
                    // Update search status message.
                    if (rows.Count == 0)
                    {
                        // The label is lower-cased and pluralised with a trailing "s". For
                        // example, three rows of a label "Visit" give "3 visits found.", one row
                        // gives "1 visit found.", and none gives "No visits found.".
                        searchViewModel.SearchMessage = string.Format("No {0}s found.", translation.ToLowerInvariant());
                    }
                    else if (rows.Count == 1)
                    {
                        searchViewModel.SearchMessage = string.Format("1 {0} found.", translation.ToLowerInvariant());
                    }
                    else
                    {
                        searchViewModel.SearchMessage = string.Format("{0} {1}s found.", rows.Count, translation.ToLowerInvariant());
                    }
                }

                // Preselect appointment closest to the dictation's date dicated.
                searchViewModel.SelectedResult = searchViewModel.Results.FirstOrDefault((r) => r.IsChecked);
                // When nothing is checked, a visit search picks the latest visit dated on or
                // before the dictation date. Either the admit date column or the department date
                // column is used, whichever configured column comes first. The dictation date is
                // read from the controller's current dictation, not from the currentDictation
                // parameter.
                if (searchViewModel.SelectedResult == null && searchConfiguration.Target == "PatientVisit" && recordingController.CurrentDictation.DateDictated != null)
                {
                    // Create an invalid date to compare against.
                    var previousDate = DateTimeOffset.MinValue;

                    // Find column that contains patient visit date.
                    var dateColumn = searchConfiguration.Columns
                        .Where((c) =>
                            (c.Field.Source == "PatientVisit"
                                && c.Field.Attribute == Solridex.Model.HeaderConfiguration.Fields.PatientVisitFieldProperty.AdmitDate.ToString())
                            || (c.Field.Source == "PatientVisit"
                                && c.Field.Attribute == Solridex.Model.HeaderConfiguration.Fields.PatientVisitFieldProperty.DeparmentDate.ToString()))
                        .Select((c) => c.Field.ApplyVisitor(tagFieldVisitor))
                        .FirstOrDefault();

                    // Select tag for date field.
                    if (!String.IsNullOrEmpty(dateColumn))
                    {
                        // Find result with a date that is closer to the dictation's date dictated.
                        foreach (var result in searchViewModel.Results)
                        {
                            // Rows whose date cell is not a DateTime are skipped. For example,
                            // with visits on day 1, day 5 and day 12 and a dictation on day 10,
                            // day 1 is taken first and then replaced by day 5. Day 12 is after the
                            // dictation date and is ignored, so day 5 ends up selected.
                            if (result.FieldValues[dateColumn] is DateTime currentDate)
                            {
                                // Validated 2 dates.
                                if (previousDate < currentDate && currentDate <= recordingController.CurrentDictation.DateDictated)
                                {
                                    searchViewModel.SelectedResult = result;
                                    previousDate = currentDate;
                                }
                            }
                        }
                    }
                }

                // Preselect first result.
                if (searchViewModel.SelectedResult == null)
                {
                    // As the final fallback the first row is selected; with no rows,
                    // SelectedResult is null.
                    searchViewModel.SelectedResult = searchViewModel.Results.FirstOrDefault();
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception) { searchViewModel.SearchMessage = "An error occurred while searching."; }
            finally
            {
                // Indicate that the search is over.
                searchViewModel.IsSearching = false;
            }
            // If processing fails after the request succeeds, the returned list still holds every
            // row from the server, even though the view model may be only partly filled. A
            // cancelled search returns quietly with no message, while any other failure sets the
            // error message.
            return rows;
        }

        #endregion Methods
    }
}
