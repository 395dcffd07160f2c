/*
 * Implements the App's callbacks for its subsystems: incoming PACS messages, preference changes,
 * session renewal, verification and change, and upload status, progress and completion. A PACS
 * message is first resolved to a user session, either by reusing the current session when its
 * available users match the message or by building credentials and attempting an automatic login.
 * A dictation is then built from the message data and added to the schedule for the appointment
 * day, followed by an artifact search and a patient-data update. Session changes reset or
 * repopulate the shared recording controller, home controller and switch-user view models. Upload
 * callbacks update the schedule, dictation log and home view, show tray notifications and purge
 * the archive. Several handlers wrap their work in Start/Stop trace events and turn exceptions
 * into a trace entry, an analytics exception and a message box.
 */
using Solridex.Encryption;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.Subsystems.Analytics;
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
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.InSync.Windows.Recording.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using ToolTipIcon = System.Windows.Forms.ToolTipIcon;

namespace Solridex.InSync
{
    public partial class App :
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
        /// Reuses the current session when at least one of its available users passes the name and
        /// client-code filters below; otherwise it picks a client, builds login credentials and
        /// returns the result of LoginAsync, which the caller treats as no session when it is null.
        /// </summary>
        private async Task<UserSessionViewModel> GetUserSessionForPACSMessageAsync(PACSMessage message, Operation operation)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(GetUserSessionForPACSMessageAsync));

            try
            {
                var userName = message?.Data?.UserName;
                var clientCode = message?.Data.ClientCode;

                var session = this.sessionSubsystem.GetCurrentSession();

                if (session != null)
                {
                    // Starts from every available user; the Where filters below narrow the set
                    // lazily and run only at the FirstOrDefault check.
                    var matchingUsers = session.User.AvailableUsers as IEnumerable<UserViewModel>;

                    if (!string.IsNullOrWhiteSpace(userName))
                    {
                        // Names are compared case-insensitively, so a message user "jsmith"
                        // matches an available user "JSmith".
                        matchingUsers = matchingUsers.Where(i => string.Equals(i.UserName, userName, StringComparison.CurrentCultureIgnoreCase));
                    }
                    else if (!this.preferences.PACSSettings.UseUserForUndefinedPACSMessage)
                    {
                        // With no user name and UseUserForUndefinedPACSMessage off, nothing can
                        // match, so the code falls through to the login path even when a session
                        // exists.
                        matchingUsers = Enumerable.Empty<UserViewModel>();
                    }

                    // The client filter stacks on the name filter; with no name, no code and the
                    // preference on, any available user matches and the current session is reused.
                    if (!string.IsNullOrWhiteSpace(clientCode))
                    {
                        matchingUsers = matchingUsers.Where(i => string.Equals(i.Client?.Code, clientCode, StringComparison.CurrentCultureIgnoreCase));
                    }

                    if (matchingUsers.FirstOrDefault() != null)
                    {
                        return session;
                    }
                }

                ClientViewModel client;

                // Client priority: the message's client code, then the default workstation client
                // unless it is unset or equal to Uris.None, else no client.
                if (!string.IsNullOrWhiteSpace(clientCode))
                {
                    client = this.cacheManagement.GetClient(clientCode);
                }
                else if (this.preferences.DefaultWorkstationClientId != null && this.preferences.DefaultWorkstationClientId != Solridex.InSync.Common.Uris.None)
                {
                    client = this.cacheManagement.GetClient(this.preferences.DefaultWorkstationClientId);
                }
                else
                {
                    client = null;
                }

                LoginCredentialsViewModel login;

                // A remembered login is looked up only when a client and a user name are both
                // known and the cache holds that user for that client.
                if (client != null && !string.IsNullOrWhiteSpace(userName))
                {
                    // Replaces the message code with the resolved client's Code, so when the
                    // default workstation client was used its code becomes ClientName in the
                    // fallback credentials below.
                    clientCode = client.Code;
                    var user = this.cacheManagement.GetUser(userName, client.Id);

                    if (user != null)
                    {
                        login = ViewModelFactory.Create(this.preferences.GetRememberedLogin(user.Id), this.authenticationEncryption);
                    }
                    else
                    {
                        login = null;
                    }
                }
                else
                {
                    login = null;
                }

                if (login == null)
                {
                    // Falls back to bare credentials holding only the name and client code; for
                    // example, a message with user "jsmith" whose user is not cached yields
                    // UserName "jsmith" and no remembered token.
                    if (!string.IsNullOrWhiteSpace(userName) || !string.IsNullOrWhiteSpace(clientCode))
                    {
                        login = new LoginCredentialsViewModel
                        {
                            UserName = userName,
                            ClientName = clientCode
                        };
                    }
                    else
                    {
                        // With neither a user name nor a client code there is nothing to identify
                        // the user, so LoginAsync receives null credentials.
                        login = null;
                    }
                }

                var options = LoginOptions.AttemptAutoLogin;

                return await this.LoginAsync(login, options, operation);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Picks the first available user whose name matches the message case-insensitively and,
        /// when the message has a client code, whose client code also matches; with a blank client
        /// code any client is accepted, and with no match the session's own user is returned.
        /// </summary>
        private UserViewModel GetPACSUser(PACSData data, UserSessionViewModel userSession)
        {
            var userName = data.UserName;
            var clientCode = data.ClientCode;

            return userSession.User.AvailableUsers
                .Select(u => new
                {
                    u = u,
                    userClientCode = u.Client?.Code
                })
                .Where(a =>
                    string.Equals(a.u.UserName, userName, StringComparison.CurrentCultureIgnoreCase) &&
                    (string.IsNullOrWhiteSpace(clientCode) || String.Equals(a.userClientCode, clientCode, StringComparison.CurrentCultureIgnoreCase)))
                .Select(a => a.u)
                .FirstOrDefault() ?? userSession.User;
        }

        /// <summary>
        /// Matches the message's document type code against each available type's ShortName,
        /// ignoring case; returns null when the code is blank or nothing matches.
        /// </summary>
        private DocumentTypeViewModel GetPACSDocumentType(PACSData data, UserViewModel user)
        {
            var documentTypeCode = data.DocumentTypeCode;

            return !string.IsNullOrWhiteSpace(documentTypeCode) ?
                user.AvailableDocumentTypes.FirstOrDefault(i => string.Equals(i.ShortName, documentTypeCode, StringComparison.CurrentCultureIgnoreCase)) :
                null;
        }

        /// <summary>
        /// Matches by LocationID equality; returns null when the data carries no location id or no
        /// available location has it.
        /// </summary>
        private LocationViewModel GetPACSLocation(PACSData data, UserViewModel user)
        {
            var locationId = data?.LocationID;

            return locationId != null ?
                user.AvailableLocations.FirstOrDefault(i => i.LocationID == locationId) :
                null;
        }

        /// <summary>
        /// Resolves a session, opens the recording screen, then builds the PACS dictation and adds
        /// it to the schedule for the appointment day, searching for artifacts and raising the
        /// patient-data change last so both act on the dictation already in the schedule.
        /// </summary>
        async Task IPACSSubsystemListenerSink.LoadPACSMessageAsync(PACSMessage message, Operation operation)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(IPACSSubsystemListenerSink.LoadPACSMessageAsync));

            try
            {
                var userSession = await this.GetUserSessionForPACSMessageAsync(message, operation);
                
                // No session could be found or logged in; the home window is brought forward only
                // if it already exists, and no dictation is created.
                if (userSession == null)
                {
                    if (this.homeWindow != null)
                    {
                        this.DisplayExistingHomeWindow(HomeTabs.Home);
                    }

                    return;
                }

                // These throws are caught by the handler below and shown as the PACS error
                // message.
                var data = message.Data ?? throw new InvalidOperationException("PACS Data is null");
                var recordingController = this.recordingControllerViewModel ?? throw new InvalidOperationException("Recording Controller is null");

                this.DisplayRecordingScreen(recordingController, userSession, operation);

                var user = this.GetPACSUser(data, userSession);

                var documentType = GetPACSDocumentType(data, user);
                var location = GetPACSLocation(data, user);

                // The wrapper is disposed when the dictation steps finish or throw; its token is
                // passed only to AddDictationToScheduleAsync.
                using (var cancellationTokenWrapper = this.CreateWrappedDictationCancellationToken())
                {
                    var cancellationToken = cancellationTokenWrapper.CancellationToken;

                    var fileName = App.GetDictationFileName(this.RecordingFolderPath, this.preferences.UseEncryption);
                    var pacsDictation = ViewModelFactory.Create(fileName, data, user, documentType, location);

                    // A message without an appointment date uses the current time, so the
                    // dictation lands on today's schedule.
                    var date = data.AppointmentDate ?? DateTimeOffset.Now;

                    // Reloads the schedule only when it shows another day or the on-hold view; for
                    // example, viewing day D with an appointment on day D+2 switches to D+2 and
                    // reloads before the dictation is added.
                    if (recordingController.CurrentScheduleDate.Date != date.Date || recordingController.IsOnHoldScheduleView)
                    {
                        recordingController.IsOnHoldScheduleView = false;
                        recordingController.CurrentScheduleDate = date.Date;
                        await this.LoadScheduleAsync(recordingController, userSession, operation);
                    }

                    pacsDictation.TrackDictation = "PACS";
                    await this.AddDictationToScheduleAsync(recordingController, pacsDictation, operation, cancellationToken);

                    this.UpdateRecordingControllerWithLocationCodes(recordingController, pacsDictation);

                    // Search for artifacts
                    await this.SearchForPacsArtifactsAsync(recordingController, pacsDictation, data, operation);

                    await this.OnPatientDataChangedAsync(recordingController, pacsDictation, operation);
                }
            }
            catch (Exception e)
            {
                // Covers the session lookup, login, lookups and schedule steps; every failure ends
                // in the same message box after tracing and analytics.
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while loading a dictation: {0}", e);

                this.analyticsSubsystem.TrackException(e);

                this.DisplayMessage("An error occurred while loading a PACS dictation.", "PACS Error", MessageBoxImage.Error);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        void IPACSSubsystemListenerSink.PACSMessageFailed()
        {
            this.DisplayMessage("An error occurred while starting a PACS dictation.", "PACS Error", MessageBoxImage.Error);
        }

        void IPreferencesListenerSink.OnEncryptionPreferencesChanged(bool useEncryption)
        {
        }

        void IPreferencesListenerSink.OnPACSCommunicationPreferencesChanged(PACSSettings pacsSettings)
        {
        }

        void IPreferencesListenerSink.OnMicrophoneSettingsChanged(PowerMicSettings powerMicSettings, MicrophoneSettings microphoneSettings)
        {
        }

        /// <summary>
        /// Pushes the new recording preferences to the options view model and the recording
        /// controller when each exists as its concrete type, and refreshes the home window's
        /// Topmost flag.
        /// </summary>
        void IPreferencesListenerSink.OnRecordingPreferencesChanged(RecordingPreferencesViewModel viewModel)
        {
            try
            {
                if (this.optionsViewModel.RecordingSettings is RecordingSettingsViewModel recordingSettingsViewModel)
                {
                    recordingSettingsViewModel.RecordingPreferences = viewModel;
                }

                if (this.homeWindow != null)
                {
                    // Topmost applies only while the Record tab is current; a null
                    // RecordScreenAlwaysOnTop counts as false, and any other tab clears Topmost.
                    this.homeWindow.Topmost = this.homeWindow.HomeControllerViewModel.CurrentTab == HomeTabs.Record ?
                        viewModel.RecordScreenAlwaysOnTop.GetValueOrDefault() :
                        false;
                }

                if (this.recordingControllerViewModel is RecordingControllerViewModel recordingControllerViewModel)
                {
                    recordingControllerViewModel.RecordingPreferences = viewModel;
                }
            }
            catch
            {
                // The exception is not traced or sent to analytics here; only the message box
                // reports it.
                this.DisplayMessage("An error occurred while updating recording preferences.", "Update Error", MessageBoxImage.Error);
            }
        }

        void IPreferencesListenerSink.OnSecurityPreferencesChanged(bool enableSaveDictation)
        {
            // Has no effect until the dictation log view model exists as a DictationLogViewModel.
            if (this.dictationLogViewModel is DictationLogViewModel dictationLogViewModel)
            {
                dictationLogViewModel.EnableSaveDictation = enableSaveDictation;
            }
        }

        /// <summary>
        /// Rebuilds the user lists and default prompt for the signed-in recording session; without
        /// a controller, session or user nothing is done, and exceptions are only traced, with no
        /// message box.
        /// </summary>
        void IPreferencesListenerSink.OnFavoritesChanged(Operation operation)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(IPreferencesListenerSink.OnFavoritesChanged));

            try
            {
                var recordingController = this.recordingControllerViewModel;
                var user = recordingController?.CurrentSession?.User;
                if (user == null)
                {
                    return;
                }

                this.PopulateUserLists(recordingController, user, operation);
                this.SetDefaultPromptForUserSession(recordingController);
            }
            catch (Exception e)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(IPreferencesListenerSink.OnFavoritesChanged)}: {e}");
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Returns false when there is no refresh token or the exchange returns null; on success
        /// the session's token is replaced and true is returned.
        /// </summary>
        async Task<bool> ISessionListenerSink.OnRenewSessionTokenAsync(UserSessionViewModel session, OAuthSessionToken sessionToken,
            Login login, CancellationToken cancellationToken)
        {
            var refreshToken = sessionToken.RefreshToken;

            if (refreshToken == null)
            {
                this.traceSource.TraceEvent(TraceEventType.Information, 0, "Invalid refresh token for session renewal");
                return false;
            }

            var clientId = Settings.Default.OAuthClientId;
            var deviceName = Environment.MachineName;

            var tokenResponse = await this.serviceProxy.ExchangeRefreshTokenAsync(clientId, refreshToken, this.Version, deviceName, cancellationToken);

            if (tokenResponse == null)
            {
                this.traceSource.TraceEvent(TraceEventType.Information, 0, "Refresh token exchange failed for session renewal");
                return false;
            }

            // The new refresh token is stored, encrypted, only for logins that remember the
            // password; a response without a refresh token clears the stored one.
            if (login?.RememberPassword ?? false)
            {
                login.RefreshToken = tokenResponse.RefreshToken != null ? this.authenticationEncryption.Encrypt(tokenResponse.RefreshToken) : null;
                this.preferences.UpdateRememberedLogin(login);
            }

            // The session token is replaced only after the exchange succeeded and any remembered
            // login was updated.
            session.SessionToken = tokenResponse;

            return true;
        }

        /// <summary>
        /// The server session counts as valid when fetching the token's user URL returns a user; a
        /// null user means it has expired.
        /// </summary>
        async Task<bool> ISessionListenerSink.OnVerifyServerSessionAsync(OAuthSessionToken sessionToken, CancellationToken cancellationToken)
        {
            var serverUser = await this.serviceProxy.GetUserAsync(sessionToken, sessionToken.UserURL, cancellationToken);

            if (serverUser == null)
            {
                this.traceSource.TraceEvent(TraceEventType.Information, 0, "Session expired on the server");

                return false;
            }

            return true;
        }

        /// <summary>
        /// Cancels recording tokens before suspending the active dictation, closes prompt windows,
        /// then either resets the recording controller to a signed-out state or fills it for the
        /// new session, and finally hands the session to the home and switch-user view models and
        /// rebuilds the log grid.
        /// </summary>
        async Task ISessionListenerSink.OnSessionChangedAsync(UserSessionViewModel authenticatedUser, Operation operation)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(ISessionListenerSink.OnSessionChangedAsync));

            try
            {
                this.CancelRecordingTokens();

                if (this.recordingControllerViewModel is RecordingControllerViewModel recordingController)
                {
                    await this.SuspendActiveDictationAsync(recordingController, operation);

                    this.CloseRecordingPromptWindows();

                    // A null session means sign-out: schedules and user lists become empty
                    // collections, defaults come from the cache's UserDefault entries, and the
                    // prompt falls back to PatientID.
                    if (authenticatedUser == null)
                    {
                        recordingController.UncompletedDictations = 0;
                        recordingController.IsOnHoldScheduleView = false;
                        recordingController.CurrentScheduleDate = DateTime.Today;
                        recordingController.ScheduleDictations = new System.Collections.ObjectModel.ObservableCollection<RecordedDictationViewModel>();
                        recordingController.FilteredScheduleDictations = new System.Collections.ObjectModel.ObservableCollection<RecordedDictationViewModel>();
                        recordingController.UserList = new System.Collections.ObjectModel.ObservableCollection<UserViewModel>();

                        recordingController.DefaultDocumentType = this.cacheManagement.GetDocumentType(Solridex.InSync.Common.Uris.UserDefault);
                        recordingController.DefaultLocation = this.cacheManagement.GetLocation(Solridex.InSync.Common.Uris.UserDefault);

                        recordingController.PromptLabel = this.GetPromptTypeLabel(DocumentTypePromptType.PatientID, null);
                        recordingController.PromptTextLength = this.GetPromptTextLength(DocumentTypePromptType.PatientID);
                        recordingController.CurrentSession = null;
                    }
                    else
                    {
                        var user = authenticatedUser.User;

                        // A user with no AvailableUsers gets an empty collection rather than null.
                        recordingController.UserList = user.AvailableUsers ?? new System.Collections.ObjectModel.ObservableCollection<UserViewModel>();
                        recordingController.UncompletedDictations = this.cacheManagement.FindRecordingDictations(user, true).Count();
                        // Any unfinished dictation for the user opens the on-hold view instead of
                        // the dated schedule; for example, a count of 2 sets IsOnHoldScheduleView
                        // to true.
                        recordingController.IsOnHoldScheduleView = recordingController.UncompletedDictations > 0;
                        recordingController.CurrentSession = authenticatedUser;

                        this.PopulateUserLists(recordingController, user, operation);
                        this.SetDefaultPromptForUserSession(recordingController);

                        await this.LoadScheduleAsync(recordingController, authenticatedUser, operation);

                        // When the compact recording window is open and nothing is being dictated,
                        // a new dictation is started for the session user.
                        if (this.recordingCompactWindow != null && recordingController.CurrentDictation == null)
                        {
                            await this.AddNewDictationAsync(recordingController, recordingController.CurrentSession.User, operation);
                        }
                    }
                }

                // These view models are updated whether or not a recording controller exists.
                if (this.homeControllerViewModel is HomeControllerViewModel homeController)
                {
                    homeController.UserSession = authenticatedUser;
                }

                if (this.switchUserViewModel != null)
                {
                    this.switchUserViewModel.UserSession = authenticatedUser;
                }

                this.BuildDictationLogGrid();
            }
            catch (Exception e)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while changing authentication: {0}", e);

                this.analyticsSubsystem.TrackException(e);

                this.DisplayMessage("An error occurred during authentication.", "Authentication Error", MessageBoxImage.Error);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The schedule and the dictation log are updated in separate try blocks, so a failure in
        /// one still lets the other run.
        /// </summary>
        Task IUploadListenerSink.OnUploadFileStatusChangedAsync(string uploadFileName, string archiveFileName)
        {
            if (this.recordingControllerViewModel is RecordingControllerViewModel recordingController)
            {
                try
                {
                    if (archiveFileName != null && uploadFileName != null)
                    {
                        // Only completed dictations (in the Uploading group) whose file name matches are switched to the
                        // archive file name and marked uploaded; others are left unchanged.
                        var scheduleDictation = recordingController.ScheduleDictations.FirstOrDefault(i => i.FileName != null && i.FileName == uploadFileName && i.DictationStatusType == Solridex.InSync.Common.DictationStatusTypes.Uploading);
                        // Only a schedule dictation whose file name equals the uploaded name and
                        // whose status type is Uploading is switched to the archive file name and
                        // given the InTransciption status.
                        if (scheduleDictation != null)
                        {
                            scheduleDictation.FileName = archiveFileName;
                            scheduleDictation.DictationStatus = Solridex.InSync.Common.DictationStatuses.InTransciption;
                        }
                    }
                }
                catch (Exception e)
                {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while updating the schedule: {0}", e);

                    this.analyticsSubsystem.TrackException(e);

                    this.DisplayMessage("An error occurred while loading the schedule.", "Display Error", MessageBoxImage.Error);
                }
            }

            if (this.dictationLogViewModel is DictationLogViewModel dictationLogViewModel)
            {
                try
                {
                    this.UpdateDictationLogFileStatus(dictationLogViewModel, uploadFileName, archiveFileName);
                }
                catch (Exception e)
                {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(IUploadListenerSink.OnUploadFileStatusChangedAsync)}: {e}");

                    this.analyticsSubsystem.TrackException(e);

                    this.OnLoadDictationLogFailed();
                }
            }

            // Completes synchronously; all work above runs before the task is returned.
            return Task.FromResult(0);
        }

        Task IUploadListenerSink.OnUploadProgressChangedAsync(int dictationsToUpload, DateTime lastUpload, bool hasUploaded, bool isUploading)
        {
            if (this.homeViewModel is HomeViewModel homeViewModel)
            {
                homeViewModel.LastUpload = lastUpload;
                homeViewModel.HasUploaded = hasUploaded;
                homeViewModel.DictationsToUpload = dictationsToUpload;
            }

            if (this.dictationLogViewModel is DictationLogViewModel dictationLogViewModel)
            {
                // Uploading is offered only with pending dictations and no upload running; for
                // example, 3 pending while isUploading is true gives false.
                dictationLogViewModel.CanUploadDictations = dictationsToUpload > 0 && !isUploading;
                dictationLogViewModel.IsUploading = isUploading;
            }

            return Task.FromResult(0);
        }

        /// <summary>
        /// Shows a 30-second tray notification whose click handling belongs to the
        /// UploadingTrayNotificationSink built with this App; a failure is traced, tracked and
        /// shown in a message box.
        /// </summary>
        void IUploadListenerSink.OnUploadsStarted()
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(IUploadListenerSink.OnUploadsStarted));

            try
            {
                var title = "Uploading dictations";
                var text = "InSync is uploading dictations. It is now safe to disconnect your device.\n\nClick here to view the dictation log.";
                var icon = ToolTipIcon.Info;

                this.systemTrayManagement.ShowNotification(new UploadingTrayNotificationSink(this), title, text, TimeSpan.FromSeconds(30), icon);
            }
            catch (Exception e)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", e);

                this.analyticsSubsystem.TrackException(e);

                this.DisplayMessage("An error occurred while displaying a notification", "Notification Error", MessageBoxImage.Error);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Records a success event, starts the archive purge, shows a summary tray notification,
        /// reloads and optionally displays or prints the dictation log, and awaits the purge last;
        /// with no catch, any exception reaches the caller after the Stop trace.
        /// </summary>
        async Task IUploadListenerSink.OnUploadsCompletedAsync(List<string> failedDictations, List<string> uploadedDictations, bool hasInactiveClient, bool hasConnectionError, bool displayDictationLog, bool printDictationLog)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(IUploadListenerSink.OnUploadsCompletedAsync));

            try
            {
                this.analyticsSubsystem.TrackEvent(AnalyticsEvents.Operation, AnalyticsPropertyKeys.OperationSucceeded, AnalyticsLabels.UploadDictations);

                var dictationRetentionTime = this.preferences.DaysToRetainDictations;
                var logRetentionTime = this.preferences.DaysToRetainDictationLog;
                // The third purge argument is 0 when any dictation failed and 21 otherwise.
                var purgeMinimumRetention = failedDictations.Count > 0 ? 0 : 21;

                // The purge task runs while the notification and log steps proceed and is awaited
                // at the end, so its exceptions surface only there.
                var purgeTask = this.archiveManagement.PurgeArchiveAsync(dictationRetentionTime, logRetentionTime, purgeMinimumRetention);

                var title = "Completed Uploads";
                string text;
                ToolTipIcon icon;

                // Checks run in order and the first true one wins; for example, failures plus a
                // connection error without an inactive client give the Info icon, and an inactive
                // client without failures also gives Info.
                if (failedDictations.Count > 0 && hasConnectionError && hasInactiveClient)
                {
                    icon = ToolTipIcon.Warning;
                    text = "InSync finished uploading, but some dictations could not be uploaded because the internet connection is unstable or the client was inactive. Please verify your internet connection and client. It is now safe to disconnect your device.\n\nClick here to view the dictation log.";
                }
                else if (failedDictations.Count > 0 && hasConnectionError)
                {
                    icon = ToolTipIcon.Info;
                    text = "InSync finished uploading, but some dictations could not be uploaded because the internet connection is unstable. Please verify your internet connection. It is now safe to disconnect your device.\n\nClick here to view the dictation log.";
                }
                else if (failedDictations.Count > 0 && hasInactiveClient)
                {
                    icon = ToolTipIcon.Warning;
                    text = "InSync finished uploading, but some dictations could not be uploaded because the client was inactive or there was an internal error. Please verify the client. It is now safe to disconnect your device.\n\nClick here to view the dictation log.";
                }
                else if (hasInactiveClient)
                {
                    icon = ToolTipIcon.Info;
                    text = "InSync finished uploading, but some dictations could not be uploaded because the client was inactive. Please verify the client. It is now safe to disconnect your device.\n\nClick here to view the dictation log.";
                }
                else if (failedDictations.Count > 0)
                {
                    icon = ToolTipIcon.Warning;
                    text = "InSync finished uploading, but some dictations could not be uploaded. Please try again later. It is now safe to disconnect your device. \n\nClick here to view the dictation log.";
                }
                else
                {
                    icon = ToolTipIcon.Info;
                    text = "InSync finished uploading all dictations. It is now safe to disconnect your device.\n\nClick here to view the dictation log.";
                }

                this.systemTrayManagement.ShowNotification(new UploadsCompletedTrayNotificationSink(this), title, text, TimeSpan.FromSeconds(30), icon);

                if (this.dictationLogViewModel != null)
                {
                    await this.LoadDictationLogAsync(this.dictationLogViewModel);
                }

                if (displayDictationLog)
                {
                    await this.DisplayHomeWindowAsync(HomeTabs.DictationLog);
                }

                // Printed items combine uploaded dictations read from the archive with failed ones
                // read from the uploading cache, uploaded first; isOnline is true only when a
                // current session exists.
                if (printDictationLog)
                {
                    var session = this.sessionSubsystem.GetCurrentSession();
                    var isOnline = session != null;

                    var dictationLogItems = new List<DictationLogItemViewModel>();

                    foreach (var dictation in uploadedDictations)
                    {
                        var result = this.cacheManagement.GetArchivedDictation(dictation);

                        dictationLogItems.Add(ViewModelFactory.Create(result, this.cacheManagement, session));
                    }

                    foreach (var dictation in failedDictations)
                    {
                        var result = this.cacheManagement.GetUploadingDictation(dictation);

                        dictationLogItems.Add(ViewModelFactory.Create(result, this.cacheManagement, session));
                    }

                    this.OnPrintDictations(dictationLogItems, $"Dictations uploaded on {DateTime.Now.ToShortDateString()}", session, isOnline, true);
                }

                // Awaited after all user-facing steps, so the notification and log do not wait for
                // the purge.
                await purgeTask;
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
    }
}
