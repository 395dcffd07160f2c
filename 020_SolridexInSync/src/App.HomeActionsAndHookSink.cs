/*
 * Part of the App class: it answers the windows-hook subsystem, runs the home-window and login
 * actions, and drives the device-configuration wizard. The hook subsystem reads the main window
 * handle, session id, PACS settings, hot keys and recording preferences from App, and App reports
 * each hook failure with a message box. The login, logout, change-password and switch-user
 * handlers record an analytics event, delegate to the shared login helpers, and send any exception
 * to OnUpdateWindowFailed. Two static helpers pad and decorate search prompt text and turn
 * microphone settings into button mappings. The nested ConfigurationWizardSink moves the wizard
 * from the user page to the document-types page and then to the options page, and it prepares each
 * page again when the user steps back.
 */
using Solridex.FootPedals;
using Solridex.InSync.Common;
using Solridex.InSync.Devices.Workstation;
using Solridex.InSync.Microphones;
using Solridex.InSync.PowerMic;
using Solridex.InSync.Recording;
using Solridex.InSync.RecMic;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.ServiceProxy.Containers;
using Solridex.InSync.SpeechMike;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.Connections;
using Solridex.InSync.Subsystems.FootPedals;
using Solridex.InSync.Subsystems.Job;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.PACS;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.SystemTrayManagement;
using Solridex.InSync.Subsystems.Versions;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.Windows;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Solridex.InSync
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application,
        Subsystems.Archive.IArchiveManagementSink,
        Subsystems.CacheManagement.ICacheManagementSink,
        Subsystems.DeviceManagement.IDeviceManagementSink,
        Subsystems.AudioPlayer.IAudioPlayerSubsystemListenerSink,
        Subsystems.FootPedals.IFootPedalSubsystemSink,
        Windows.Home.Sinks.IHomeControllerSink,
        Subsystems.Job.IJobSubsystemListener,
        Subsystems.Network.INetworkSubsystemListener,
        Subsystems.Operation.IOperationSubsystemSink,
        Subsystems.PACS.IPACSSubsystemListenerSink,
        Subsystems.Preferences.IPreferencesListenerSink,
        Subsystems.Session.ISessionListenerSink,
        Subsystems.UploadManagement.IUploadListenerSink,
        Subsystems.UploadManagement.IUploadManagementSink,
        Subsystems.MicrophoneManagement.IMicrophoneManagementSubsystemListenerSink,
        Subsystems.Preferences.IPreferencesSink,
        Subsystems.SystemTrayManagement.ISystemTrayManagementSink,
        Subsystems.Tickets.ITicketSubsystemSink,
        Subsystems.Versions.IVersionSubsystemSink,
        Subsystems.WindowsHook.IWindowsHookSink
    {
        #region --- URI --------------------------------------------------------

        /// <summary>
        /// The three lowercase scheme names are held in a static readonly array and exposed as
        /// IReadOnlyCollection, so no entries can be added through this field's type.
        /// </summary>
        private static readonly IReadOnlyCollection<string> allowedUriProtocol = new string[] { "http", "https", "mailto" };

        #endregion

        #region --- Construction -----------------------------------------------

        /// <summary>
        /// Calls only the Application base constructor and sets no fields of this part of the
        /// class.
        /// </summary>
        public App() : base()
        {
        }

        #endregion

        #region --- Startup Helper ---------------------------------------------

        /// <exception cref="ArgumentException">When an unknown <see cref="DocumentTypePromptType"/> value is present</exception>
        private string UpdateArtifactSearchPromptText(Solridex.InSync.Subsystems.Database.Entities.Location location, Solridex.InSync.ViewModels.DocumentTypePromptType docType, string promptText)
        {
            // A null prompt returns null and an empty one returns empty, before location is read,
            // so in these two cases location may be null.
            if (promptText == null) return null;
            if (string.IsNullOrEmpty(promptText)) return string.Empty;

            // None shares the patient-id settings with PatientID, and any other enum value throws
            // ArgumentException. paddedLength may hold no value, and the padding step below checks
            // for that.
            var (prefix, suffix, paddedLength) = docType switch
            {
                Solridex.InSync.ViewModels.DocumentTypePromptType.AccountNumber => (location.AccountNumberPrefix, location.AccountNumberSuffix, location.AccountNumberPaddedLength),
                Solridex.InSync.ViewModels.DocumentTypePromptType.OrderNumber => (location.OrderNumberPrefix, location.OrderNumberSuffix, location.OrderNumberPaddedLength),
                Solridex.InSync.ViewModels.DocumentTypePromptType.PatientID or
                Solridex.InSync.ViewModels.DocumentTypePromptType.None => (location.PatientIdPrefix, location.PatientIdSuffix, location.PatientIdPaddedLength),
                _ => throw new ArgumentException("Invalid value of DocumentTypePromptType")
            };

            // Only the first run of digits is matched. For "AB0042X" the match is "0042".
            var match = Regex.Match(promptText, @"(\d+)", RegexOptions.Compiled);
            // Padding happens only when the location supplies a length. When paddedLength has no
            // value, the digits are left exactly as typed.
            if (paddedLength is int length)
            {
                if (match.Success)
                {
                    // Leading zeros are stripped and the digits are then padded back to the
                    // configured width. With length 6, "0042" becomes "42" and then "000042". A
                    // run longer than the width, such as "1234567", is left unchanged by PadLeft,
                    // and "000" becomes "000000".
                    var paddedValue = match.Value.TrimStart('0').PadLeft(length, '0');
                    // string.Replace swaps every occurrence of the matched digit text, not just
                    // the first. With length 4, "12-12" becomes "0012-0012".
                    promptText = promptText.Replace(match.Value, paddedValue);
                }
            }

            // We do not want to duplicate the prefix if the user have typed it already
            if (!string.IsNullOrEmpty(prefix) && !promptText.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                // The digits are searched before the prefix is added, so digits in a prefix added
                // here are never padded. The check ignores case: with prefix "MRN", the text
                // "mrn000042" is left as it is.
                promptText = prefix + promptText;
            }
            // We do not want to duplicate the suffix if the user have typed it already
            if (!string.IsNullOrEmpty(suffix) && !promptText.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
            {
                // The suffix is added after the prefix. Traced with prefix "PT", suffix "-A" and
                // length 6: "42" becomes "000042", then "PT000042", then "PT000042-A".
                promptText += suffix;
            }

            return promptText;
        }

        /// <summary>
        /// Represents the result of an artifact search.
        /// </summary>
        private class ArtifactSearchResult
        {
            /// <summary>
            /// The properties are plain and unvalidated: Rows starts as null, and both flags start
            /// as false and may be set together.
            /// </summary>
            public IEnumerable<HeaderConfigurationSearchRowContainer> Rows { get; set; }
            public bool DidUserGoBack { get; set; }
            public bool DidNotFindResult { get; set; }
        }

        #endregion

        #region --- IWindowsHookSink ---------------------------------------

        /// <summary>
        /// Computed again on every read from the current MainWindow. The as cast yields null when
        /// the window's presentation source isn't an HwndSource.
        /// </summary>
        HwndSource Subsystems.WindowsHook.IWindowsHookSink.HwndSource => PresentationSource.FromVisual(MainWindow as System.Windows.Media.Visual) as HwndSource;
        /// <summary>
        /// Each read asks the current process for its Terminal Services session id, so the hook can
        /// tell which session it runs in.
        /// </summary>
        int Subsystems.WindowsHook.IWindowsHookSink.SessionId => Process.GetCurrentProcess().SessionId;
        /// <summary>
        /// Passes the live preferences object's PACS settings straight through and keeps no copy
        /// here.
        /// </summary>
        Subsystems.Preferences.PACSSettings Subsystems.WindowsHook.IWindowsHookSink.PACSSettings => preferences.PACSSettings;
        /// <summary>
        /// Asks preferences for the hot key list on every access instead of caching it.
        /// </summary>
        System.Collections.Generic.List<System.Windows.Forms.Keys> Subsystems.WindowsHook.IWindowsHookSink.SupportedHotKeys => this.preferences.GetSupportedHotKeys();

        /// <summary>
        /// Forwards to preferences on each call, so the hook always gets the current recording
        /// preferences.
        /// </summary>
        Solridex.InSync.ViewModels.RecordingPreferencesViewModel Subsystems.WindowsHook.IWindowsHookSink.GetRecordingPreferences()
        {
            return this.preferences.GetRecordingPreferences();
        }

        /// <summary>
        /// The message is shown first, then the exception is thrown so the failure reaches the hook
        /// subsystem's caller. Unlike the other failure callbacks, this one does not let execution
        /// carry on.
        /// </summary>
        void Subsystems.WindowsHook.IWindowsHookSink.OnInitializationFailed()
        {
            this.DisplayMessage("An error occurred while initializing the windows hook subsystem.", "Initialization Error", MessageBoxImage.Error);
            throw new InvalidOperationException("An error occurred while initializing the windows hook subsystem.");
        }

        /// <summary>
        /// This callback and the other failure callbacks below, except OnException, only show an
        /// error box and return. The hook subsystem's call then completes normally.
        /// </summary>
        void Subsystems.WindowsHook.IWindowsHookSink.OnDeviceHookFailed()
        {
            this.DisplayMessage("An error occurred while registering a device.", "Device Hook Error", MessageBoxImage.Error);
        }

        void Subsystems.WindowsHook.IWindowsHookSink.OnKeyboardHookFailed()
        {
            this.DisplayMessage("An error occurred during keyboard input.", "Keyboard Hook Error", MessageBoxImage.Error);
        }

        void Subsystems.WindowsHook.IWindowsHookSink.OnOpenFileMessageHookFailed()
        {
            this.DisplayMessage("An error occurred while opening the file.", "Open File Error", MessageBoxImage.Error);
        }

        void Subsystems.WindowsHook.IWindowsHookSink.OnMouseHookFailed()
        {
            this.DisplayMessage("An error occurred during mouse input.", "Mouse Hook Error", MessageBoxImage.Error);
        }

        void Subsystems.WindowsHook.IWindowsHookSink.OnSocketFailed()
        {
            this.DisplayMessage("An error occurred during a socket operation.", "Socket Error", MessageBoxImage.Error);
        }

        /// <summary>
        /// Exceptions reported here are only sent to analytics, and the user sees no message.
        /// </summary>
        void Subsystems.WindowsHook.IWindowsHookSink.OnException(Exception ex)
        {
            this.analyticsSubsystem.TrackException(ex);
        }

        void Subsystems.WindowsHook.IWindowsHookSink.OnSessionHookFailed()
        {
            this.DisplayMessage("An error occurred during a session update.", "Session Error", MessageBoxImage.Error);
        }

        #endregion

        // This needs to be a field, otherwise it gets cleaned up by the GC
        private ObservableCollection<Solridex.InSync.ViewModels.DeviceViewModel> ConnectedDevices = new ObservableCollection<Solridex.InSync.ViewModels.DeviceViewModel>();


        #region --- Home Window Sink ---------------------------------------

        /// <summary>
        /// Requires recordingControllerViewModel and a current session. With no session, the method
        /// returns quietly. The actual work runs in the three-argument overload inside an operation
        /// that waits when the subsystem is busy.
        /// </summary>
        private async Task AddNewDictationAsync()
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(AddNewDictationAsync));
            try
            {
                // When the controller is missing, this throw is caught by the general catch below
                // and shown as an "Add Error" box.
                var recordingController = this.recordingControllerViewModel ?? throw new InvalidOperationException("RecordingController is null");
                var session = recordingController.CurrentSession;
                // Even on this early return, the finally block writes the matching Stop trace.
                if (session == null) return;

                var operation = new Operation() { Description = "Add New Dictation", ShouldWaitWhenBusy = true };
                // session.User is read when the lambda runs, after the operation subsystem has
                // possibly waited for a busy operation to finish.
                await this.operationSubsystem.ExecuteAsync(operation, async op => await AddNewDictationAsync(recordingController, session.User, op));
            }
            catch (OperationTransitionException)
            {
                // The specific catches must stay above catch (Exception). Otherwise failed
                // transitions and cancellations would show an error box instead of only being
                // traced.
                this.traceSource.TraceEvent(TraceEventType.Information, 0, $"{nameof(AddNewDictationAsync)} Operation failed");
            }
            catch (OperationCanceledException)
            {
                // This also catches TaskCanceledException, which derives from
                // OperationCanceledException.
                this.traceSource.TraceEvent(TraceEventType.Information, 0, $"{nameof(AddNewDictationAsync)} Operation Cancelled");
            }
            catch (Exception e)
            {
                // Unexpected errors are traced at Information level and are the only case that
                // shows a message to the user.
                this.traceSource.TraceEvent(TraceEventType.Information, 0, $"Error in {nameof(AddNewDictationAsync)}: {e}");
                this.DisplayMessage("An error occurred while adding the dictation.", "Add Error", MessageBoxImage.Error);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Waits a short pre-defined time for an invisible <see cref="Control"/> to become visible and
        /// logs a warning if it does not.
        /// </summary>
        /// <param name="control">The <see cref="Control"/> of interest.</param>
        /// <returns>A <see cref="Task"/>.</returns>
        private async Task FixIsVisible(Control control)
        {
            // An already visible control returns at once without waiting.
            if (!control.IsVisible)
            {
                // The token source cancels itself after 500 ms, which bounds how long the wait can
                // last.
                var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromMilliseconds(500));
                try
                {
                    // If the visibility change doesn't happen before the token fires, the wait
                    // ends with OperationCanceledException, which is caught below.
                    await control.WhenIsVisibleChangesAsync(cts.Token);
                }
                catch (OperationCanceledException)
                {
                    // The timeout is only logged and not rethrown, so callers continue as if the
                    // control had become visible. The type's full name is used when Name is null.
                    var controlName = control.Name ?? control.GetType().FullName;
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Control " + controlName + " did not become visible in the specified time frame.");
                }
            }
        }

        /// <summary>
        /// Async method for changing the current DataCenter.
        /// </summary>
        private async Task ChangeRegionAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Every exception, including a cancellation from the token, ends in the catch below
            // and shows the same warning.
            try
            {
                // The same token is passed to each step, so cancelling it can interrupt the dialog
                // or the update.
                var selectRegionViewModel = this.CreateSelectRegionViewModel(cancellationToken);

                var newServer = await this.AskForRegionAsync(selectRegionViewModel, homeWindow, cancellationToken);

                if (newServer == null)
                {
                    // This means they just clicked cancel
                    return;
                }
                // Servers are compared by Id. With no current server, the ?. yields null, so the
                // new server is applied unless its Id is also null.
                if (newServer.Id == this.connectionSettingsSubsystem.CurrentServer?.Id)
                {
                    // No need to update if new server uri is matching the current server uri
                    return;
                }
                // Reached only when the user picked a server that differs from the current one.
                await this.UpdateRegionAsync(newServer, cancellationToken);
            }
            catch (Exception e)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(ChangeRegionAsync)}: {e}");
                this.DisplayMessage("An error occurred while updating the region. Please try again.", "Error", MessageBoxImage.Warning);
            }
        }

        #endregion

        #region --- RecorderMicSettingsListener ---------------------------

        /// <summary>
        /// This method collects the button mappings of the configured microphones into the new button mappings.
        /// </summary>
        static void AddMicrophoneSettings(Windows.Home.ViewModels.MicrophoneSettingsViewModel microphoneSettingsViewModel, MicrophoneType microphoneType, List<MicrophoneDeviceButtonMapping> newButtonMappings)
        {
            // A null view model or a null microphone list adds nothing. ToList takes a snapshot,
            // so changes to the collection during the loop don't break enumeration.
            var mics = microphoneSettingsViewModel?.Microphones?.ToList();
            if (mics == null) return;

            foreach (var micViewModel in mics)
            {
                // Microphones whose Identifier isn't a string are skipped entirely.
                if (micViewModel.Identifier is string deviceId)
                {
                    var buttonViewModels = micViewModel.Buttons?.ToList();
                    if (buttonViewModels != null)
                    {
                        foreach (var buttonModel in buttonViewModels)
                        {
                            var button = buttonModel.DeviceButton;
                            var buttonFunction = buttonModel.DeviceButtonFunction;
                            // Only buttons whose selected value is a MicrophoneButton produce a
                            // mapping, so unassigned buttons are left out.
                            if (buttonModel.SelectedButton?.Value is MicrophoneButton action)
                            {
                                var mapping = new MicrophoneDeviceButtonMapping()
                                {
                                    MicrophoneType = microphoneType,
                                    DeviceId = deviceId,
                                    Button = button,
                                    ButtonFunction = buttonFunction,
                                    Action = action,
                                };
                                // Appends to the caller's list without clearing it or checking for
                                // duplicates. The caller can gather several microphone types into
                                // one list, and calling twice for the same type adds the mappings
                                // twice.
                                newButtonMappings.Add(mapping);
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region --- IHomeWindowSink ---------------------------------------------

        /// <summary>
        /// A null microphone list counts as zero. TabIndex is reset to 0 only when HasItems changes
        /// from false to true, so refreshing a list that already had items keeps the selected tab.
        /// </summary>
        internal static void UpdateDevicesTabVisibility(Windows.Home.ViewModels.MicrophoneSettingsViewModel microphoneSettingsViewModel)
        {
            if ((microphoneSettingsViewModel.Microphones?.Count ?? 0) > 0)
            {
                if (!microphoneSettingsViewModel.HasItems)
                {
                    microphoneSettingsViewModel.TabIndex = 0;
                }

                microphoneSettingsViewModel.HasItems = true;
            }
            else
            {
                microphoneSettingsViewModel.HasItems = false;
            }
        }

        /// <summary>
        /// Returns the dictation together with its appointment, if it has one.
        /// </summary>
        private (InSyncDictationInfo dictation, ViewModels.AppointmentViewModel appointment) GetDictationObjectWithType(InSyncDictationInfo dictation)
        {
            // dictation must not be null. The appointment is fetched from the cache only when the
            // dictation references one, and otherwise the second element is null.
            return (dictation, dictation.Appointment == null ? null : this.cacheManagement.GetAppointment(dictation.Appointment));
        }
        #endregion

        #region --- ILoginWindowSink --------------------------------------------

        /// <summary>
        /// The analytics event is recorded before the attempt. Login then runs with no credentials
        /// and no options. Any exception, including a cancellation, is traced, tracked and handed
        /// to OnUpdateWindowFailed.
        /// </summary>
        private async Task OnLoginAsync(Operation operation)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(OnLoginAsync));
            try
            {
                this.analyticsSubsystem.TrackEvent(Subsystems.Analytics.AnalyticsEvents.Action, Subsystems.Analytics.AnalyticsPropertyKeys.CommandAction, Subsystems.Analytics.AnalyticsLabels.Login);
                await this.LoginAsync(null, LoginOptions.None, operation);
            }
            catch (Exception e)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(OnLoginAsync)}: {e}");
                this.analyticsSubsystem.TrackException(e);
                this.OnUpdateWindowFailed();
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Same pattern as login: an analytics event first, then LogoutAsync, with every exception
        /// traced, tracked and routed to OnUpdateWindowFailed.
        /// </summary>
        private async Task OnLogoutAsync(Operation operation)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(OnLogoutAsync));
            try
            {
                this.analyticsSubsystem.TrackEvent(Subsystems.Analytics.AnalyticsEvents.Action, Subsystems.Analytics.AnalyticsPropertyKeys.CommandAction, Subsystems.Analytics.AnalyticsLabels.Logout);

                await this.LogoutAsync(operation);
            }
            catch (Exception e)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"An error occurred while updating the window: {e}");
                this.analyticsSubsystem.TrackException(e);
                this.OnUpdateWindowFailed();
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Records the change-password event and then delegates. Failures take the same
        /// OnUpdateWindowFailed path as login.
        /// </summary>
        private async Task OnChangePasswordAsync(Operation operation)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(OnChangePasswordAsync));
            try
            {
                this.analyticsSubsystem.TrackEvent(Subsystems.Analytics.AnalyticsEvents.Action, Subsystems.Analytics.AnalyticsPropertyKeys.CommandAction, Subsystems.Analytics.AnalyticsLabels.ChangePassword);
                await ChangePasswordAsync(operation);
            }
            catch (Exception e)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(OnChangePasswordAsync)}: {e}");
                this.analyticsSubsystem.TrackException(e);
                this.OnUpdateWindowFailed();
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private async Task OnSwitchUserAsync(ViewModels.LoginCredentialsViewModel loginCredentials, Operation operation)
        {
            // The trace shows the user id when both the credentials and UserId are non-null, and
            // an empty string otherwise. Null credentials are accepted.
            this.traceSource.TraceEvent(TraceEventType.Start, 0, $"OnSwitchUser, loginID: {(loginCredentials != null && loginCredentials.UserId != null ? loginCredentials.UserId.ToString() : string.Empty)}");
            try
            {
                // Auto login is not attempted, so explicit credentials are not replaced by a stored
                // login. Null credentials use the normal login path.
                var loginOptions = LoginOptions.None;
                // Unlike OnLoginAsync, this records no analytics event before logging in.
                await this.LoginAsync(loginCredentials, loginOptions, operation);
            }
            catch (Exception e)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(OnSwitchUserAsync)}: {e}");
                this.analyticsSubsystem.TrackException(e);
                this.OnUpdateWindowFailed();
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
        #endregion

        #region --- ConfigureDevice  -----------------------------------------

        /// <summary>
        /// Its only member throws NotSupportedException, so a dictation read failure reported
        /// through this sink raises an exception instead of being handled.
        /// </summary>
        class WorkstationDeviceViewModelSink : Solridex.InSync.ViewModels.IDeviceViewModelSink
        {
            void Solridex.InSync.ViewModels.IDeviceViewModelSink.OnDictationReadFailed(Exception ex)
            {
                throw new NotSupportedException();
            }
        }
        partial class ConfigurationWizardSink : Solridex.InSync.Wpf.Controls.IWizardSink, Solridex.InSync.Sinks.ISelectDeviceConfigurationSink, Solridex.InSync.Subsystems.Session.ISessionListenerSink
        {
            /// <summary>
            /// Back-reference used to reach App's private traceSource and analyticsSubsystem, which
            /// a nested class is allowed to access.
            /// </summary>
            App app;
            Windows.DeviceConfiguration.ViewModels.ConfigureDeviceViewModel configureDeviceViewModel;
            /// <summary>
            /// Null until Start stores the wizard passed to it.
            /// </summary>
            Wpf.Controls.Wizard wizard;
            /// <summary>
            /// Stores only the references. The wizard is attached later, by Start.
            /// </summary>
            public ConfigurationWizardSink(App app, Windows.DeviceConfiguration.ViewModels.ConfigureDeviceViewModel configureDeviceViewModel)
            {
                this.app = app;
                this.configureDeviceViewModel = configureDeviceViewModel;
            }

            /// <summary>
            /// Shows the user page first. The order is to prepare the page, track it, navigate and
            /// then copy its title. Any failure is traced, tracked and handed to OnWizardFailed.
            /// </summary>
            public void Start(Wpf.Controls.Wizard wizard)
            {
                app.traceSource.TraceEvent(TraceEventType.Start, 0, "Start");
                try
                {
                    this.wizard = wizard;
                    var page = new Windows.DeviceConfiguration.SelectUserPage();
                    PrepareUsersPage(page, wizard);
                    app.analyticsSubsystem.TrackWindow(Subsystems.Analytics.AnalyticsPages.ConfigureUser, wizard);
                    wizard.Navigate(page);
                    wizard.Title = page.Title;
                }
                catch (Exception e)
                {
                    app.traceSource.TraceEvent(TraceEventType.Error, 0, "Error starting device configuration: {0}", e);
                    app.analyticsSubsystem.TrackException(e);
                    OnWizardFailed(wizard);
                }
                finally
                {
                    app.traceSource.TraceEvent(TraceEventType.Stop, 0);
                }
            }

            /// <summary>
            /// Runs synchronously and returns a completed task. The next page depends on the
            /// current one: the user page leads to document types, and document types lead to
            /// options. Next on any other page throws, and that exception is caught here.
            /// </summary>
            Task Wpf.Controls.IWizardSink.OnNextAsync(Wpf.Controls.Wizard wizard)
            {
                app.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(Wpf.Controls.IWizardSink.OnNextAsync));
                try
                {
                    Page pendingPage;
                    Subsystems.Analytics.AnalyticsPages pageType;
                    if (wizard.CurrentPage is Windows.DeviceConfiguration.SelectUserPage)
                    {
                        var selectDocumentTypesPage = new Windows.DeviceConfiguration.SelectDocumentTypesPage();
                        PrepareDocumentTypesPage(selectDocumentTypesPage, wizard);
                        pendingPage = selectDocumentTypesPage;
                        pageType = Subsystems.Analytics.AnalyticsPages.ConfigureDocumentType;
                    }
                    else if (wizard.CurrentPage is Windows.DeviceConfiguration.SelectDocumentTypesPage)
                    {
                        var selectOptionsPage = new Windows.DeviceConfiguration.SelectOptionsPage();
                        PrepareOptionsPage(selectOptionsPage, wizard);
                        pendingPage = selectOptionsPage;
                        pageType = Subsystems.Analytics.AnalyticsPages.ConfigureOptions;
                    }
                    else
                    {
                        throw new InvalidOperationException($"Unexpected navigation specified during device configuration");
                    }
                    // The page is fully prepared before it is tracked and navigated to, so the
                    // wizard never shows a page without its view model.
                    app.analyticsSubsystem.TrackWindow(pageType, wizard);
                    wizard.Navigate(pendingPage);
                    wizard.Title = pendingPage.Title;
                }
                catch (Exception e)
                {
                    app.traceSource.TraceEvent(TraceEventType.Error, 0, "Error initializing next configuration step: {0}", e);
                    app.analyticsSubsystem.TrackException(e);
                    OnWizardFailed(wizard);
                }
                finally
                {
                    app.traceSource.TraceEvent(TraceEventType.Stop, 0);
                }
                // Task.FromResult(0) is a completed Task<int>, returned as a plain Task.
                return Task.FromResult(0);
            }

            /// <summary>
            /// The wizard supplies the page being returned to. That page is reused but prepared
            /// again, so for the user page the folder selection is reset. This method doesn't
            /// navigate; it refreshes the page, records analytics and sets the title.
            /// </summary>
            Task Wpf.Controls.IWizardSink.OnBackAsync(Wpf.Controls.Wizard wizard, Page previousPage)
            {
                app.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(Wpf.Controls.IWizardSink.OnBackAsync));
                try
                {
                    Subsystems.Analytics.AnalyticsPages pageType;
                    if (previousPage is Windows.DeviceConfiguration.SelectUserPage)
                    {
                        PrepareUsersPage(previousPage as Windows.DeviceConfiguration.SelectUserPage, wizard);
                        pageType = Subsystems.Analytics.AnalyticsPages.ConfigureUser;
                    }
                    else if (previousPage is Windows.DeviceConfiguration.SelectDocumentTypesPage)
                    {
                        PrepareDocumentTypesPage(previousPage as Windows.DeviceConfiguration.SelectDocumentTypesPage, wizard);
                        pageType = Subsystems.Analytics.AnalyticsPages.ConfigureDocumentType;
                    }
                    else
                    {
                        // Going back to the options page, or to any other page type, throws, and
                        // OnWizardFailed handles it.
                        throw new InvalidOperationException($"Unexpected navigation specified during device configuration");
                    }
                    app.analyticsSubsystem.TrackWindow(pageType, wizard);
                    wizard.Title = previousPage.Title;
                }
                catch (Exception e)
                {
                    app.traceSource.TraceEvent(TraceEventType.Error, 0, "Error initializing last configuration page: {0}", e);
                    app.analyticsSubsystem.TrackException(e);
                    OnWizardFailed(wizard);
                }
                finally
                {
                    app.traceSource.TraceEvent(TraceEventType.Stop, 0);
                }
                return Task.FromResult(0);
            }

            /// <summary>
            /// Has no catch, so any exception reaches the catch in Start or OnBackAsync. Every call
            /// builds a new view model tied to this sink and the wizard.
            /// </summary>
            private void PrepareUsersPage(Windows.DeviceConfiguration.SelectUserPage page, Wpf.Controls.Wizard wizard)
            {
                app.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(PrepareUsersPage));
                try
                {
                    // Set to the first folder
                    this.configureDeviceViewModel.SelectedFolder = this.configureDeviceViewModel.Device.Folders.FirstOrDefault();
                    // The folder is reset above on every call, so returning to this page drops the
                    // earlier choice. If the device has no folders, FirstOrDefault sets
                    // SelectedFolder to null.
                    page.SelectUserPageViewModel = new Windows.DeviceConfiguration.ViewModels.SelectUserPageViewModel(this, wizard)
                    {
                        ConfigureDeviceViewModel = this.configureDeviceViewModel,
                    };
                }
                finally
                {
                    app.traceSource.TraceEvent(TraceEventType.Stop, 0);
                }
            }
        }
        #endregion
    }
}
