/*
 * Recording-screen operations for the App partial class: template and transcription searches,
 * opening a transcription for viewing, editing schedule settings, creating ad hoc dictations,
 * switching between full and compact recording views, and resetting audio cues. Each operation
 * reads the session, token, user and client from the recording controller or user session, calls
 * the service proxy, and writes the results back onto view models that the windows bind to. The
 * search and view operations take their cancellation token from a CreateWrapped... helper inside a
 * using block and raise an IsUpdating flag that a finally block lowers. AddNewDictationAsync
 * chains AddDictationToScheduleAsync, then OnDisplayArtifactSearchAsync and
 * OnPatientDataChangedAsync, which in turn runs DoTranscriptionSearchAsync. Most operations trace
 * Start and Stop, log cancellation as Information, and log and track other exceptions, sometimes
 * showing a message box.
 */
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.ServiceProxy.Extensions;
using Solridex.InSync.Subsystems.Analytics;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioCues;
using Solridex.InSync.Subsystems.Database;
using Solridex.InSync.Subsystems.Job;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.Tickets;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Recording;
using Solridex.InSync.Windows.Recording.ViewModels;
using Solridex.ShadowSync.Model;
using Solridex.Veracode.Cleansers;
using Solridex.WpfPatterns;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Solridex.InSync.Recording;
using Solridex.InSync.ServiceProxy.Containers;

namespace Solridex.InSync

{ // App partial class
    public partial class App
    {

        #region RecordingController Support

        /// <summary>
        /// Points the controller's template viewer at a template's media link and builds the header
        /// the viewer sends with its request. Errors are only traced, so a caller never sees a
        /// failure here.
        /// </summary>
        public void ViewTemplate(RecordingControllerViewModel recordingController, TemplateViewModel template, UserSessionViewModel session,
            Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(ViewTemplate));
            try
            {
                var viewTemplate = recordingController.ViewTemplate;
                // Without a viewer there is nothing to update, so no other argument is checked.
                if (viewTemplate == null) return;

                // Handle null template case
                if (template == null)
                {
                    // A null template clears both values, so the viewer no longer shows or
                    // authorizes a previous template.
                    viewTemplate.TemplateFileUri = null;
                    viewTemplate.AuthorizationHeader = null;
                    return;
                }

                // The null-conditional reads let a missing token or token type fall through to the
                // check below instead of throwing.
                var sessionToken = session.SessionToken;
                var token = sessionToken?.Token;
                var tokenType = sessionToken?.TokenType.ToAuthenticationScheme();
                // Returning here leaves any earlier TemplateFileUri and AuthorizationHeader in
                // place rather than clearing them.
                if (token == null || tokenType == null) return;

                //Set recording template for the view template
                viewTemplate.TemplateFileUri = template.MediaLink;
                // The header is the scheme followed by the raw token. For example, a scheme of
                // Bearer and a token of abc123 give "Authorization: Bearer abc123".
                viewTemplate.AuthorizationHeader = $"Authorization: {tokenType} {token}";
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    $"Exception in {nameof(ViewTemplate)}: {e}");
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Searches the server for document templates matching the dictation, adds the user's own
        /// dictation templates, picks a default and shows it. Failures never reach the caller:
        /// cancellation is logged as Information and other exceptions are logged and tracked.
        /// </summary>
        public async Task OnTemplateSearchAsync(RecordingControllerViewModel recordingControllerViewModel,
            RecordedDictationViewModel recordingDictation, Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(OnTemplateSearchAsync));
            try
            {
                using (var cancellationTokenWrapper = CreateWrappedDocumentTemplateCancellationToken())
                {
                    // Raised before any await so the UI can show a busy state. The inner finally
                    // lowers it on every exit, including the InvalidOperationException throws
                    // below.
                    recordingControllerViewModel.IsUpdatingTemplates = true;
                    try
                    {
                        var documentType = recordingDictation.DocumentType;
                        var location = recordingDictation.Location;
                        var user = recordingDictation.User;

                        // Each link from session to search URI is required. A missing one throws
                        // InvalidOperationException, which the outer catch logs and tracks like
                        // any service error.
                        var session = recordingControllerViewModel.CurrentSession ??
                                      throw new InvalidOperationException("currentSession is null");
                        var sessionToken = session.SessionToken ??
                                           throw new InvalidOperationException("sessionToken is null");
                        var currentUser = session.User ??
                                          throw new InvalidOperationException("user is null");
                        var client = currentUser.Client ??
                                     throw new InvalidOperationException("client is null");
                        var documentTemplateSearchUri = client.DocumentTemplateSearchUri ??
                                                        throw new InvalidOperationException(
                                                            "documentTemplateSearchUri is null");
                        
                        // Only the client id is required. A dictation without a document type,
                        // location or user sends a null id for that field.
                        var searchParameters = new DocumentTemplateInfo
                        {
                            Client = client.Id,
                            DocumentType = documentType?.Id,
                            Location = location?.Id,
                            User = user?.Id
                        };
                        var serviceDocuments = await serviceProxy.PostDocumentTemplateSearchAsync(sessionToken,
                            documentTemplateSearchUri, searchParameters, cancellationTokenWrapper.CancellationToken);
                        var documentTemplates = new List<DocumentTemplateViewModel>();
                        foreach (var serviceContainer in serviceDocuments)
                        {
                            // Every returned template gets the dictation's document type name as
                            // its Description, so all entries from one search share the same
                            // description.
                            var template = new DocumentTemplateViewModel
                            {
                                Id = serviceContainer.Id,
                                TemplateUri = serviceContainer.Location,
                                MediaLink = serviceContainer.MediaLink,
                                Description = documentType?.Name
                            };
                            documentTemplates.Add(template);
                        }
                        // The server results are sorted by Description before the controller sees
                        // them.
                        recordingControllerViewModel.DocumentTemplates = documentTemplates.ToList().OrderBy(i => i.Description);

                        // Add User's Dictation Templates
                        recordingControllerViewModel.DictationTemplates = session.User.DictationTemplates.ToList().OrderBy(i => i.Description);

                        // Server templates take priority. The first dictation template is used
                        // only when the search returned none. If both lists are empty the default
                        // is null, and ViewTemplate then clears the viewer.
                        TemplateViewModel defaultTemplate = recordingControllerViewModel.DocumentTemplates.FirstOrDefault();
                        defaultTemplate ??= recordingControllerViewModel.DictationTemplates.FirstOrDefault();
                        recordingControllerViewModel.CurrentTemplate = defaultTemplate;

                        ViewTemplate(recordingControllerViewModel, defaultTemplate, session, operation);
                    }
                    finally
                    {
                        // reset updating flag
                        recordingControllerViewModel.IsUpdatingTemplates = false;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0,
                    "Template search Canceled");
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "Error in {0}: {1}", nameof(OnTemplateSearchAsync), e);
                analyticsSubsystem.TrackException(e);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Looks up the patient's workflow items through the login's workflow search URL and lists
        /// the transcribed ones on the controller. Called from OnPatientDataChangedAsync with the
        /// dictation's patient code.
        /// </summary>
        public async Task DoTranscriptionSearchAsync(RecordingControllerViewModel recordingControllerViewModel,
            string patientCode,
            Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(DoTranscriptionSearchAsync));

            try
            {
                using (var cancellationTokenWrapper = CreateWrappedTranscriptionCancellationToken())
                {
                    recordingControllerViewModel.IsUpdatingTranscriptions = true;
                    try
                    {
                        // Cleared first, so if any check or the service call fails the controller
                        // shows no transcriptions rather than those of a previous patient.
                        recordingControllerViewModel.Transcriptions = null;
                        var session = recordingControllerViewModel.CurrentSession ??
                                      throw new InvalidOperationException("session is null");
                        var sessionToken = session.SessionToken ??
                                           throw new InvalidOperationException("sessionToken is null");
                        var user = session.User ??
                                   throw new InvalidOperationException("user is null");
                        var client = user.Client ??
                                     throw new InvalidOperationException("client is null");
                        // The search URI comes from the stored login for this session, not from
                        // the client record used for template searches.
                        var searchUri = databaseSubsystem.GetLogin(session)?.WorkflowSearchURL ??
                                        throw new InvalidOperationException("WorkflowSearchUri is null");
                        // Checked after the session chain, so a missing session is reported before
                        // a missing patient code.
                        if (patientCode == null) throw new InvalidOperationException("patientCode is null");

                        // Only the patient code is sent as search criteria.
                        var searchParameters = new WorkflowSearch
                        {
                            Patient = new Patient
                            {
                                Code = patientCode
                            }
                        };
                        var workflowSearchResults = await serviceProxy.PostWorkflowSearchAsync(sessionToken,
                            searchUri, searchParameters, cancellationTokenWrapper.CancellationToken);
                        var transcriptionResults = new List<TranscriptionViewModel>();
                        foreach (var workflowSearchResult in workflowSearchResults)
                        {
                            // Results that are not transcribed are dropped. For example, three
                            // results of which one is transcribed give a list of one.
                            if (workflowSearchResult.IsTranscribed)
                            {
                                var transcriptionResult = ViewModelFactory.Create(workflowSearchResult, client, cacheManagement);
                                transcriptionResults.Add(transcriptionResult);
                            }
                        }

                        recordingControllerViewModel.Transcriptions = transcriptionResults;
                    }
                    finally
                    {
                        // reset updating flag
                        recordingControllerViewModel.IsUpdatingTranscriptions = false;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0,
                    "Transcription Search Canceled");
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "Error in {0}: {1}", nameof(DoTranscriptionSearchAsync), e);
                analyticsSubsystem.TrackException(e);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Loads a transcription with its associates, signatures, comment and tags, shows it in the
        /// single view window, then downloads its document for display. Errors other than
        /// cancellation are logged, tracked and shown to the user.
        /// </summary>
        public async Task OnViewTranscriptionAsync(TranscriptionViewModel? currentTranscription,
            UserSessionViewModel userSession, Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(OnViewTranscriptionAsync));

            try
            {
                using (var cancellationTokenWrapper = CreateWrappedViewTranscriptionCancellationToken())
                {
                    var cancellationToken = cancellationTokenWrapper.CancellationToken;
                    // The format is fixed at XPS, so the switch below always selects
                    // XpsDocumentFormatUri and only XpsDocumentFileUri is filled in.
                    var formatType = Common.TranscriptionFormatFileType.XPS;
                    var transcriptionData = await serviceProxy.GetTranscriptionAsync(
                        userSession.SessionToken,
                        currentTranscription.TranscriptionUri, cancellationToken);
                    // The detail fetched from TranscriptionUri is merged into the existing view
                    // model, and it supplies the sub-resource URIs checked next.
                    var transcriptionViewModel = ViewModelFactory.Update(currentTranscription,
                        transcriptionData, userSession.User.Client, cacheManagement);
                    // Each sub-resource is fetched only when its URI is present. The fetches run
                    // one after another on the same token, so a cancellation stops at whichever
                    // one is running.
                    if (transcriptionViewModel.AssociatesUri is not null)
                    {
                        var associatesData =
                            await serviceProxy.GetTranscriptionAssociatesAsync(userSession.SessionToken,
                                transcriptionViewModel.AssociatesUri, cancellationToken);
                        var associateViewModels = ViewModelFactory.Create(associatesData, ViewModelFactory.Create);
                        transcriptionViewModel.Associates = new(associateViewModels);
                    }

                    if (transcriptionViewModel.SignaturesUri is not null)
                    {
                        var signaturesData = await serviceProxy.GetTranscriptionSignaturesAsync(userSession.SessionToken,
                            transcriptionViewModel.SignaturesUri, cancellationToken);
                        var signatureViewModels = ViewModelFactory.Create(signaturesData, ViewModelFactory.Create);
                        transcriptionViewModel.Signatures = new(signatureViewModels);
                    }

                    if (transcriptionViewModel.CommentUri is not null)
                    {
                        var comment = await serviceProxy.GetTranscriptionCommentAsync(userSession.SessionToken,
                            transcriptionViewModel.CommentUri, cancellationToken);
                        transcriptionViewModel.Comment = comment;
                    }

                    if (transcriptionViewModel.TagsUri is not null)
                    {
                        var tagsData = await serviceProxy.GetTranscriptionTagsAsync(userSession.SessionToken,
                            transcriptionViewModel.TagsUri, cancellationToken);
                        var tagViewModels = ViewModelFactory.Create(tagsData, ViewModelFactory.CreateTagViewModel);
                        transcriptionViewModel.Tags = new(tagViewModels);
                    }

                    // IsLoading starts true so the window opened below can show a loading state
                    // while the document is still downloading.
                    var viewTranscriptionViewModel = new ViewTranscriptionViewModel
                    {
                        IsLoading = true,
                        Transcription = transcriptionViewModel
                    };
                    try
                    {
                        // Only one view window exists at a time. A later call while it is open
                        // swaps in the new view model instead of opening a second window.
                        if (viewTranscriptionWindow is null)
                        {
                            viewTranscriptionWindow = new()
                            {
                                ViewTranscriptionViewModel = viewTranscriptionViewModel,
                                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                                Owner = MainWindow
                            };
                            // Clearing the field on close makes the next call create a fresh
                            // window.
                            viewTranscriptionWindow.Closed += (sender, args) => viewTranscriptionWindow = null;
                            viewTranscriptionWindow.Show();
                            analyticsSubsystem.TrackWindow(AnalyticsPages.ViewTranscription,
                                viewTranscriptionWindow);
                        }
                        else
                        {
                            viewTranscriptionWindow.ViewTranscriptionViewModel = viewTranscriptionViewModel;
                        }

                        // Maps the chosen format to the URI of the resource that locates the
                        // document file. An unmapped format gives null, and no download happens.
                        Uri? uri = formatType switch
                        {
                            Common.TranscriptionFormatFileType.PDF => transcriptionViewModel.PdfDocumentFormatUri,
                            Common.TranscriptionFormatFileType.Html => transcriptionViewModel.HtmlDocumentFormatUri,
                            Common.TranscriptionFormatFileType.TIFF => transcriptionViewModel.TiffDocumentFormatUri,
                            Common.TranscriptionFormatFileType.XPS => transcriptionViewModel.XpsDocumentFormatUri,
                            _ => null
                        };
                        if (uri is not null)
                        {
                            // A two-step download: this call resolves the file URI for the format,
                            // and the next call fetches the content of that file.
                            var documentFileUri = await serviceProxy.GetTranscriptionDocumentFormatAsync(
                                userSession.SessionToken, uri, cancellationToken);
                            switch (formatType)
                            {
                                case Common.TranscriptionFormatFileType.PDF:
                                    transcriptionViewModel.PdfDocumentFileUri = documentFileUri;
                                    break;
                                case Common.TranscriptionFormatFileType.Html:
                                    transcriptionViewModel.HtmlDocumentFileUri = documentFileUri;
                                    break;
                                case Common.TranscriptionFormatFileType.TIFF:
                                    transcriptionViewModel.TiffDocumentFileUri = documentFileUri;
                                    break;
                                case Common.TranscriptionFormatFileType.XPS:
                                    transcriptionViewModel.XpsDocumentFileUri = documentFileUri;
                                    break;
                            }

                            // With no file URI the window stays open with no stream, and no error
                            // is raised.
                            if (documentFileUri is not null)
                            {
                                var stream = await serviceProxy.GetTranscriptionFileAsync(
                                    userSession.SessionToken, documentFileUri, cancellationToken);
                                viewTranscriptionViewModel.TranscriptionStream = stream;
                            }
                        }
                    }
                    catch
                    {
                        // Any failure, cancellation included, clears the stream before rethrowing,
                        // so the window is not left with a partial document. The outer handlers
                        // then decide whether to show an error.
                        viewTranscriptionViewModel.TranscriptionStream = null;
                        throw;
                    }
                    finally
                    {
                        // Runs on success and on failure so the window never stays in its loading
                        // state.
                        viewTranscriptionViewModel.IsLoading = false;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0,
                    "View Transcription cancelled");
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "Error in {0}: {1}", nameof(OnViewTranscriptionAsync), e);
                analyticsSubsystem.TrackException(e);
                DisplayMessage(@"An error occurred while displaying a transcription.", @"Transcription Error",
                    MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Shows schedule settings as a modal dialog and, only if the user applied them, saves the
        /// filters, sort and hidden-appointment choice to preferences and refilters the schedule.
        /// </summary>
        private async Task OnViewScheduleSettingsAsync(RecordingControllerViewModel recordingControllerViewModel,
            UserSessionViewModel userSession, Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(OnViewScheduleSettingsAsync));
            try
            {
                var viewModel = CreateScheduleSettingsViewModel(userSession, operation);
                // The field holds the open dialog, and the Closed handler below resets it to null.
                scheduleSettingsWindow = new ScheduleSettingsWindow
                {
                    ScheduleSettingsViewModel = viewModel,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Owner = GetRecordingWindowOwner()
                };
                scheduleSettingsWindow.Closed += (sender, args) => scheduleSettingsWindow = null;
                analyticsSubsystem.TrackWindow(AnalyticsPages.ScheduleSettings, scheduleSettingsWindow);
                // Awaits until the dialog closes. CancellationToken.None means only the user can
                // end it.
                await scheduleSettingsWindow.ShowDialogAsync(viewModel, CancellationToken.None);
                // Closing without applying leaves preferences and the schedule unchanged.
                if (!viewModel.HasApplied) return;
                // Each filter is written with its selected state, so deselected entries are saved
                // as well as selected ones.
                foreach (var filter in viewModel.DictationStatusTypeFilters)
                {
                    preferences.AddScheduleDictationStatusType(filter.Value, filter.IsSelected);
                }

                foreach (var filter in viewModel.ScheduleResourceFilters)
                {
                    preferences.AddScheduleResource(filter.Value.Id, filter.IsSelected);
                }

                preferences.CurrentScheduleSort = viewModel.SelectedScheduleSort.Value;
                preferences.ShowHiddenAppointments = viewModel.ShowHiddenAppointments;
                // The sort goes to both preferences and the controller so that DoFilterSchedule,
                // run next, uses the new order.
                recordingControllerViewModel.SelectedScheduleSort = viewModel.SelectedScheduleSort.Value;
                DoFilterSchedule(recordingControllerViewModel, operation);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "Error in {0}: {1}", nameof(OnViewScheduleSettingsAsync), e);
                analyticsSubsystem.TrackException(e);
                DisplayMessage("An error occurred while displaying schedule settings.", "Schedule Settings Error",
                    MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Creates an ad hoc dictation, adds and activates it in the schedule, and optionally runs
        /// the automatic searches. It has no catch, so any exception, including cancellation,
        /// reaches the caller.
        /// </summary>
        public async Task<RecordedDictationViewModel> AddNewDictationAsync(
            RecordingControllerViewModel recordingController, UserViewModel user, Operation operation)
        {
            using var cancellationTokenWrapper = CreateWrappedDictationCancellationToken();
            // Get creation date from current date and scheduled date.
            var now = DateTimeOffset.Now;
            DateTimeOffset recordingStartDateTime;
            // The on-hold view has no schedule date, so the current moment is used unchanged.
            if (recordingController.IsOnHoldScheduleView)
            {
                // NB: since this register doesn't support date, use current date and time.
                recordingStartDateTime = now;
            }
            else
            {
                var currentScheduleDate = recordingController.CurrentScheduleDate;
                // Combines the viewed schedule day with the current time of day, using the local
                // offset for that day. For example, viewing 5 March at 14:07:30 local time gives
                // 5 March 14:07:30 with the local offset.
                recordingStartDateTime = new DateTimeOffset(new DateTime(currentScheduleDate.Year,
                    currentScheduleDate.Month, currentScheduleDate.Day, now.Hour, now.Minute,
                    now.Second, DateTimeKind.Local));
            }

            // The new dictation's file goes in the recording folder, and the current encryption
            // preference is passed in.
            var fileName = GetDictationFileName(RecordingFolderPath, preferences.UseEncryption);
            var dictation = ViewModelFactory.CreateNewRecordedDictation(fileName, Common.DictationStatuses.None, user, null, null,
                recordingStartDateTime, false, false);
            await AddDictationToScheduleAsync(recordingController, dictation, operation,
                cancellationTokenWrapper.CancellationToken);
            var recordingPreferences = recordingController.RecordingPreferences;
            // Automatic searches run only when preferences exist, search is not disabled, and
            // AutoSearchOnNewDictation is exactly true; a null setting counts as off.
            if (recordingPreferences is not null && !recordingPreferences.IsSearchDisabled)
            {
                if (recordingPreferences.AutoSearchOnNewDictation == true)
                {
                    // Without a document type the prompt type falls back to None.
                    await OnDisplayArtifactSearchAsync(recordingController, dictation,
                        dictation.DocumentType?.PromptType ?? DocumentTypePromptType.None, null, operation);
                    await OnPatientDataChangedAsync(recordingController, dictation, operation);
                }
            }

            // Set only after activation and the searches have finished.
            dictation.TrackDictation = "AdHoc";
            return dictation;
        }

        /// <summary>
        /// Marks the controller as holding changed data and un-hides a hidden dictation, clearing
        /// the stored hidden flag for its appointment. Exceptions are traced but not caught.
        /// </summary>
        private void OnRecordingDataChanged(RecordingControllerViewModel recordingController,
            RecordedDictationViewModel? recordedDictation, Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(OnRecordingDataChanged));
            try
            {
                recordingController.HasData = true;
                recordingController.HasChanged = true;
                // Only hidden dictations need the rest, so visible ones stop after the change
                // flags are set.
                if (!recordedDictation.IsHidden) return;
                recordedDictation.IsHidden = false;
                var appointmentId = recordedDictation.Appointment?.Id;
                // A dictation without an appointment is un-hidden in memory only, because the
                // hidden preference is kept per user and appointment.
                if (appointmentId is null) return;
                preferences.UpdateHiddenAppointment(recordingController.CurrentSession.UserId, appointmentId, false);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Reacts to a patient change: marks the data as changed, decides whether the patient code
        /// can still be edited, and refreshes the transcription list for the patient.
        /// </summary>
        private async Task OnPatientDataChangedAsync(RecordingControllerViewModel recordingController,
            RecordedDictationViewModel dictation, Operation operation)
        {
            OnRecordingDataChanged(recordingController, dictation, operation);
            // Editing is allowed only for a scheduled dictation (one with an appointment) that is
            // not finished recording and is not primary.
            recordingController.CanChangePatientCode = dictation.Appointment is not null &&
                                                                !dictation.IsRecordingComplete &&
                                                                !dictation.IsPrimary;
            // A typed patient code takes precedence over the code of the linked patient record.
            string? partialPatientCode = dictation.PatientCode ?? dictation.Patient?.Code;
            if (partialPatientCode is null)
            {
                // With no code at all there is nothing to search, so the list is cleared without
                // calling the service.
                recordingController.Transcriptions = null;
            }
            else
            {
                await DoTranscriptionSearchAsync(recordingController, partialPatientCode,
                        operation);
            }
        }

        /// <summary>
        /// Adds a dictation to the schedule, suspends the active one, activates the new one, then
        /// selects it and plays the new-dictation cue. Exceptions reach the caller.
        /// </summary>
        public async Task AddDictationToScheduleAsync(
            RecordingControllerViewModel recordingController, RecordedDictationViewModel dictation,
            Operation operation, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(AddDictationToScheduleAsync));
            try
            {
                // The dictation is added and filtered before activation, so it stays in the list
                // if activation throws.
                recordingController.ScheduleDictations.Add(dictation);
                DoFilterSchedule(recordingController, operation);
                // The flag is set only while the compact window is open, and only for the suspend
                // and activate steps. The finally block clears it whether those steps succeed or
                // fail.
                recordingController.DisableAutomaticNewDictationInCompactMode = recordingCompactWindow is not null;
                try
                {
                    // The current dictation is suspended before the new one is activated.
                    await SuspendActiveDictationAsync(recordingController, operation);
                    await jobSubsystem.ActivateDictationAsync(dictation, operation, cancellationToken);
                }
                finally
                {
                    recordingController.DisableAutomaticNewDictationInCompactMode = false;
                }

                // Selection and the audio cue happen only after a successful activation.
                recordingController.SelectedScheduleDictation = dictation;
                audioCuesSubsystem.PlayNewDictationCue();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
        
        /// <summary>
        /// Toggles the recording screen, using whether the compact window exists as the current
        /// state: no compact window means switch to compact, otherwise switch back to full.
        /// </summary>
        private async Task SwitchViewAsync(RecordingControllerViewModel recordingControllerViewModel, Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(SwitchViewAsync));

            try
            {
                analyticsSubsystem.TrackEvent(AnalyticsEvents.Action, AnalyticsPropertyKeys.CommandAction,
                    AnalyticsLabels.SwitchRecordingView);
                if (recordingCompactWindow is null)
                {
                    await SwitchToCompactRecordingScreenViewAsync(recordingControllerViewModel, operation);
                }
                else
                {
                    await SwitchToFullRecordingScreenViewAsync(recordingControllerViewModel);
                }
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    $"Error in {nameof(SwitchViewAsync)}: {e}");
                analyticsSubsystem.TrackException(e);
                DisplayMessage(@"An error occurred while switching the recording view.", @"Recording Error",
                    MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Copies the default paths of all eight audio cues onto the recording preferences view
        /// model. Any error is logged, tracked and shown as an update error.
        /// </summary>
        public void OnResetAudioCues(RecordingPreferencesViewModel recordingPreferences)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(OnResetAudioCues));

            try
            {
                // Only the view model is updated here; this method writes nothing back to
                // preferences.
                RecordingSounds recordingSounds = preferences.GetDefaultAudioCues();
                recordingPreferences.BeginningFilePath = recordingSounds.BeginningFilePath;
                recordingPreferences.EndFilePath = recordingSounds.EndFilePath;
                recordingPreferences.CompletedFilePath = recordingSounds.CompletedFilePath;
                recordingPreferences.FastForwardFilePath = recordingSounds.FastForwardFilePath;
                recordingPreferences.RewindFilePath = recordingSounds.RewindFilePath;
                recordingPreferences.NewDictationFilePath = recordingSounds.NewDictationFilePath;
                recordingPreferences.StartRecordingFilePath = recordingSounds.StartRecordingFilePath;
                recordingPreferences.StopRecordingFilePath = recordingSounds.StopRecordingFilePath;
            }
            catch (Exception error)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while updating recording settings: {0}", error);
                analyticsSubsystem.TrackException(error);
                DisplayMessage(@"An error occurred while updating recording settings.", @"Update Error", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #endregion RecordingController Support
    }
}
