/*
 * Handles several home-window actions: adding, editing and deleting PACS field mappings in a
 * settings view model, changing the account email and re-sending verification emails, reacting to
 * home tab switches, listing remembered logins and choosing audio files to upload. PACS edits only
 * change the in-memory `pacsSettings` collection and set `HasChanged`; nothing is persisted here.
 * Both email methods call the service proxy, then show the verification dialog, whose text comes
 * from `BuildEmailVerificationMessage`, and finally refresh the page through
 * `PopulateMyAccountInformationAsync`. Most methods wrap their work in Start/Stop trace events,
 * with the Stop event written in a `finally` block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Security;
using Solridex.DataFlow;
using Solridex.InSync.Common;
using Solridex.InSync.Devices.Workstation;
using Solridex.InSync.Subsystems.Analytics;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.Database;
using Solridex.InSync.Subsystems.Database.Entities;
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
using Solridex.InSync.Wpf.ValueConverters;
using Solridex.InSync.Windows.Home;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.InSync.Windows.Messages;
using Solridex.InSync.Windows.Messages.ViewModels;
using Microsoft.Win32;
using Microsoft.AppCenter.Analytics;
using Solridex.ShadowSync.Model;
using ClientSettings = Solridex.InSync.Subsystems.Database.Entities.ClientSettings;

namespace Solridex.InSync
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : IArchiveManagementSink, ICacheManagementSink, IDeviceManagementSink, IAudioPlayerSubsystemListenerSink, IFootPedalSubsystemSink, IHomeControllerSink, IJobSubsystemListener, INetworkSubsystemListener, IOperationSubsystemSink, IPACSSubsystemListenerSink, IPreferencesListenerSink, ISessionListenerSink, IUploadListenerSink, IUploadManagementSink, IMicrophoneManagementSubsystemListenerSink, IPreferencesSink, ISystemTrayManagementSink, ITicketSubsystemSink, IVersionSubsystemSink, IWindowsHookSink
    {
        /// <summary>
        /// Opens a modal dialog to add one mapping (`selectedMapping` null) or edit one, then
        /// merges the dialog's `Result` into `pacsSettings.PACSFields` by field. There is no catch
        /// block, so exceptions reach the caller after the Stop trace is written.
        /// </summary>
        async System.Threading.Tasks.Task UpdatePACSFieldMappingAsync(Solridex.InSync.Windows.Home.ViewModels.PACSSettingsViewModel pacsSettings, string title, string description, Solridex.InSync.Windows.Home.ViewModels.PACSFieldEditMode mode, Solridex.InSync.ViewModels.PACSFieldMappingViewModel selectedMapping)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "UpdatePACSFieldMappingAsync");

            try
            {
                // The list is rebuilt on each call with labels from `ToDisplayText`, and its order
                // matters because the first entry, `ClientCode`, is the default field when adding
                // a new mapping.
                ObservableCollection<SelectableOptionViewModel<PACSMessageField>> pacsFields = new ObservableCollection<SelectableOptionViewModel<PACSMessageField>>()
                {
                    new SelectableOptionViewModel<PACSMessageField>(PACSMessageField.ClientCode, PACSMessageField.ClientCode.ToDisplayText()),
                    new SelectableOptionViewModel<PACSMessageField>(PACSMessageField.UserName, PACSMessageField.UserName.ToDisplayText()),
                    new SelectableOptionViewModel<PACSMessageField>(PACSMessageField.DocumentTypeCode, PACSMessageField.DocumentTypeCode.ToDisplayText()),
                    new SelectableOptionViewModel<PACSMessageField>(PACSMessageField.LocationID, PACSMessageField.LocationID.ToDisplayText()),
                    new SelectableOptionViewModel<PACSMessageField>(PACSMessageField.DateDictated, PACSMessageField.DateDictated.ToDisplayText()),
                    new SelectableOptionViewModel<PACSMessageField>(PACSMessageField.Stat, PACSMessageField.Stat.ToDisplayText()),
                    new SelectableOptionViewModel<PACSMessageField>(PACSMessageField.AppointmentDate, PACSMessageField.AppointmentDate.ToDisplayText()),
                    new SelectableOptionViewModel<PACSMessageField>(PACSMessageField.PatientID, PACSMessageField.PatientID.ToDisplayText()),
                    new SelectableOptionViewModel<PACSMessageField>(PACSMessageField.OrderNumber, PACSMessageField.OrderNumber.ToDisplayText()),
                    new SelectableOptionViewModel<PACSMessageField>(PACSMessageField.AccountNumber, PACSMessageField.AccountNumber.ToDisplayText()),
                    new SelectableOptionViewModel<PACSMessageField>(PACSMessageField.OrderOrderNumber, PACSMessageField.OrderOrderNumber.ToDisplayText()),
                    new SelectableOptionViewModel<PACSMessageField>(PACSMessageField.UserField1, PACSMessageField.UserField1.ToDisplayText()),
                    new SelectableOptionViewModel<PACSMessageField>(PACSMessageField.UserField2, PACSMessageField.UserField2.ToDisplayText()),
                    new SelectableOptionViewModel<PACSMessageField>(PACSMessageField.UserField3, PACSMessageField.UserField3.ToDisplayText()),
                    new SelectableOptionViewModel<PACSMessageField>(PACSMessageField.UserField4, PACSMessageField.UserField4.ToDisplayText()),
                    new SelectableOptionViewModel<PACSMessageField>(PACSMessageField.UserField5, PACSMessageField.UserField5.ToDisplayText())
                };

                // `mappingFlow` is built from `FieldMapping` with `PropertyNotNull` and
                // `IsNotNullOrEmpty`, and `fieldFlow` from `SelectedPACSField` with
                // `PropertyHasValue`; both are combined into the Save command below.
                var source = new DataFlow.Source<PACSFieldViewModel>();
                var mappingFlow = source.PropertyNotNull("FieldMapping", s => s.FieldMapping).IsNotNullOrEmpty();
                var fieldFlow = source.PropertyHasValue("SelectedPACSField", s => s.SelectedPACSField);

                PACSMessageField? selectedPACSField;
                string fieldMapping;

                // Add mode starts on the first field with no mapping text, while edit mode
                // preloads the existing field and mapping.
                if (selectedMapping == null)
                {
                    selectedPACSField = pacsFields.First().Value;
                    fieldMapping = null;
                }
                else
                {
                    selectedPACSField = selectedMapping.Field;
                    fieldMapping = selectedMapping.FieldMapping;
                }

                var PACSFieldViewModel = new Solridex.InSync.Windows.Home.ViewModels.PACSFieldViewModel
                {
                    Title = title,
                    Description = description,
                    PACSFields = pacsFields,
                    SelectedPACSField = selectedPACSField,
                    Mode = mode,
                    FieldMapping = fieldMapping
                };

                // The lambda receives the values produced by `fieldFlow` and `mappingFlow`, in
                // that order, and passes them with this view model to `SavePACSField`.
                PACSFieldViewModel.Save = CommandFactory.Create(fieldFlow, mappingFlow, (editField, editMapping) => this.SavePACSField(PACSFieldViewModel, editField, editMapping));

                // Fill binds the source to this view model instance, and it runs only after every
                // property, including `Save`, has been assigned.
                source.Fill(PACSFieldViewModel);

                // The window is owned by and centred on the home window, and it is kept in a field
                // while open; the `Closed` handler clears that field again.
                this.pacsFieldWindow = new Solridex.InSync.Windows.Home.PACSFieldWindow { PACSFieldViewModel = PACSFieldViewModel, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = this.homeWindow };
                this.pacsFieldWindow.Closed += (a, b) => pacsFieldWindow = null;

                // Control returns here only after the dialog closes, because no cancellation token
                // is supplied.
                await WindowExtensions.ShowDialogAsync(this.pacsFieldWindow, PACSFieldViewModel, System.Threading.CancellationToken.None);

                var result = PACSFieldViewModel.Result;

                // A null result means the dialog closed without a saved mapping, so `pacsSettings`
                // is left untouched and `HasChanged` is not set.
                if (result == null)
                {
                    return;
                }

                // This is an upsert keyed on `Field`. For example, if the list holds PatientID
                // "PID-3" and the result is PatientID "PID-2", the existing object's
                // `FieldMapping` becomes "PID-2" and the count stays the same; an unmatched field
                // is appended as the result object itself.
                var currentMapping = pacsSettings.PACSFields.FirstOrDefault(i => i.Field == result.Field);

                if (currentMapping == null)
                {
                    pacsSettings.PACSFields.Add(result);
                }
                else
                {
                    currentMapping.FieldMapping = result.FieldMapping;
                }

                // Marks the settings as dirty so the change can be saved elsewhere; this method
                // stores nothing itself.
                pacsSettings.HasChanged = true;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
        /// <summary>
        /// Removes the first mapping for `field`. If there is none, it returns without setting
        /// `HasChanged`. Errors are traced, tracked and shown in a message box, and are not
        /// rethrown.
        /// </summary>
        void DeletePACSField(Solridex.InSync.Windows.Home.ViewModels.PACSSettingsViewModel pacsSettings, PACSMessageField field)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "DeletePACSField");

            try
            {
                var currentMapping = pacsSettings.PACSFields.FirstOrDefault(i => i.Field == field);

                if (currentMapping == null)
                {
                    return;
                }

                pacsSettings.PACSFields.Remove(currentMapping);
                pacsSettings.HasChanged = true;
            }
            catch (Exception x)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", "DeletePACSField", x);
                analyticsSubsystem.TrackException(x);

                DisplayMessage("An error occurred while deleting a PACS Field", "Delete Error", MessageBoxImage.Hand);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
        /// <summary>
        /// Saves either a new email (`NewEmail`, which must match `VerifyEmail`) or, when
        /// `NewEmail` is blank, re-submits the current `Email`. It needs a session and user,
        /// contact info and login records. The `finally` block sets `IsProcessing` false and
        /// `IsDone` true on every path, including the early returns.
        /// </summary>
        public async Task UpdateEmailAsync(MyAccountInformationViewModel myAccountInformationViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(UpdateEmailAsync));

            try
            {
                var proxy = this.serviceProxy;

                myAccountInformationViewModel.ErrorMessage = null;
                myAccountInformationViewModel.IsProcessing = true;

                var email = myAccountInformationViewModel.NewEmail;

                if (!String.IsNullOrWhiteSpace(email))
                {
                    if (email != myAccountInformationViewModel.VerifyEmail)
                    {
                        myAccountInformationViewModel.SetFailure("New and Verify emails must match.", false);
                        myAccountInformationViewModel.EmailUpdateSucceeded = false;
                        return;
                    }
                }
                else
                {
                    // Falling back to the stored email re-sends the current address. If that is
                    // also blank, the update block below is skipped, yet the fields are still
                    // cleared and `EmailUpdateSucceeded` is set to true.
                    email = myAccountInformationViewModel.Email;
                }

                var userSession = myAccountInformationViewModel.UserSession;

                // Without a session the method returns silently: no error is set and
                // `EmailUpdateSucceeded` keeps its previous value.
                if (userSession == null)
                {
                    return;
                }

                User user;

                // Each of the three lookups by `UserId` throws when it fails; the catch below
                // turns any of them into the same generic failure message.
                if (!this.databaseSubsystem.TryGetUser(userSession.UserId, out user))
                {
                    throw new InvalidOperationException("Failed to retrieve user.");
                }

                ContactInfo contactInfo;

                if (!this.databaseSubsystem.TryGetContactInfoForUser(userSession.UserId, out contactInfo))
                {
                    throw new InvalidOperationException("Failed to retrieve contact info.");
                }

                Solridex.InSync.Subsystems.Database.Entities.Login login;

                if (!this.databaseSubsystem.TryGetLogin(userSession.UserId, out login))
                {
                    throw new InvalidOperationException("Failed to retrieve login.");
                }

                if (!String.IsNullOrWhiteSpace(email))
                {
                    // The order is: change the contact object, send it to the service at the
                    // login's `ContactInfoURL`, and only then store it locally. If the remote call
                    // throws, the database keeps the old record.
                    contactInfo.Email = email;

                    var clientUserContactInfo = ModelFactory.Create(contactInfo);
                    await proxy.UpdateContactInfoAsync(userSession.SessionToken, login.ContactInfoURL, clientUserContactInfo, System.Threading.CancellationToken.None);
                    this.databaseSubsystem.SetContactInfoForUser(user, contactInfo);

                    // The modal dialog blocks here, before the input fields are cleared and the
                    // page is refreshed.
                    DisplayEmailVerificationSentMessage(myAccountInformationViewModel);
                }

                myAccountInformationViewModel.NewEmail = null;
                myAccountInformationViewModel.VerifyEmail = null;
                myAccountInformationViewModel.EmailUpdateSucceeded = true;

                // The page shows the new address and its status.
                await this.PopulateMyAccountInformationAsync(myAccountInformationViewModel);
            }
            catch (Exception x)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Error in {0}: {1}", nameof(UpdateEmailAsync), x));
                // Every failure after the match check ends here with one message; the exception
                // detail goes only to the trace, and `EmailUpdateSucceeded` is not changed.
                myAccountInformationViewModel.SetFailure("An unknown error occurred while updating email.", true);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
                myAccountInformationViewModel.IsProcessing = false;
                myAccountInformationViewModel.IsDone = true;
            }
        }

        /// <summary>
        /// Asks the service to send a verification email to the login's `EmailVerificationURL`. The
        /// dialog and the page refresh happen only when the service returns true. Exceptions are
        /// traced only: nothing is set on the view model and nothing is tracked in analytics.
        /// </summary>
        public async Task SendVerificationEmailAsync(MyAccountInformationViewModel myAccountInformationViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(SendVerificationEmailAsync));

            try
            {
                var userSession = myAccountInformationViewModel.UserSession;
                myAccountInformationViewModel.IsProcessing = true;

                Solridex.InSync.Subsystems.Database.Entities.Login login;

                if (!this.databaseSubsystem.TryGetLogin(userSession.UserId, out login))
                {
                    throw new InvalidOperationException("Unable to send Verification Email.");
                }

                bool result = await this.serviceProxy.SendEmailVerificationAsync(myAccountInformationViewModel.UserSession.SessionToken, login.EmailVerificationURL, CancellationToken.None);

                // A false result shows nothing to the user and leaves the page as it was.
                if (result == true)
                {
                    DisplayEmailVerificationSentMessage(myAccountInformationViewModel);

                    // The page shows the new status.
                    await this.PopulateMyAccountInformationAsync(myAccountInformationViewModel);
                }
            }
            catch (Exception x)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("{0}: {1}", nameof(SendVerificationEmailAsync), x));
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
                myAccountInformationViewModel.IsProcessing = false;
                myAccountInformationViewModel.IsDone = true;
            }
        }

        /// <summary>
        /// Shows the verification text in a modal `MessageWindow` with `ShutDown` false. Any
        /// exception, including the one `BuildEmailVerificationMessage` throws for missing client
        /// settings, is traced and swallowed, so callers go on to refresh the page.
        /// </summary>
        void DisplayEmailVerificationSentMessage(MyAccountInformationViewModel myAccountInformationViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(DisplayEmailVerificationSentMessage));

            try
            {
                var verificationMessage = BuildEmailVerificationMessage(myAccountInformationViewModel);
                var applicationMessageViewModel = new ApplicationMessageViewModel
                {
                    ShutDown = false,
                    Title = "Email Verification",
                    Message = verificationMessage,
                    ButtonCaption = "OK"
                };

                var messageWindow = new MessageWindow { ApplicationMessageViewModel = applicationMessageViewModel };
                messageWindow.ShowDialog();
            }
            catch (Exception x)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Error in {0}: {1}", nameof(DisplayEmailVerificationSentMessage), x));
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Builds the email verification message that's displayed after email verification events.
        /// </summary>
        private String BuildEmailVerificationMessage(MyAccountInformationViewModel myAccountInformationViewModel)
        {
            string timespan;

            ClientSettings settings;

            // Missing client settings raise an exception, which
            // `DisplayEmailVerificationSentMessage` catches, so no dialog appears.
            if (!this.databaseSubsystem.TryGetClientSettingsForClient(myAccountInformationViewModel.UserSession.ClientId, out settings))
            {
                throw new InvalidOperationException("Failed build verification email sent message.");
            }

            // An unset expiration becomes `TimeSpan.Zero`, which gives 0 minutes. `TotalMinutes`
            // is a double, so fractions appear in the text: 45 gives "the next 45 minutes", 90
            // gives "the next hour" (any value from 60 to 119 does), 180 gives "the next 3 hours"
            // and 150 gives "the next 2.5 hours".
            var expirationMinutes = settings.EmailVerificationExpiration.GetValueOrDefault().TotalMinutes;

            if (expirationMinutes <= 0)
            {
                // Zero, negative or unset expirations all produce the two-hour wording.
                timespan = "the next two hours";
            }
            else if (expirationMinutes < 60)
            {
                timespan = string.Format("the next {0} minutes", expirationMinutes);
            }
            else if (expirationMinutes < 120)
            {
                timespan = "the next hour";
            }
            else
            {
                timespan = string.Format("the next {0} hours", expirationMinutes / 60);
            }

            return "A confirmation email has been sent. Please log into your email client and follow the \"Verify Email Address\" link within " + timespan;
        }

        /// <summary>
        /// Fixed error dialog used by the catch block of `StartFileUploadsAsync`; the text is the
        /// same whatever the exception was.
        /// </summary>
        void OnUploadFilesFailed()
        {
            DisplayMessage("An error occurred while selecting an upload folder.", "Upload Error", MessageBoxImage.Hand);
        }

        /// <summary>
        /// Shows a fixed error dialog with the Hand icon; it does no tracing or analytics itself.
        /// </summary>
        void OnSaveDictationFailed()
        {
            DisplayMessage("An error occurred while saving the dictation.", "Save Error", MessageBoxImage.Hand);
        }

        //Handles updating the UI and other stuff after a tab is changed
        public async Task OnCurrentTabChangedAsync(Solridex.InSync.Windows.Home.ViewModels.HomeControllerViewModel homeControllerViewModel, MyAccountInformationViewModel myAccountInformationViewModel, OperationSubsystem operationSubsystem, HomeTabs? newTab, HomeTabs? oldTab)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, string.Format("{0}, NewTab:{1}", nameof(OnCurrentTabChangedAsync), newTab));

            try
            {
                // Leaving the old tab is handled first, then entering the new one, then the
                // window's topmost state is set. Earlier steps may reset `CurrentTab`, so that
                // last step reads `CurrentTab` instead of `newTab`.
                if (oldTab != null)
                {
                    if (oldTab == HomeTabs.Options)
                    {
                        // `OptionPromptResult` is preset to `ContinueEditing` before the prompt is
                        // shown, so closing the prompt without a choice keeps the user on Options.
                        if (homeControllerViewModel.Options.HasChanged == true)
                        {
                            this.saveOptionsPromptWindow = new Solridex.InSync.Windows.Home.SaveOptionsPromptWindow { OptionsViewModel = homeControllerViewModel.Options, Owner = this.homeWindow };
                            this.saveOptionsPromptWindow.Closed += (a, b) => saveOptionsPromptWindow = null;

                            homeControllerViewModel.Options.OptionPromptResult = OptionPromptResults.ContinueEditing;

                            analyticsSubsystem.TrackWindow(AnalyticsPages.SaveOptionsPrompt, saveOptionsPromptWindow);
                            this.saveOptionsPromptWindow.ShowDialog();

                            if (homeControllerViewModel.Options.OptionPromptResult == OptionPromptResults.ContinueEditing)
                            {
                                homeControllerViewModel.CurrentTab = HomeTabs.Options;
                            }
                        }
                    }
                    else if (oldTab == HomeTabs.Record)
                    {
                        // Leaving Record with a session runs the unfinished-dictation handling as
                        // an `Operation` with `ShouldWaitWhenBusy`. If the recorder still has data
                        // afterwards, the user is sent back to the Record tab.
                        if (homeControllerViewModel.UserSession != null)
                        {
                            Func<Solridex.InSync.Subsystems.Operation.Operation, Task> cancelDictation = async op =>
                            {
                                await this.UnfinishedDictationRequestAsync(homeControllerViewModel.RecordingController, "This dictation has not been uploaded.", true, false, null, null, op);

                                if (homeControllerViewModel.RecordingController.HasData)
                                {
                                    homeControllerViewModel.CurrentTab = HomeTabs.Record;
                                }
                            };

                            var operation = new Solridex.InSync.Subsystems.Operation.Operation { Description = "Cancelling Dictation", ShouldWaitWhenBusy = true };
                            await this.operationSubsystem.ExecuteAsync(operation, cancelDictation);
                        }
                    }
                }

                if (newTab != null)
                {
                    if (newTab == HomeTabs.Options)
                    {
                        // Entry to Options is refused only when `CanLogout` is exactly false; a
                        // null `SwitchUserViewModel` gives null, which is not false, so entry is
                        // allowed.
                        if (homeControllerViewModel.SwitchUserViewModel?.CanLogout == false)
                        {
                            homeControllerViewModel.CurrentTab = HomeTabs.Home;
                        }
                    }

                    // Account information is refreshed for any new tab while a session exists,
                    // even if the tab was just redirected above.
                    if (homeControllerViewModel.UserSession != null)
                    {
                        await this.PopulateMyAccountInformationAsync(myAccountInformationViewModel);
                    }
                }

                if (homeWindow != null && homeControllerViewModel != null)
                {
                    // On Record the window stays on top only if the recording preference says so
                    // (unset means false), and recording then starts; every other tab clears
                    // `Topmost`.
                    if (homeControllerViewModel.CurrentTab == HomeTabs.Record)
                    {
                        homeWindow.Topmost = this.preferences.GetRecordingPreferences().RecordScreenAlwaysOnTop.GetValueOrDefault();
                        await this.homeControllerViewModel.DoRecordDictationAsync();
                    }
                    else
                    {
                        homeWindow.Topmost = false;
                    }
                }

                TrackHomeWindowPageTab();
            }
            catch (Exception x)
            {
                // Any failure in the tab handling is traced, tracked and reported through
                // `OnUpdateWindowFailed`; it is not rethrown.
                traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("An error occurred while updating the window: {0}", x));

                analyticsSubsystem.TrackException(x);
                OnUpdateWindowFailed();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Converts each stored remembered login into a view model. The outer factory call passes
        /// the encryption provider and cache to the per-item lambda shown here.
        /// </summary>
        IEnumerable<LoginCredentialsViewModel> OnGetRememberedLogins()
        {
            return ViewModelFactory.Create(this.preferences.GetRememberedLogins(), this.authenticationEncryption, this.cacheManagement, (Solridex.InSync.Subsystems.Preferences.Login item, Encryption.CryptoProvider crypto, CacheManagementSubsystem cache) => ViewModelFactory.Create(item, crypto, cache));
        }

        /// <summary>
        /// Asks for the current or a new login first; a null session ends the method without
        /// showing a dialog.
        /// </summary>
        async Task StartFileUploadsAsync()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(StartFileUploadsAsync));

            try
            {
                var userSession = await LoginAsCurrentOrNewUserAsync(LoginOptions.None, this.operationSubsystem);

                if (userSession == null)
                {
                    return;
                }

                var dictationTypes = DictationFileTypes.GetNames();
                // `Aggregate` has no seed, so an empty list of types throws and is reported as an
                // upload failure. With "wav" and "mp3" the final filter is "Audio
                // Files|*.wav;*.mp3|wav files|*.wav|mp3 files|*.mp3", so the first choice combines
                // all types.
                var filterText = dictationTypes.Select(i => string.Format(@"*.{0}", i)).Aggregate((i, j) => i + ";" + j);
                var filterNames = dictationTypes.Select(i => string.Format("{0} files|*.{1}", i, i)).Aggregate((i, j) => i + '|' + j);

                string filter = string.Format("Audio Files|{0}|{1}", filterText, filterNames);

                var openFileDialog = new Microsoft.Win32.OpenFileDialog { Multiselect = true, CheckFileExists = true, Filter = filter };

                // `ShowDialog` returns a nullable bool; null and false both mean cancel. Selected
                // files are passed with the session's `ClientId`.
                if (openFileDialog.ShowDialog().GetValueOrDefault())
                {
                    await this.deviceManagement.InitiateFileDownloadsAsync(openFileDialog.FileNames, userSession.ClientId);
                }
            }
            catch (Exception x)
            {
                // Failures from the login, the filter building or the hand-off are all traced,
                // tracked and shown with the same upload error dialog.
                traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while downloading a dictation: {0}", x);

                analyticsSubsystem.TrackException(x);
                OnUploadFilesFailed();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
    }
}
