/*
 * Turns artifact-search selections (a patient, a visit, or one or more orders) into view models on
 * the dictation being recorded, rewrites search and prompt text with the client location code, and
 * runs the login and password-change flows. ApplyArtifactSearchSelectionsAsync fetches containers
 * through serviceProxy and hands visit handling to ApplyPatientVisitSearchSelectionToJob, which
 * may also switch the recording controller's location list. The three Update methods act only when
 * UseClientLocationCodeOnArtifactSearch is on and databaseSubsystem finds the location, with the
 * workstation-default location replaced by the preferred workstation location id.
 * ProcessUserSessionLoginAsync does a two-step login and turns LoginException into failure
 * messages. ProcessLegacyLoginAsync and ProcessChangePasswordAsync build on it, and all login
 * results are returned as Success or Failure objects rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Solridex.FootPedals;
using Solridex.InSync.Common;
using Solridex.InSync.Subsystems;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.DeviceManagement;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.Database;
using Solridex.InSync.Subsystems.Database.Entities;
using Solridex.InSync.Subsystems.FootPedals;
using Solridex.InSync.Subsystems.Job;
using Solridex.InSync.Subsystems.Network;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.PACS;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.SystemTrayManagement;
using Solridex.InSync.Subsystems.Tickets;
using Solridex.InSync.Subsystems.UploadManagement;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.Subsystems.Versions;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.Windows;
using Solridex.InSync.Packages;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.InSync.Windows.Recording.ViewModels;
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Fields;
using Solridex.InSync.Wpf.ValueConverters;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Subsystems.Analytics;
using HeaderField = Solridex.Model.HeaderConfiguration.Field;
using Fields = Solridex.Model.HeaderConfiguration.Fields;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.ServiceProxy.Containers;
using System.Net.NetworkInformation;
using Solridex.InSync.Devices;
using Solridex.ShadowSync.Model;
using Solridex.Encryption;
using Microsoft.AppCenter;
using Solridex.InSync.Recording;

namespace Solridex.InSync
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, IArchiveManagementSink, ICacheManagementSink, IDeviceManagementSink, IAudioPlayerSubsystemListenerSink, IFootPedalSubsystemSink, IHomeControllerSink, IJobSubsystemListener, INetworkSubsystemListener, IOperationSubsystemSink, IPACSSubsystemListenerSink, IPreferencesListenerSink, ISessionListenerSink, IUploadListenerSink, IUploadManagementSink, IMicrophoneManagementSubsystemListenerSink, IPreferencesSink, ISystemTrayManagementSink, ITicketSubsystemSink, IVersionSubsystemSink, IWindowsHookSink
    {
        #region Search Dialog Helpers

        /// <summary>
        /// Maps a search target name to the client's own label, or to the English default when the
        /// client has none. For example, target "Order" with plural true and clientLabels.Orders
        /// null gives "Orders". Any other target, including a differently cased one, returns null.
        /// clientLabels is dereferenced for the three known targets, so it must be non-null for
        /// them.
        /// </summary>
        public static string GetSearchTargetLabel(string target, Labels clientLabels, bool plural = false)
        {
            switch (target)
            {
                case "Patient":
                    return plural ? (clientLabels.Patients ?? "Patients") : (clientLabels.Patient ?? "Patient");
                case "PatientVisit":
                    return plural ? (clientLabels.Appointments ?? "Appointments") : (clientLabels.Appointment ?? "Appointment");
                case "Order":
                    return plural ? (clientLabels.Orders ?? "Orders") : (clientLabels.Order ?? "Order");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds an appointment from the fetched patient and visit, sets it on the job, and clears
        /// the typed account number, appointment date and order number. It may also move the job to
        /// the visit's location and may change which location list the recording controller shows.
        /// It returns the appointment on every path, whether or not the location changed.
        /// </summary>
        private AppointmentViewModel ApplyPatientVisitSearchSelectionToJob(
            RecordedDictationViewModel job,
            HeaderConfigurationSearchRowContainer searchRow,
            PatientContainer patientContainer,
            PatientVisitContainer patientVisitContainer,
            RecordingControllerViewModel recordingControllerViewModel)
        {
            var legacyAppointment = ServiceProxyBridge.CreateLegacyAppointment(patientContainer, patientVisitContainer);
            var appointment = ViewModelFactory.CreateAppointment(
                patientVisitContainer.Id,
                searchRow.PatientVisitLink,
                null,
                legacyAppointment,
                cacheManagement,
                true);

            job.Appointment = appointment;
            job.AccountNumber = null;
            job.AppointmentDate = null;
            job.OrderNumber = null;

            var locationId = legacyAppointment.Location?.Id;
            // A location fixed by the document type takes precedence, so the job's location stays
            // as it is. It also stays when the visit has no location.
            var hasDocumentTypeLocation = job.DocumentType?.Location?.Id != null;
            if (locationId == null || hasDocumentTypeLocation)
                return appointment;

            // Only entries that carry a Client are matched in the list currently shown. A match is
            // selected directly and the list is left as it is.
            var location = recordingControllerViewModel.LocationsList.FirstOrDefault(i => i.Id == locationId && i.Client != null);
            if (location != null)
            {
                job.Location = location;
                return appointment;
            }

            // The visit's location can be found outside the shown list only when the favorites
            // filter is on and the full AvailableLocations holds it. Otherwise the job keeps its
            // current location.
            var favorite = recordingControllerViewModel.DisplayFavoriteLocations &&
                recordingControllerViewModel.AvailableLocations.Any(i => i.Id == locationId);
            if (!favorite)
                return appointment;

            // The favorites filter is turned off and the full list is put in place before the
            // lookup, so the selected location is an entry of the list now displayed.
            recordingControllerViewModel.DisplayFavoriteLocations = false;
            recordingControllerViewModel.LocationsList = recordingControllerViewModel.AvailableLocations;
            job.Location = recordingControllerViewModel.LocationsList.FirstOrDefault(i => i.Id == locationId);

            return appointment;
        }

        /// <summary>
        /// Applies the chosen search rows to the job according to the artifact type and returns the
        /// view models it created. An unrecognised type changes nothing and returns an empty list.
        /// The Patient and PatientVisit cases read only the first row and call First(), so
        /// selectedRows must hold at least one row for them.
        /// </summary>
        private async Task<List<object>> ApplyArtifactSearchSelectionsAsync(
            Solridex.InSync.ServiceProxy.Data.ISessionToken sessionToken,
            RecordedDictationViewModel job,
            string targetArtifactType,
            IEnumerable<HeaderConfigurationSearchRowContainer> selectedRows,
            RecordingControllerViewModel recordingControllerViewModel,
            CancellationToken cancellationToken)
        {
            var selectedItems = new List<object>();

            switch (targetArtifactType)
            {
                case "Patient":
                    {
                        var selectedRow = selectedRows.First();
                        var patient = ViewModelFactory.CreatePatient(
                            (await serviceProxy.GetPatientAsync(selectedRow.PatientLink, sessionToken, cancellationToken)).Content,
                            selectedRow.PatientLink,
                            null,
                            cacheManagement,
                            true);

                        // The typed patient code is cleared once a patient has been chosen from
                        // the search.
                        job.Patient = patient;
                        job.PatientCode = null;
                        selectedItems.Add(patient);
                        break;
                    }
                case "PatientVisit":
                    {
                        // The patient and the visit are fetched one after the other, and the
                        // result is then applied through the shared visit helper, which also
                        // handles the job's location.
                        var selectedRow = selectedRows.First();
                        var patientContainer = await serviceProxy.GetPatientAsync(selectedRow.PatientLink, sessionToken, cancellationToken);
                        var patientVisitContainer = await serviceProxy.GetPatientVisitAsync(selectedRow.PatientVisitLink, sessionToken, cancellationToken);
                        var appointment = ApplyPatientVisitSearchSelectionToJob(job, selectedRow, patientContainer, patientVisitContainer, recordingControllerViewModel);
                        selectedItems.Add(appointment);
                        break;
                    }
                case "Order":
                    {
                        // Orders are cleared first, so the job never keeps earlier orders. When
                        // there is no row or no patient link, the appointment is cleared too and
                        // an empty list is returned.
                        job.Orders.Clear();

                        var firstRow = selectedRows.FirstOrDefault();
                        if (firstRow == null || firstRow.PatientLink == null)
                        {
                            job.Appointment = null;
                            break;
                        }

                        // The patient and visit are taken from the first row only, and every order
                        // view model below is built with these same two containers.
                        var patientContainer = await serviceProxy.GetPatientAsync(firstRow.PatientLink, sessionToken, cancellationToken);
                        PatientVisitContainer patientVisitContainer;

                        // With no visit link, the job's appointment is cleared and the orders are
                        // built with a null visit container.
                        if (firstRow.PatientVisitLink == null)
                        {
                            patientVisitContainer = null;
                            job.Appointment = null;
                        }
                        else
                        {
                            patientVisitContainer = await serviceProxy.GetPatientVisitAsync(firstRow.PatientVisitLink, sessionToken, cancellationToken);
                            // The returned appointment is discarded here, so only order view
                            // models go into the result. The helper still sets the appointment and
                            // location and clears the account number and order number.
                            ApplyPatientVisitSearchSelectionToJob(job, firstRow, patientContainer, patientVisitContainer, recordingControllerViewModel);
                        }

                        // Each row costs one awaited order fetch, run in sequence, so
                        // selectedItems and job.Orders keep the order of the rows.
                        foreach (var selectedRow in selectedRows)
                        {
                            var patientOrderContainer = await serviceProxy.GetPatientOrderAsync(selectedRow.PatientOrderLink, sessionToken, cancellationToken);
                            var orderViewModel = ServiceProxyBridge.CreateOrder(patientContainer, patientVisitContainer, patientOrderContainer);
                            selectedItems.Add(orderViewModel);

                            job.Orders.Add(orderViewModel);
                        }
                        break;
                    }
            }

            return selectedItems;
        }

        /// <summary>
        /// Rewrites the text of search criteria on patient ID, account number and order number
        /// through UpdateArtifactSearchPromptText, using the client location. The preference must
        /// be on and the location must be found, or nothing changes.
        /// </summary>
        private void UpdateArtifactSearchCriteria(RecordedDictationViewModel currentDictation, ArtifactSearchViewModel artifactSearchViewModel)
        {
            // A dictation still on the workstation-default location is looked up by the preferred
            // workstation location id instead.
            var workstationLocationLegacyId = currentDictation.Location.Id == Uris.WorkstationDefault ? preferences.DefaultWorkstationLocationId : currentDictation.Location.Id;
            if (!optionsViewModel.RecordingSettings.RecordingPreferences.UseClientLocationCodeOnArtifactSearch.GetValueOrDefault() || !databaseSubsystem.TryGetLocation(workstationLocationLegacyId, out var clientLocation))
                return;

            foreach (var artifactSearchCriterion in artifactSearchViewModel.Criteria)
            {
                // Criteria that are invalid or not text criteria are left untouched.
                if (artifactSearchCriterion.IsValid)
                {
                    if (artifactSearchCriterion is Solridex.InSync.ViewModels.ArtifactSearchTextCriterionViewModel stringSearchCriterionViewModel)
                    {
                        Solridex.InSync.ViewModels.DocumentTypePromptType clientLocationPromptType;
                        var artifactField = artifactSearchCriterion.GetField();
                        // Picks the prompt type that matches the criterion's field. Fields other
                        // than these three are skipped through continue.
                        if (artifactField.Equals(Fields.PatientField.Id.ToField())) { clientLocationPromptType = Solridex.InSync.ViewModels.DocumentTypePromptType.PatientID; }
                        else if (artifactField.Equals(Fields.PatientVisitField.AccountNumber.ToField())) { clientLocationPromptType = Solridex.InSync.ViewModels.DocumentTypePromptType.AccountNumber; }
                        else if (artifactField.Equals(Fields.OrderField.OrderNumber.ToField())) { clientLocationPromptType = Solridex.InSync.ViewModels.DocumentTypePromptType.OrderNumber; }
                        else { continue; }
                        stringSearchCriterionViewModel.Value = UpdateArtifactSearchPromptText(clientLocation, clientLocationPromptType, stringSearchCriterionViewModel.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same location-code rewrite to the PACS data before it is used for searching.
        /// The location is chosen from PACS first and from the dictation second.
        /// </summary>
        private void UpdatePacsArtifactSearchCriteria(RecordingControllerViewModel recordingController, RecordedDictationViewModel recordedDictation, PACSData pacsData)
        {
            // The PACS location id is compared with each entry's LocationID, not its Id. For
            // example, pacsData.LocationID 7 selects the list entry whose LocationID is 7.
            var pacsLocation = pacsData.LocationID.HasValue
                ? (from r in recordingController.LocationsList
                   where (r.LocationID == pacsData.LocationID.Value)
                   select r).FirstOrDefault()
                : null;
            // That entry's Id is used when it exists. Otherwise the dictation's location is used,
            // with the workstation default replaced by the preferred workstation location id.
            var locationLegacyId = pacsLocation != null
                ? pacsLocation.Id
                : (recordedDictation.Location.Id == Uris.WorkstationDefault ? preferences.DefaultWorkstationLocationId : recordedDictation.Location.Id);
            // The preference is checked before the database lookup. If the preference is off, or
            // the location cannot be found, the PACS values stay as they came in.
            if (!optionsViewModel.RecordingSettings.RecordingPreferences.UseClientLocationCodeOnArtifactSearch.GetValueOrDefault() || !databaseSubsystem.TryGetLocation(locationLegacyId, out var clientLocation))
                return;

            pacsData.PatientID = UpdateArtifactSearchPromptText(clientLocation, Solridex.InSync.ViewModels.DocumentTypePromptType.PatientID, pacsData.PatientID);
            pacsData.AccountNumber = UpdateArtifactSearchPromptText(clientLocation, Solridex.InSync.ViewModels.DocumentTypePromptType.AccountNumber, pacsData.AccountNumber);
            pacsData.OrderNumber = UpdateArtifactSearchPromptText(clientLocation, Solridex.InSync.ViewModels.DocumentTypePromptType.OrderNumber, pacsData.OrderNumber);
            // OrderOrderNumber is rewritten with the OrderNumber prompt type, the same as
            // OrderNumber.
            pacsData.OrderOrderNumber = UpdateArtifactSearchPromptText(clientLocation, Solridex.InSync.ViewModels.DocumentTypePromptType.OrderNumber, pacsData.OrderOrderNumber);
        }

        /// <summary>
        /// Applies the client location code to the controller's prompt text and to the dictation's
        /// typed patient code, account number and order number.
        /// </summary>
        private void UpdateRecordingControllerWithLocationCodes(RecordingControllerViewModel recordingController, RecordedDictationViewModel recordedDictation)
        {
            // The preference is checked first, so no location lookup happens while it is off.
            if (!optionsViewModel.RecordingSettings.RecordingPreferences.UseClientLocationCodeOnArtifactSearch.GetValueOrDefault())
                return;
            var workstationLocationLegacyId = recordedDictation.Location.Id == Uris.WorkstationDefault ? preferences.DefaultWorkstationLocationId : recordedDictation.Location.Id;
            if (!databaseSubsystem.TryGetLocation(workstationLocationLegacyId, out var clientLocation))
                return;
            // The prompt text uses the document type's own prompt type, so
            // recordedDictation.DocumentType must be set here.
            recordingController.PromptText = UpdateArtifactSearchPromptText(clientLocation, recordedDictation.DocumentType.PromptType, recordingController.PromptText);
            recordedDictation.PatientCode = UpdateArtifactSearchPromptText(clientLocation, Solridex.InSync.ViewModels.DocumentTypePromptType.PatientID, recordedDictation.PatientCode);
            recordedDictation.AccountNumber = UpdateArtifactSearchPromptText(clientLocation, Solridex.InSync.ViewModels.DocumentTypePromptType.AccountNumber, recordedDictation.AccountNumber);
            recordedDictation.OrderNumber = UpdateArtifactSearchPromptText(clientLocation, Solridex.InSync.ViewModels.DocumentTypePromptType.OrderNumber, recordedDictation.OrderNumber);
        }

        #endregion

        #region Login

        /// <summary>
        /// Two steps: LoginAsync with the user name and password gives an InSync EMR session token,
        /// and UserSessionLoginAsync trades that token for an OAuth session token. newPassword is
        /// passed through to LoginAsync; the plain login passes null. Success carries the OAuth
        /// token, and each LoginException type becomes a Failure with a user-facing message.
        /// </summary>
        private async Task<AuthenticationResult<Solridex.InSync.ServiceProxy.Data.OAuthSessionToken>> ProcessUserSessionLoginAsync(
            string username,
            string clientName,
            SecureString password,
            SecureString newPassword,
            string applicationVersion,
            string applicationName,
            CancellationToken cancellationToken)
        {
            // Only LoginException is caught here; any other exception reaches the caller, and both
            // callers catch it.
            try
            {
                // The OAuth client id comes from application settings, and the machine name
                // identifies the workstation in both calls.
                var oauthClientId = Settings.Default.OAuthClientId;
                var workstationName = Environment.MachineName;

                // InSync EMR login with username/password is used to register InSync for use without a user and produce an InSync EMR user session token 
                //  There is no need for a OAuth token for InSync EMR login with username/password.
                var solridexUserSessionToken = await serviceProxy.LoginAsync(clientName, username, password, newPassword, applicationName, applicationVersion, workstationName, cancellationToken);

                // InSync EMR user session login with InSync EMR user session token to produce an InSync EMR / OAuth user session token 
                var oauthSessionToken = await serviceProxy.UserSessionLoginAsync(oauthClientId, solridexUserSessionToken, applicationVersion, workstationName, cancellationToken);

                // The result is reached only when both calls complete without throwing.
                return new AuthenticationResult<Solridex.InSync.ServiceProxy.Data.OAuthSessionToken>.Success(oauthSessionToken);
            }
            catch (LoginException loginException)
            {
                switch (loginException.LoginExceptionType)
                {
                    // The server's text is shown when it is non-empty; otherwise the generic
                    // credentials message is used.
                    case LoginExceptionType.Unauthorized:
                        traceSource.TraceEvent(TraceEventType.Warning, Constants.TraceEventId.None, "Login Unauthorized");
                        var errorMessage = loginException.TextResponse;
                        var unauthorizedErrorMessage = !string.IsNullOrEmpty(errorMessage)
                            ? errorMessage
                            : "Invalid User name, Password or Client. Please try to login again.";
                        return new AuthenticationResult<Solridex.InSync.ServiceProxy.Data.OAuthSessionToken>.Failure(unauthorizedErrorMessage);
                    case LoginExceptionType.Forbidden:
                        traceSource.TraceEvent(TraceEventType.Warning, Constants.TraceEventId.None, "Login Forbidden");
                        return new AuthenticationResult<Solridex.InSync.ServiceProxy.Data.OAuthSessionToken>.Failure("The current user does not have rights to access InSync. Please try to login again.");

                    case LoginExceptionType.InvalidCredentials:
                        traceSource.TraceEvent(TraceEventType.Warning, Constants.TraceEventId.None, "Invalid Credentials");
                        return new AuthenticationResult<Solridex.InSync.ServiceProxy.Data.OAuthSessionToken>.Failure("Invalid User name, Password or Client. Please try to login again.");

                    case LoginExceptionType.AccountLocked:
                        traceSource.TraceEvent(TraceEventType.Warning, Constants.TraceEventId.None, "Account Locked");
                        var minutesLocked = loginException.MinutesLocked;
                        // A lock of 0 minutes is reported as indefinite. Any other value is put
                        // into the message, so MinutesLocked 15 gives "locked for 15 minutes".
                        var accountLockedMessage = minutesLocked == 0 ? "Your account has been locked indefinitely due to excessive failed login attempts. Please contact your administrator to reset your password and/or remove this lock."
                            : string.Format("Your account has been locked for {0} minutes due to excessive failed login attempts. Please contact your administrator to reset your password and/or remove this lock.", minutesLocked);
                        return new AuthenticationResult<Solridex.InSync.ServiceProxy.Data.OAuthSessionToken>.Failure(accountLockedMessage);

                    // An expired password is reported as a plain failure here.
                    // ProcessChangePasswordAsync handles the expired case itself before it calls
                    // this method.
                    case LoginExceptionType.PasswordExpired:
                        traceSource.TraceEvent(TraceEventType.Warning, Constants.TraceEventId.None, "Password Expired");
                        return new AuthenticationResult<Solridex.InSync.ServiceProxy.Data.OAuthSessionToken>.Failure("Your password must be changed. Please try to login again.");

                    // Any other LoginException type is reported as a connection failure.
                    default:
                        traceSource.TraceEvent(TraceEventType.Warning, Constants.TraceEventId.None, "Login Error");
                        return new AuthenticationResult<Solridex.InSync.ServiceProxy.Data.OAuthSessionToken>.Failure("The connection to the server cannot be established. Please try to login again.");
                }
            }
        }

        /// <summary>
        /// Checks the new password locally, then tries it against the server. It reports Success,
        /// or Failure with a message and, after an expired-password response, the server's
        /// complexity settings. The Start trace is written before the try block and the Stop trace
        /// in finally, so every exit path, including early returns, writes the Stop trace.
        /// </summary>
        public async Task<AuthenticationResultWithErrorData<PasswordComplexitySettings>> ProcessChangePasswordAsync(LoginCredentialsViewModel loginCredentials, SecureString newPassword, SecureString verifyPassword, ClientPasswordComplexitySettingsViewModel passwordRequirements, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, Constants.TraceEventId.None, nameof(ProcessChangePasswordAsync));

            try
            {
                var applicationVersion = Version;
                const string applicationName = "InSync";
                var username = loginCredentials.UserName;
                var password = loginCredentials.Password;
                var clientName = loginCredentials.ClientName;
                var workstationName = Environment.MachineName;

                // A null or zero-length new password is rejected before any server call.
                if ((newPassword?.Length ?? 0) == 0)
                    return new AuthenticationResultWithErrorData<PasswordComplexitySettings>.Failure("New password is empty.");

                // NetworkCredential exposes each SecureString as a plain string so the two can be
                // compared for equality.
                var newPasswordNetworkCredential = new NetworkCredential(string.Empty, newPassword);
                var verifyPasswordNetworkCredential = new NetworkCredential(string.Empty, verifyPassword);

                if (newPasswordNetworkCredential.Password != verifyPasswordNetworkCredential.Password)
                    return new AuthenticationResultWithErrorData<PasswordComplexitySettings>.Failure("New and Verify passwords must match.");

                // ValidatePassword applies the client's complexity requirements. Any result other
                // than Success fails, and a Failure's own message is used when it has one.
                var validatePasswordResult = ValidatePassword(username, newPassword, passwordRequirements);
                if (!(validatePasswordResult is AuthenticationResult.Success))
                {
                    if (validatePasswordResult is AuthenticationResult.Failure validatePasswordFailureResult)
                        return new AuthenticationResultWithErrorData<PasswordComplexitySettings>.Failure(validatePasswordFailureResult.ErrorMessage ?? "Password Validation Failed. Please try to login again.");
                    else
                        return new AuthenticationResultWithErrorData<PasswordComplexitySettings>.Failure("Password Validation Failed. Please try to login again.");
                }

                // This stays null unless the server reports an expired password. It is passed
                // along with any later failure.
                PasswordComplexitySettings newPasswordRequirements = null;

                try

                {
                    // InSync EMR login with username/password is used to register with EMR without a user and produce an InSync EMR user session token 
                    // this is required to send InSync EMR user session token to validate the new password against the password history
                    //  There is no need for a OAuth token for InSync EMR login with username/password.
                    var solridexUserSessionToken = await serviceProxy.LoginAsync(clientName, username, password, newPassword, applicationName, applicationVersion, workstationName, cancellationToken);
                    // A non-null EMR token ends the flow with Success, skipping the OAuth step. A
                    // null token falls through to the full login below.
                    if (solridexUserSessionToken != null)
                        return new AuthenticationResultWithErrorData<PasswordComplexitySettings>.Success();
                }
                catch (LoginException loginException)
                {
                    switch (loginException.LoginExceptionType)
                    {
                        case LoginExceptionType.Unauthorized:
                            this.traceSource.TraceEvent(TraceEventType.Warning, Constants.TraceEventId.None, "Login Unauthorized");
                            var errorMessage = loginException.TextResponse;
                            var unauthorizedErrorMessage = !string.IsNullOrEmpty(errorMessage)
                                ? errorMessage
                                : "Invalid User name, Password or Client. Please try to login again.";
                            return new AuthenticationResultWithErrorData<PasswordComplexitySettings>.Failure(unauthorizedErrorMessage);

                        case LoginExceptionType.Forbidden:
                            this.traceSource.TraceEvent(TraceEventType.Warning, Constants.TraceEventId.None, "Login Forbidden");
                            return new AuthenticationResultWithErrorData<PasswordComplexitySettings>.Failure("The current user does not have rights to access InSync. Please try to login again.");

                        case LoginExceptionType.InvalidCredentials:
                            this.traceSource.TraceEvent(TraceEventType.Warning, Constants.TraceEventId.None, "Invalid Credentials");
                            return new AuthenticationResultWithErrorData<PasswordComplexitySettings>.Failure("Invalid User name, Password or Client. Please try to login again.");

                        case LoginExceptionType.AccountLocked:
                            this.traceSource.TraceEvent(TraceEventType.Warning, Constants.TraceEventId.None, "Account Locked");
                            var minutesLocked = loginException.MinutesLocked;
                            var accountLockedMessage = minutesLocked == 0 ? "Your account has been locked indefinitely due to excessive failed login attempts. Please contact your administrator to reset your password and/or remove this lock."
                                : string.Format("Your account has been locked for {0} minutes due to excessive failed login attempts. Please contact your administrator to reset your password and/or remove this lock.", minutesLocked);
                            return new AuthenticationResultWithErrorData<PasswordComplexitySettings>.Failure(accountLockedMessage);

                        // An expired password does not end the flow. The server's complexity
                        // settings are kept, and control falls through to the two-step login with
                        // the same credentials and new password.
                        case LoginExceptionType.PasswordExpired:
                            this.traceSource.TraceEvent(TraceEventType.Warning, Constants.TraceEventId.None, "Password Expired");
                            newPasswordRequirements = loginException.PasswordComplexitySettings;
                            break;

                        default:
                            this.traceSource.TraceEvent(TraceEventType.Warning, Constants.TraceEventId.None, "Login Error");
                            return new AuthenticationResultWithErrorData<PasswordComplexitySettings>.Failure("The connection to the server cannot be established.  Please try to login again.");
                    }
                }

                // The full two-step login repeats the LoginAsync call and adds the OAuth step. Its
                // failure messages are returned along with any complexity settings captured above.
                var oauthLoginResult = await ProcessUserSessionLoginAsync(username, clientName, password, newPassword, applicationVersion, applicationName, cancellationToken);
                if (oauthLoginResult is AuthenticationResult<Solridex.InSync.ServiceProxy.Data.OAuthSessionToken>.Success)
                {
                    return new AuthenticationResultWithErrorData<PasswordComplexitySettings>.Success();
                }
                else if (oauthLoginResult is AuthenticationResult<Solridex.InSync.ServiceProxy.Data.OAuthSessionToken>.Failure oauthLoginFailureResult)
                {
                    // Default_Error_Message is used only when the failure carries no message.
                    return new AuthenticationResultWithErrorData<PasswordComplexitySettings>.Failure(oauthLoginFailureResult.ErrorMessage ?? Default_Error_Message, newPasswordRequirements);
                }
                else
                {
                    return new AuthenticationResultWithErrorData<PasswordComplexitySettings>.Failure(Default_Error_Message, newPasswordRequirements);
                }
            }
            catch (Exception ex)
            {
                // Exceptions other than LoginException are traced and sent to analytics, and then
                // the generic failure below is returned.
                traceSource.TraceEvent(TraceEventType.Error, Constants.TraceEventId.None, string.Format("Error in {0}: {1}", nameof(ProcessChangePasswordAsync), ex));
                analyticsSubsystem.TrackException(ex);

            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, Constants.TraceEventId.None);
            }

            return new AuthenticationResultWithErrorData<PasswordComplexitySettings>.Failure("An unknown error occurred while logging in. Please try to login again.");
        }

        /// <summary>
        /// Chains the OAuth login without a new password, session initialisation and the
        /// workstation device lookup. Any failed step is returned at once with its own message, or
        /// with a fixed one if the result is neither Success nor Failure. On success it builds
        /// credentials without the password, saves the login to disk and returns the session and
        /// credentials.
        /// </summary>
        public async Task<AuthenticationResult<LoginResultViewModel>> ProcessLegacyLoginAsync(LoginCredentialsViewModel loginCredentials, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, Constants.TraceEventId.None, nameof(ProcessLegacyLoginAsync));

            try
            {
                // The serviceProxy and cacheManagement fields are read into locals that shadow
                // them for the rest of the method.
                var serviceProxy = this.serviceProxy;
                var cacheManagement = this.cacheManagement;

                // The workstation identifier is read from preferences before login and used later
                // for the device lookup.
                var workstationIdentifier = preferences.WorkstationIdentifier;
                var username = loginCredentials.UserName;
                var password = loginCredentials.Password;
                var clientName = loginCredentials.ClientName;

                var applicationVersion = Version;
                const string applicationName = "InSync";
                SecureString newPassword = null;
                var oauthLoginResult = await ProcessUserSessionLoginAsync(username, clientName, password, newPassword, applicationVersion, applicationName, cancellationToken);

                Solridex.InSync.ServiceProxy.Data.OAuthSessionToken sessionToken;
                if (oauthLoginResult is AuthenticationResult<Solridex.InSync.ServiceProxy.Data.OAuthSessionToken>.Success oauthLoginSuccessResult)
                    sessionToken = oauthLoginSuccessResult.Data;

                else if (oauthLoginResult is AuthenticationResult<Solridex.InSync.ServiceProxy.Data.OAuthSessionToken>.Failure oauthLoginFailureResult)
                    return new AuthenticationResult<LoginResultViewModel>.Failure(oauthLoginFailureResult.ErrorMessage);

                else
                    return new AuthenticationResult<LoginResultViewModel>.Failure("Login Failed");

                // The OAuth token from the first step is needed to start the user session. The
                // session result is needed for the device lookup.
                var userSessionResult = await InitializeUserSessionAsync(sessionToken, cancellationToken);

                UserSessionViewModel userSession;
                if (userSessionResult is AuthenticationResult<UserSessionViewModel>.Success userSessionSuccessResult)
                    userSession = userSessionSuccessResult.Data;

                else if (userSessionResult is AuthenticationResult<UserSessionViewModel>.Failure userSessionFailureResult)
                    return new AuthenticationResult<LoginResultViewModel>.Failure(userSessionFailureResult.ErrorMessage);

                else
                    return new AuthenticationResult<LoginResultViewModel>.Failure("Initialize Session Failed");

                // Only Success continues. A Failure's message is passed on, and any other result
                // gets the fixed "Get Workstation Failed" message.
                var workstationDeviceResult = await GetWorkstationDeviceAsync(userSession, workstationIdentifier, cancellationToken);
                if (!(workstationDeviceResult is AuthenticationResult.Success))
                {
                    if (workstationDeviceResult is AuthenticationResult.Failure workstationDeviceFailureResult)
                        return new AuthenticationResult<LoginResultViewModel>.Failure(workstationDeviceFailureResult.ErrorMessage);
                    else
                        return new AuthenticationResult<LoginResultViewModel>.Failure("Get Workstation Failed");
                }

                // The returned credentials hold no password. They keep the OAuth refresh token,
                // the user id from the session and the caller's remember choices, and LastLogin is
                // set to local time.
                var newLoginCredentials = new LoginCredentialsViewModel
                {
                    UserId = userSession.UserId,
                    UserName = loginCredentials.UserName,
                    ClientName = loginCredentials.ClientName,
                    Password = null,
                    RefreshToken = sessionToken.RefreshToken,
                    RememberUserName = loginCredentials.RememberUserName,
                    RememberPassword = loginCredentials.RememberPassword,
                    LastLogin = DateTime.Now
                };

                // Saving to disk is awaited before Success is returned, so an exception while
                // saving ends in the generic failure instead.
                await cacheManagement.SaveLoginToDiskAsync();

                return new AuthenticationResult<LoginResultViewModel>.Success(
                    new LoginResultViewModel
                    {
                        UserSession = userSession,
                        LoginCredentials = newLoginCredentials
                    });
            }
            catch (Exception ex)
            {
                // Any exception in the chain is traced and sent to analytics, and the method then
                // returns the generic "Login Failed" below. The Stop trace in finally runs on
                // every exit.
                traceSource.TraceEvent(TraceEventType.Error, Constants.TraceEventId.None, string.Format("Exception in {0}: {1}", nameof(ProcessLegacyLoginAsync), ex));
                analyticsSubsystem.TrackException(ex);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, Constants.TraceEventId.None);
            }

            return new AuthenticationResult<LoginResultViewModel>.Failure("Login Failed");
        }

        #endregion

    }
}
