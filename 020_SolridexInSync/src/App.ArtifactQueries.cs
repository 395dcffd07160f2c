/*
 * Runs the artifact search for the App, which finds patient, visit or order rows through the
 * service proxy and returns the rows that were chosen. SearchForArtifactsAsync is the entry point.
 * Unless the options ask for the window first, it queries straight away and gives the rows to
 * RetrieveAutoSelectionArtifactQueryResultsAsync, which may settle the choice without any user
 * input. Otherwise it builds an ArtifactSearchWindow, wires the view model's commands, shows the
 * window as a dialog, and maps the checked or selected view-model rows back to the queried rows by
 * Id. The ArtifactSearchOptions flags decide which of these paths is taken.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Solridex.DataFlow;
using Solridex.InSync.ServiceProxy.Containers;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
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
using Solridex.InSync.Windows.ArtifactSearch;
using Solridex.InSync.Windows.Home;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Recording;
using Solridex.InSync.Windows.Recording.ViewModels;
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Searching;

namespace Solridex.InSync
{
    /// <summary>
    /// logic for the main application.
    /// </summary>
    public partial class App : IWindowsHookSink,
                               IOperationSubsystemSink,
                               IPreferencesListenerSink,
                               IFootPedalSubsystemSink,
                               IPACSSubsystemListenerSink,
                               IAudioPlayerSubsystemListenerSink,
                               ISessionListenerSink,
                               ICacheManagementSink,
                               IDeviceManagementSink,
                               IArchiveManagementSink,
                               IUploadManagementSink,
                               IUploadListenerSink,
                               IMicrophoneManagementSubsystemListenerSink,
                               IPreferencesSink,
                               ISystemTrayManagementSink,
                               ITicketSubsystemSink,
                               IVersionSubsystemSink,
                               IHomeControllerSink,
                               IJobSubsystemListener,
                               INetworkSubsystemListener
    {
        /// <summary>
        /// Decides whether a search can be settled without the dialog. It returns a result to use
        /// as the answer, or null to show the window. It counts the distinct entities found and
        /// branches on zero, one or many entities.
        /// </summary>
        private async Task<ArtifactSearchResult> RetrieveAutoSelectionArtifactQueryResultsAsync(
            ArtifactSearchViewModel viewModel, List<HeaderConfigurationSearchRowContainer> resultRows,
            ServiceProxy.ServiceProxy proxy, ArtifactSearchOptions searchOptions,
            SearchingConfiguration searchConfiguration, List<QueryParameterFieldData> initialQueryParameters,
            Func<HeaderConfigurationSearchRowContainer, bool> isPreselectionFunction,
            ISessionToken sessionToken, Operation operation,
            CancellationToken cancellationToken)
        {
            // Picks which link identifies an entity for the configured target. An unrecognised
            // target is counted by patient, the same as "Patient".
            Func<HeaderConfigurationSearchRowContainer, Uri> getLinkFunction;
            switch (searchConfiguration.Target)
            {
                case "Patient":
                    getLinkFunction = (i) => i.PatientLink;
                    break;
                case "PatientVisit":
                    getLinkFunction = (i) => i.PatientVisitLink;
                    break;
                case "Order":
                    getLinkFunction = (i) => i.PatientOrderLink;
                    break;
                default:
                    getLinkFunction = (i) => i.PatientLink;
                    break;
            }

            // Counts distinct non-null links. For example, rows whose patient links are A, A, B
            // and null give 2, so this counts entities rather than rows.
            var differentEntityIdsCount = resultRows
                                          .Where((i) => getLinkFunction(i) != null)
                                          .Select(getLinkFunction)
                                          .Distinct()
                                          .Count();
            // If nothing was found, the result has no rows unless empty results are to be shown
            // and auto-selection is off. In that case control reaches the final return null and
            // the window opens.
            if (differentEntityIdsCount == 0)
            {
                if (!((searchOptions & ArtifactSearchOptions.ShowEmptyResults) ==
                      ArtifactSearchOptions.ShowEmptyResults) ||
                    (searchOptions & ArtifactSearchOptions.AutomaticallySelectResults) ==
                      ArtifactSearchOptions.AutomaticallySelectResults)
                    return new ArtifactSearchResult {Rows = null};
            }
            else if (differentEntityIdsCount == 1)
            {
                // With exactly one entity, at least one row has a non-null link, so First() has a
                // row to return. That row is a default choice.
                var selectedSearchResult = resultRows.First();
                if (viewModel.SelectedResult != null)
                {
                    // Prefers the row the view model already has selected. Its Id is expected to
                    // be among resultRows.
                    selectedSearchResult = resultRows.First((i) => i.Id == viewModel.SelectedResult.Id);
                }

                // The single row is returned directly when single results are not to be shown, or
                // when auto-selection is on.
                if (!((searchOptions & ArtifactSearchOptions.ShowSingleResult) ==
                      ArtifactSearchOptions.ShowSingleResult) ||
                    (searchOptions & ArtifactSearchOptions.AutomaticallySelectResults) ==
                      ArtifactSearchOptions.AutomaticallySelectResults)
                    return new ArtifactSearchResult {Rows = new[] {selectedSearchResult}};

                // When the single result should be shown, a patient search can still skip the
                // window if the query already pinned down the patient, either by Id or by a full
                // name that matches.
                if (searchConfiguration.Target == "Patient")
                {
                    // A Patient.Id criterion counts as an exact match without any further check.
                    var exactMatchCriterion = initialQueryParameters.Any(i =>
                        i.Field.Source == "Patient" && i.Field.Attribute == "Id");
                    if (exactMatchCriterion)
                        return new ArtifactSearchResult {Rows = new[] {selectedSearchResult}};

                    // Only the first Patient.FullName criterion is compared.
                    var fullNameCriterion = initialQueryParameters.FirstOrDefault(i =>
                        i.Field.Source == "Patient" && i.Field.Attribute == "FullName");
                    if (fullNameCriterion != null)
                    {
                        var patientId = selectedSearchResult.PatientLink;
                        if (patientId != null)
                            try
                            {
                                // Fetches the patient record so the typed name can be compared
                                // with the stored full name.
                                var patientContainer =
                                    await proxy.GetPatientAsync(patientId, sessionToken, cancellationToken);
                                if (patientContainer.Content?.Name != null)
                                {
                                    var visitor = new HeaderConfigurations.DefaultStringDataVisitor();
                                    // Turns the criterion's data into a string with the default
                                    // visitor. A null Data gives a null string, which will not
                                    // equal a non-null name.
                                    var x = fullNameCriterion.Data?.ApplyVisitor(visitor);
                                    // Comparison ignores case, so a typed name that differs from
                                    // the stored one only in letter case still counts as an exact
                                    // match.
                                    if (string.Equals(x,
                                            patientContainer.Content.Name.FullName,
                                            StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        return new ArtifactSearchResult {Rows = new[] {selectedSearchResult}};
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // A failed lookup is logged as a warning only. Control then falls
                                // through to return null, and the user picks in the window.
                                traceSource.TraceEvent(TraceEventType.Warning, 0,
                                    "Unable to check exact match for patient full name: {0}", e);
                            }
                    }
                }
            }
            else if ((searchOptions & ArtifactSearchOptions.AutomaticallySelectResults) ==
                     ArtifactSearchOptions.AutomaticallySelectResults)
            {
                // With several entities, rows are picked automatically only when the
                // AutomaticallySelectResults flag is set. Without it, the method returns null.
                var rows = new List<HeaderConfigurationSearchRowContainer>();
                if ((searchOptions & ArtifactSearchOptions.AllowMultipleSelections) ==
                    ArtifactSearchOptions.AllowMultipleSelections)
                {
                    // Automatic multiple selection is only handled for order searches. Any other
                    // target gets a result with no rows.
                    if (searchConfiguration.Target != "Order")
                        return new ArtifactSearchResult {Rows = null};

                    //the extra bits to filter by the Ids of the selected
                    var checkedResults = resultRows.Where((i) =>
                        viewModel.Results.Any(j => j.Id == i.Id && j.IsChecked));

                    // If no row was checked, all rows are taken when they belong to exactly one
                    // visit. Three orders under one visit are all returned. Orders spread over two
                    // visits give no rows.
                    if (checkedResults.Count() == 0)
                    {
                        if (resultRows.Where((i) => i.PatientVisitLink != null).Select((i) => i.PatientVisitLink).Distinct().Count() != 1)
                            return new ArtifactSearchResult {Rows = null};
                        // Rows without a visit link are left out of this fallback.
                        checkedResults = resultRows.Where((i) => i.PatientVisitLink != null);
                    }

                    rows.AddRange(checkedResults);
                }
                else
                {
                    // Single-selection mode keeps one row: the view model's selection if there is
                    // one, otherwise the first row.
                    var selectedSearchResult = resultRows.First();
                    if (viewModel.SelectedResult != null)
                    {
                        selectedSearchResult = resultRows.First((i) => i.Id == viewModel.SelectedResult.Id);
                    }

                    rows.Add(selectedSearchResult);
                }

                return new ArtifactSearchResult {Rows = rows.ToArray()};
            }

            // Null tells SearchForArtifactsAsync that no automatic answer applies and the window
            // must be shown.
            return null;
        }

        /// <summary>
        /// Runs the whole search and returns the chosen rows. The DidNotFindResult and
        /// DidUserGoBack flags record the remove and go-back choices.
        /// </summary>
        private async Task<ArtifactSearchResult> SearchForArtifactsAsync(ServiceProxy.ServiceProxy proxy,
            ArtifactSearchOptions searchOptions, SearchingConfiguration searchConfiguration,
            List<QueryParameterFieldData> initialQueryParameters,
            Func<HeaderConfigurationSearchRowContainer, bool> isPreselectionFunction,
            DocumentTypePromptType promptType, string promptText, RecordingControllerViewModel recordingController,
            RecordedDictationViewModel currentDictation, Labels labels, ISessionToken sessionToken,
            Uri artifactSearchURL, Operation operation, CancellationToken cancellationToken)
        {
            // Without a search configuration nothing can be queried, so no rows are returned.
            if (searchConfiguration == null)
                return new ArtifactSearchResult {Rows = null};

            var viewModel = new ArtifactSearchViewModel
            {
                IsSearching = false,
                IsDone = false,
                RemoveAllButtonVisibility =
                    (searchOptions & ArtifactSearchOptions.ShowRemoveAllButton) ==
                    ArtifactSearchOptions.ShowRemoveAllButton
                        ? Visibility.Visible
                        : Visibility.Collapsed,
                BackButtonVisibility =
                    (searchOptions & ArtifactSearchOptions.ShowGoBackButton) ==
                    ArtifactSearchOptions.ShowGoBackButton
                        ? Visibility.Visible
                        : Visibility.Collapsed
            };
            // The command flows below are built on this source. The view model is only handed to
            // it just before the dialog opens.
            var viewModelSource = new Source<ArtifactSearchViewModel>();
            // rows holds the last query's rows. It is later used to map the chosen view-model rows
            // back to full rows by Id.
            var rows = new List<HeaderConfigurationSearchRowContainer>();

            // Unless the window must open first, the query runs now and auto-selection may answer
            // without the window ever being shown.
            if ((searchOptions & ArtifactSearchOptions.ShowWindowBeforeSearching) !=
                ArtifactSearchOptions.ShowWindowBeforeSearching)
            {
                viewModel.SearchButtonVisibility =
                    (searchOptions & ArtifactSearchOptions.HideSearchButton) ==
                    ArtifactSearchOptions.HideSearchButton
                        ? Visibility.Collapsed
                        : Visibility.Visible;

                // The first query is the only one given initialQueryParameters. Searches the user
                // runs later pass null instead.
                rows = await QueryArtifactsAsync(viewModel, proxy, searchConfiguration, initialQueryParameters,
                    isPreselectionFunction, promptType, promptText, recordingController, currentDictation, labels,
                    sessionToken, artifactSearchURL, operation, cancellationToken);
                var autoSelectionResult = await RetrieveAutoSelectionArtifactQueryResultsAsync(viewModel, rows, proxy, searchOptions,
                    searchConfiguration, initialQueryParameters, isPreselectionFunction, sessionToken, operation,
                    cancellationToken);
                // With auto-selection on, the auto-selection result is returned even when it is
                // null. Otherwise a null result falls through to the window.
                if (null != autoSelectionResult ||
                    (searchOptions & ArtifactSearchOptions.AutomaticallySelectResults) ==
                    ArtifactSearchOptions.AutomaticallySelectResults)
                    return autoSelectionResult;
            }

            // The command lambdas below set flags on this returnResult object. It is the same
            // object returned after the dialog closes, so those flags reach the caller.
            var returnResult = new ArtifactSearchResult();
            // The dialog is owned by the home window when there is one, otherwise by the compact
            // recording window, and it is centred over that owner.
            var window = new ArtifactSearchWindow {DataContext = viewModel, Owner = homeWindow ?? (Window)recordingCompactWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner, ShowInTaskbar = false};

            viewModel.CancelResult = new ActionCommand(() =>
            {
                viewModel.SelectedResult = null;
                viewModel.IsDone = true;
                // Setting DialogResult to false closes the dialog. ShowDialogAsync then yields
                // false, and the result has no rows.
                window.DialogResult = false;
            });
            // Unchecks every row and marks the outcome as "no result found", so the caller can
            // tell this apart from a plain cancel.
            viewModel.RemoveResults = new ActionCommand(() =>
            {
                foreach (var artifactSearchRowViewModel in viewModel.Results)
                {
                    artifactSearchRowViewModel.IsChecked = false;
                }

                returnResult.DidNotFindResult = true;
                returnResult.Rows = null;
                viewModel.SelectedResult = null;
                viewModel.IsDone = true;
            });
            // Marks that the user went back, with no rows, so the caller can return to an earlier
            // step.
            viewModel.GoBack = new ActionCommand(() =>
            {
                returnResult.DidUserGoBack = true;
                returnResult.Rows = null;
                viewModel.SelectedResult = null;
                viewModel.IsDone = true;
            });
            // Declared before the search command so that its lambda captures this variable. The
            // handler itself is only assigned when multiple selection is on.
            System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler = null;
            viewModel.SearchCommand = AsyncCommand.Create(
                viewModelSource.PropertyHasValue("IsSearching", i => i.IsSearching),
                async (i) =>
                {
                    // Criteria are updated from the current dictation before each search the user
                    // runs.
                    UpdateArtifactSearchCriteria(currentDictation, viewModel);
                    // Replaces rows, so the mapping after the dialog uses the latest search rather
                    // than the first one.
                    rows = await QueryArtifactsAsync(
                        viewModel, proxy, searchConfiguration, null, isPreselectionFunction, promptType, promptText,
                        recordingController, currentDictation, labels,
                        sessionToken, artifactSearchURL, operation, cancellationToken);

                    if (propertyChangedHandler != null)
                    {
                        foreach (var searchRow in viewModel.Results)
                        {
                            // Removing the handler before adding it keeps each row in
                            // viewModel.Results from holding it twice after repeated searches.
                            searchRow.PropertyChanged -= propertyChangedHandler;
                            searchRow.PropertyChanged += propertyChangedHandler;
                        }
                    }

                    if (viewModel.Results.Count != 0)
                        await window.SetFocusToSearchResultsAsync(viewModel);
                });

            bool useCheckBoxes = false;
            if ((searchOptions & ArtifactSearchOptions.AllowMultipleSelections) ==
                ArtifactSearchOptions.AllowMultipleSelections)
            {
                useCheckBoxes = true;
                // The placeholder URI stands in for a missing link. Two rows that both lack a
                // visit then produce the same key.
                var nullArtifactId = new Uri("null:");
                // The key combines patient and visit. A row with patient P and visit V gets "P V",
                // and one with patient P and no visit gets P followed by the placeholder.
                Func<ArtifactSearchRowViewModel, string> keyMaker = (r) =>
                    $"{r.PatientLink ?? nullArtifactId} {r.PatientVisitLink ?? nullArtifactId}";
                // Flips the check mark of the grid's selected row. Nothing happens when no row is
                // selected.
                viewModel.ToggleChecked = new ActionCommand(() =>
                {
                    ArtifactSearchRowViewModel row = window.dataGrid.SelectedItem as ArtifactSearchRowViewModel;
                    if (row == null)
                        return;
                    row.IsChecked = !row.IsChecked;
                });
                // Checking one row forces all other rows with a different
                // ID combination to become unchecked
                propertyChangedHandler = new System.ComponentModel.PropertyChangedEventHandler(
                    (propChangeSender, propChangeArgs) =>
                    {
                        if (!(propChangeSender is ArtifactSearchRowViewModel row)) return;

                        // Only reacts when a row becomes checked. Unchecking a candidate below
                        // raises this handler again, but it returns here, so the changes do not
                        // cascade.
                        if (propChangeArgs.PropertyName != nameof(row.IsChecked) || !row.IsChecked) return;

                        var keyForCheckedRow = keyMaker(row);
                        // Takes a snapshot of the checked rows before unchecking any. Only rows
                        // with the same patient and visit key stay checked together.
                        foreach (var candidate in viewModel.Results.Where(i => i.IsChecked).ToList())
                        {
                            if (keyMaker(candidate) != keyForCheckedRow)
                                candidate.IsChecked = false;
                        }
                    });
                // Attaches the handler to the rows present now. The search command re-attaches it
                // after every search.
                foreach (var viewModelResult in viewModel.Results)
                {
                    viewModelResult.PropertyChanged += propertyChangedHandler;
                }

                // In multiple-selection mode, ApplyResult is built on the checked rows of Results.
                // The actual rows are read back after the dialog closes.
                var searchResultFlow = viewModelSource.PropertyNotNull("Results", (i) => i.Results)
                    .CollectionPropertyFilter("IsChecked", (i) => i.IsChecked, (i) => i);
                viewModel.ApplyResult = CommandFactory.Create(searchResultFlow, i =>
                {
                    viewModel.IsDone = true;
                });
            }
            else
            {
                // In single-selection mode, ApplyResult is built on SelectedResult having a value.
                var searchResultFlow = viewModelSource.PropertyNotNull(nameof(viewModel.SelectedResult), i => i.SelectedResult);
                viewModel.ApplyResult = CommandFactory.Create(searchResultFlow, (i) =>
                {
                    viewModel.IsDone = true;
                });
            }

            // The leading underscore makes the following letter the WPF access key for this label.
            viewModel.RemoveSelectionsLabel =
                $"_No {GetSearchTargetLabel(searchConfiguration.Target, labels, useCheckBoxes)}";
            window.ApplySearchConfiguration(viewModel, recordingController, searchConfiguration, labels,
                initialQueryParameters);
            window.IncludeCheckBoxes(useCheckBoxes);

            // The array order is the sort priority: earlier fields sort first, and later ones only
            // break ties.
            string[] sortableFieldNames =
            {
                "Patient.Id", "Patient.LastName", "Patient.FullName", "Patient.FirstName", "PatientVisit.AccountNumber",
                "PatientVisit.AppointmentDate", "PatientVisit.AdmissionDate", "Order.OrderNumber"
            };
            foreach (string fieldName in sortableFieldNames)
            {
                // Appointment date gets a descending description before its ascending one. The
                // first description added decides the order, so newer appointments come first
                // among rows that tie on the earlier fields.
                if (fieldName.Equals("PatientVisit.AppointmentDate"))
                {
                    window.dataGrid.Items.SortDescriptions.Add(
                        new System.ComponentModel.SortDescription(
                            $"FieldValues[{fieldName}]",
                            System.ComponentModel.ListSortDirection.Descending));
                }
                window.dataGrid.Items.SortDescriptions.Add(
                    new System.ComponentModel.SortDescription(
                        $"FieldValues[{fieldName}]",
                        System.ComponentModel.ListSortDirection.Ascending));
            }
            // Refresh makes the grid apply the sort descriptions just added.
            window.dataGrid.Items.Refresh();

            window.Loaded += async(sender, e) => { await window.SetDefaultFocusAsync(viewModel); };

            viewModelSource.Fill(viewModel);
            // The dialog result is null or false unless the dialog was accepted.
            var result = await window.ShowDialogAsync(viewModel, cancellationToken);
            // The selection is read right after the dialog closes, before any later change can
            // replace it.
            var selectedResult = viewModel.SelectedResult;

            // A dialog that was not accepted returns no rows. The go-back and remove flags set by
            // the commands are kept.
            if (!result.GetValueOrDefault(false))
            {
                returnResult.Rows = null;
                return returnResult;
            }

            if (useCheckBoxes)
            {
                // The checked Ids are copied into a set here. The lazily evaluated Where below
                // filters rows against that fixed snapshot, not against the live check marks.
                var checkedIds = new HashSet<Uri>(viewModel.Results.Where((i) => i.IsChecked).Select(i => i.Id));
                var selectedResults =
                    rows.Where((row) => checkedIds.Contains(row.Id));
                returnResult.Rows = selectedResults;
                return returnResult;
            }

            // No selection, or no queried rows, means nothing was chosen.
            if (selectedResult == null || rows == null)
            {
                returnResult.Rows = null;
                return returnResult;
            }

            // Maps the selected view-model row back to the full row by Id. The selection is
            // expected to come from the latest rows.
            var singleSelectedResult = rows.First((i) => i.Id == selectedResult.Id);
            returnResult.Rows = new[] {singleSelectedResult};
            return returnResult;
        }
    }
}
