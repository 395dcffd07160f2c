/*
 * Manages the signed-in user. It logs in automatically from remembered, encrypted credentials, or
 * through a login dialog supplied by the sink, records the session, and logs out when an idle
 * timeout passes or the server no longer returns the user. The constructor only stores the sink
 * and service proxy. InitializeAsync must run next, because it supplies the other subsystems,
 * builds the timeout timer and hooks input activity. A successful login sets AuthenticatedUser and
 * AuthenticatedCredentials, starts the timer and notifies every registered listener. LogoutAsync
 * clears both, stops the timer and notifies listeners with null. Failures are traced, passed to
 * the sink's OnException and reported through a matching sink callback.
 */
using Solridex.Encryption;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.Database;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.Subsystems.Workstation;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Authentication.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Solridex.InSync.Subsystems.Authentication
{
    public class AuthenticationSubsystem
    {
        private const string APPLICATION_NAME = "InSync";
        /// <summary>
        /// Set by the constructor and used for the application version, encryption of stored
        /// credentials, the login and change-password dialogs, and failure callbacks.
        /// </summary>
        private IAuthenticationSubsystemSink sink;
        /// <summary>
        /// This field and the four below are assigned only in InitializeAsync and stay null until
        /// then, so the login, logout and password methods need initialization first.
        /// </summary>
        private PreferencesSubsystem preferencesSubsystem;
        private CacheManagementSubsystem cacheManagement;
        private WindowsHookSubsystem windowsHookSubsystem;
        private DatabaseSubsystem databaseSubsystem;
        private OperationSubsystem operationSubsystem;

        /// <summary>
        /// Ticks once a minute. InitializeAsync creates it stopped, OnLoginSucceededAsync enables
        /// it and LogoutAsync disables it.
        /// </summary>
        private DispatcherTimer timerTimeout;
        /// <summary>
        /// Time of the last mouse or keyboard input reported by the hook subsystem. Each tick
        /// compares it with the user's session timeout.
        /// </summary>
        private DateTime LastActivity;
        /// <summary>
        /// When the server last confirmed the session. It is set at login and after each successful
        /// check, and is checked again once it is more than five minutes old.
        /// </summary>
        private DateTime LastSessionVerify;
        /// <summary>
        /// The remembered-login record built at login; it can be null if building it failed. Its
        /// RememberPassword flag turns off idle logout, and ChangePasswordAsync updates its stored
        /// password.
        /// </summary>
        private LoginCredentialsViewModel AuthenticatedCredentials;
        public UserSessionViewModel AuthenticatedUser { get; private set; }

        /// <summary>
        /// Listeners awaited on every login and logout. Being a set, it holds a given sink only
        /// once.
        /// </summary>
        private HashSet<IAuthenticationListenerSink> observers = new HashSet<IAuthenticationListenerSink>();

        ////////////////////////////////////////////////////////////////////////////////

        System.Diagnostics.TraceSource traceSource;
        ServiceProxy.ServiceProxy serviceProxy;

        ////////////////////////////////////////////////////////////////////////////////

        public AuthenticationSubsystem(IAuthenticationSubsystemSink sink, ServiceProxy.ServiceProxy serviceProxy)
        {
            this.sink = sink;
            this.serviceProxy = serviceProxy;
            // Named after this type's full name, so trace configuration refers to it by that name.
            this.traceSource = new System.Diagnostics.TraceSource(this.GetType().FullName);
        }

        public void Dispose()
        {
            // Precondition: InitializeAsync must have run, because windowsHookSubsystem is
            // assigned only there.
            windowsHookSubsystem.MouseActivity -= WindowsHookSubsystem_MouseActivity;
            windowsHookSubsystem.KeyboardActivity -= WindowsHookSubsystem_KeyboardActivity;
        }

        #region Initialization

        public async Task InitializeAsync(PreferencesSubsystem preferencesSubsystem,
            CacheManagementSubsystem cacheManagement, WindowsHookSubsystem windowsHookSubsystem,
            DatabaseSubsystem databaseSubsystem, OperationSubsystem operationSubsystem)
        {
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Start, 0, "InitializeAsync");
            try
            {
                this.preferencesSubsystem = preferencesSubsystem;
                this.cacheManagement = cacheManagement;
                this.windowsHookSubsystem = windowsHookSubsystem;
                this.databaseSubsystem = databaseSubsystem;
                this.operationSubsystem = operationSubsystem;

                // The timer is created stopped and is started only after a successful login, so it
                // does not tick before a user exists.
                timerTimeout = new DispatcherTimer();
                timerTimeout.Interval = TimeSpan.FromMinutes(1);
                timerTimeout.Tick += timerTimeout_Tick;

                // Every input event refreshes LastActivity, which the timeout check reads.
                this.windowsHookSubsystem.MouseActivity += WindowsHookSubsystem_MouseActivity;
                this.windowsHookSubsystem.KeyboardActivity += WindowsHookSubsystem_KeyboardActivity;

                var lastUserId = this.preferencesSubsystem.LastUserId;
                // With no last user, initialization ends here and no login is attempted.
                if (lastUserId == null) return;

                var lastLogin = this.preferencesSubsystem.GetRememberedLogin(lastUserId);
                // Auto-login at startup needs a remembered record with IsPasswordRemembered set.
                // Otherwise no login is attempted here.
                if ((lastLogin == null)
                    || (lastLogin.IsPasswordRemembered != true))
                    return;

                //
                // Attempt to automatically login.
                //

                var loginOptions = LoginOptions.AttemptAutoLogin | LoginOptions.CanChangeClient;
                // The login runs as an operation named Login through the operation subsystem. The
                // operation object is passed to LoginAsync and on to each listener's notification.
                var operation = new Operation.Operation()
                {
                    Description = "Login",
                    ShouldWaitWhenBusy = true
                };

                await this.operationSubsystem.ExecuteAsync(operation, async (op) =>
                {
                    // The remembered record goes through the credential overload, which decrypts
                    // it. If the automatic attempt fails, the sink's manual login dialog is shown
                    // instead.
                    await this.LoginAsync(lastLogin, loginOptions, op);
                });
            }
            catch (Exception ex)
            {
                // Failures while storing subsystems, creating the timer or hooking events end
                // initialization with OnInitializationFailed. Failures inside LoginAsync itself
                // are caught and reported there.
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Error in {0}: {1}", "InitializeAsync", ex);
                sink.OnException(ex);
                sink.OnInitializationFailed();
            }
            finally
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Stop, 0);
            }
        }

        private void WindowsHookSubsystem_KeyboardActivity(object sender, EventArgs e)
        {
            this.LastActivity = DateTime.Now;
        }

        private void WindowsHookSubsystem_MouseActivity(object sender, EventArgs e)
        {
            this.LastActivity = DateTime.Now;
        }

        /// <summary>
        /// An async void event handler, so the two try blocks keep exceptions from escaping it. It
        /// returns early when no user is logged in, when the session is kept and no check is due,
        /// or when the server check succeeds. Every other path falls through to the logout below,
        /// including a null user from the server or an exception during the check.
        /// </summary>
        private async void timerTimeout_Tick(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    var authenticatedUser = AuthenticatedUser;
                    if(authenticatedUser == null)
                    {
                        return;
                    }

                    // Read in minutes from the user's settings. A missing user, settings object or
                    // value gives zero, which turns off the idle check.
                    var sessionTimeout = TimeSpan.FromMinutes(authenticatedUser.User?.UserSettings?.SessionTimeout ?? 0);
                    // Example: with SessionTimeout 15 and last input at 10:00, a tick at 10:14
                    // keeps the session (10:15 >= 10:14), while a tick at 10:16 falls through to
                    // logout. With a remembered password the idle comparison is skipped entirely.
                    var sessionVerificationInterval = TimeSpan.FromMinutes(5);

                    // If: User chose to remember their password, ignore session timeout.
                    // Else: Trigger session logout.
                    if (this.AuthenticatedCredentials?.RememberPassword == true || sessionTimeout == TimeSpan.Zero || LastActivity.Add(sessionTimeout) >= DateTimeOffset.Now)
                    {
                        // If: It's been a while since we validated the user's session.
                        // Else: No action necessary, just return. 
                        if (LastSessionVerify.Add(sessionVerificationInterval) < DateTimeOffset.Now)
                        {
                            // A null user means the server no longer returns this session, so
                            // control leaves this block and reaches the logout; LastSessionVerify
                            // is left unchanged.
                            var user = await serviceProxy.GetUserAsync(authenticatedUser.SessionKey, authenticatedUser.UserURL, CancellationToken.None);
                            if (user != null)
                            {
                                LastSessionVerify = DateTime.Now;
                                return;
                            }
                        }
                        else
                        {
                            // Less than five minutes since the last check, so the session is kept
                            // without contacting the server.
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception during the check is logged and then treated like a failed
                    // check: execution continues to the logout.
                    this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Error in {0}: {1}", "timerTimeout_Tick", ex);
                    this.sink.OnException(ex);
                }

                //
                // Logout the user.
                //

                var operation = new Operation.Operation()
                {
                    Description = "Logout",
                    ShouldWaitWhenBusy = true
                };

                // The logout runs as a Logout operation, which LogoutAsync passes on to listeners.
                await this.operationSubsystem.ExecuteAsync(operation, async (op) =>
                {
                    await this.LogoutAsync(op);
                });
            }
            catch (Exception ex)
            {
                // Reached by failures outside the inner check, such as from running the logout
                // operation; these are also reported with OnSessionTimeoutFailed.
                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Error in {0}: {1}", "timerTimeout_Tick", ex);
                this.sink.OnException(ex);
                this.sink.OnSessionTimeoutFailed();
            }
        }

        #endregion

        ////////////////////////////////////////////////////////////////////////////////

        #region Listener Management

        public void AddListener(IAuthenticationListenerSink sink)
        {
            this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Start, 0, "AddListener");
            try
            {
                // A duplicate registration is traced as a warning and ignored.
                if (this.observers.Contains(sink))
                {
                    this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Cannot add listener. It is already in queue.");
                    return;
                }

                this.observers.Add(sink);
            }
            finally
            {
                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Stop, 0);
            }
        }

        public void RemoveListener(IAuthenticationListenerSink sink)
        {
            this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Start, 0, "RemoveListener");
            try
            {
                // Removing a listener that was never added is traced as a warning, not treated as
                // an error.
                if (!this.observers.Remove(sink))
                {
                    this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Cannot remove listener. It does not exist in queue.");
                    return;
                }
            }
            finally
            {
                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Stop, 0);
            }
        }

        private async Task OnAuthenticationChangedAsync(UserSessionViewModel authenticatedUser, Operation.Operation operation)
        {
            // ToList copies the set first, so a listener that adds or removes listeners while
            // being called does not disturb the enumeration. All listeners run concurrently, and
            // the returned task faults if any of them fails. Each listener receives the
            // AuthenticatedUser property; both callers set it to the value they pass just before
            // calling.
            await Task.WhenAll(observers.ToList().Select(i => i.OnAuthenticationChangedAsync(AuthenticatedUser, operation)));
        }

        #endregion

        ////////////////////////////////////////////////////////////////////////////////

        internal async Task<bool> ProcessChangePasswordAsync(ChangePasswordViewModel changePasswordViewModel,
            CancellationToken cancellationToken)
        {
            this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Start, 0, "ProcessChangePasswordAsync");
            try
            {
                var serviceProxy = this.serviceProxy;
                var applicationVersion = this.sink.ApplicationVersion;
                var applicationName = APPLICATION_NAME;

                changePasswordViewModel.ErrorMessage = null;
                changePasswordViewModel.IsProcessing = true;
                // IsExpired is reset here, so a true value after the first AuthenticateAsync call
                // can only have been set during this attempt.
                changePasswordViewModel.IsExpired = false; // Clear isExpired flag on each attempt.

                // Mismatched entries fail locally, before the server is contacted.
                if (changePasswordViewModel.NewPassword != changePasswordViewModel.VerifyPassword)
                {
                    changePasswordViewModel.SetFailure("New and Verify passwords must match.", false);
                    changePasswordViewModel.PasswordChangeSucceeded = false;
                    return false;
                }

                //
                // Attempt to authenticate with the given credentials + new password.
                //

                var userSession = await AuthenticationFactory.AuthenticateAsync(changePasswordViewModel,
                    serviceProxy, applicationVersion, applicationName, cancellationToken);
                if (userSession != null)
                {
                    changePasswordViewModel.PasswordChangeSucceeded = true;
                    return true;
                }
                else
                {
                    //
                    // Authentication failed. Determine if we should retry.
                    //

                    if (!changePasswordViewModel.IsExpired)
                    {
                        // A failure that is not an expired password is final and is not retried.
                        changePasswordViewModel.PasswordChangeSucceeded = false;
                        return false;
                    }

                    //
                    // If the password expired, retry with the new password.
                    //

                    var result = await AuthenticationFactory.AuthenticateAsync(changePasswordViewModel,
                        serviceProxy, applicationVersion, applicationName, cancellationToken);

                    // Retries once with the same view model, and the result sets
                    // PasswordChangeSucceeded. Example: the first call fails with IsExpired set
                    // and the second returns a session, giving true; a null second result gives
                    // false.
                    changePasswordViewModel.PasswordChangeSucceeded = (result != null);
                    return changePasswordViewModel.PasswordChangeSucceeded == true;
                }
            }
            catch (Exception ex)
            {
                // Any exception shows a generic message on the view model and ends with the false
                // return below.
                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Error in {0}: {1}", "ProcessChangePasswordAsync", ex);
                this.sink.OnException(ex);
                changePasswordViewModel.SetFailure("An unknown error occurred while logging in.", true);
            }
            finally
            {
                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Stop, 0);
            }

            return false;
        }

        ////////////////////////////////////////////////////////////////////////////////

        internal async Task<UserSessionViewModel> ProcessLoginAsync(LoginViewModel loginViewModel,
            CancellationToken cancellationToken)
        {
            this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Start, 0, "ProcessLoginAsync");
            try
            {
                // Initialize view model. 
                var serviceProxy = this.serviceProxy;
                var cacheSubsystem = this.cacheManagement;
                var workstationIdentifier = this.preferencesSubsystem.WorkstationIdentifier;
                var applicationVersion = this.sink.ApplicationVersion;
                var applicationName = APPLICATION_NAME;

                loginViewModel.ErrorMessage = null;
                loginViewModel.IsProcessing = true;

                // Attempt to change password if the user's password is expired and the new passwords match.  
                if (loginViewModel.IsExpired && (loginViewModel.NewPassword != loginViewModel.VerifyPassword))
                {
                    // The new and verify passwords are compared only for an expired password; an
                    // ordinary login ignores them.
                    loginViewModel.SetFailure("New and Verify passwords must match.", true);
                    return null;
                }

                // Three steps must each succeed, in this order: authenticate, initialize the
                // session in the cache and database, then get the workstation device. A null or
                // false result at any step returns null.
                var userSession = await AuthenticationFactory.AuthenticateAsync(loginViewModel, 
                    serviceProxy, applicationVersion, applicationName, cancellationToken);

                if (userSession == null) // If: Login failed. 
                    return null;
                
                if (await AuthenticationFactory.InitializeUserSessionAsync(loginViewModel, userSession, 
                    serviceProxy, cacheSubsystem, databaseSubsystem, cancellationToken) == false) // If: Login failed.
                    return null;

                if (await AuthenticationFactory.GetWorkstationDeviceAsync(loginViewModel, userSession, 
                    serviceProxy, workstationIdentifier, cacheSubsystem, cancellationToken) == false) // If: Login failed. 
                    return null;

                // UserSession is set only after all three steps pass. OnLoginSucceededAsync later
                // reads the session from the view model, not from this return value.
                loginViewModel.UserSession = userSession;
                await this.cacheManagement.SaveLoginToDiskAsync();

                return loginViewModel.UserSession;
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Exception in {0}: {1}", "ProcessLoginAsync", ex);
                this.sink.OnException(ex);
                loginViewModel.SetFailure("Login Failed", true);
            }
            finally
            {
                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Stop, 0);
            }

            return null;
        }

        ////////////////////////////////////////////////////////////////////////////////

        public async Task<UserSessionViewModel> LoginAsync(string username, string clientName, string password,
            bool rememberUsername, bool rememberPassword, LoginOptions loginOptions,
            Operation.Operation operation)
        {
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Start, 0, "LoginAsync");
            try
            {
                // The sink is told first. Every path afterwards reaches OnAuthenticationSucceeded,
                // OnAuthenticationCancelled or OnAuthenticationFailed.
                sink.OnAuthenticationStarted();

                var cancellationToken = CancellationToken.None;

                //
                // Determine if we should try logging in automatically.
                //

                var tryAutoLogin = ((clientName != null)
                    && (username != null)
                    && (password != null)
                    && loginOptions.HasFlag(LoginOptions.AttemptAutoLogin));

                //
                // Ask the user for his username, password, and system to login to.
                //

                var viewModel = new LoginViewModel(this)
                {
                    UserName = username,
                    Client = clientName,
                    Password = password,
                    RememberUsername = rememberUsername,
                    RememberPassword = rememberPassword,
                    CanChangeClient = loginOptions.HasFlag(LoginOptions.CanChangeClient),
                };

                // Auto-login is tried only when username, client and password are all non-null and
                // AttemptAutoLogin is set. For example, a remembered login without a stored
                // password has a null password, so the manual dialog opens directly. If auto-login
                // fails, the same already-filled view model is handed to the manual dialog.
                var userSession = (tryAutoLogin) ? await ProcessLoginAsync(viewModel, cancellationToken) : null;
                if (userSession == null)
                {
                    // A null result from the sink's dialog is treated as cancellation.
                    userSession = await sink.OnManualLoginAsync(viewModel, cancellationToken);
                }

                if (userSession != null)
                {
                    // The result is replaced by OnLoginSucceededAsync's return value, which it
                    // reads from viewModel.UserSession. A manual login therefore has to leave the
                    // session on the view model, as ProcessLoginAsync does when it succeeds.
                    userSession = await OnLoginSucceededAsync(viewModel, operation);
                }
                else
                {
                    sink.OnAuthenticationCancelled();
                }

                return userSession;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "An error occurred while logging in: {0}", ex);
                sink.OnException(ex);
                sink.OnAuthenticationFailed();
            }
            finally
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Stop, 0);
            }

            return null;
        }

        /// <summary>
        /// There is no catch here: an exception outside the record-saving block reaches LoginAsync,
        /// which reports OnAuthenticationFailed and returns null.
        /// </summary>
        private async Task<UserSessionViewModel> OnLoginSucceededAsync(LoginViewModel viewModel, Operation.Operation operation)
        {
            this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Start, 0, "OnLoginSucceededAsync");
            try
            {
                //
                // We need to create database records based upon the login result.
                //

                var userSession = viewModel.UserSession;

                // The session goes into the live cache first, then the login is written to disk.
                this.cacheManagement.Save(userSession); // Updates the live database cache with the user session. 
                await this.cacheManagement.SaveLoginToDiskAsync(); // Updates persisted store with login session view model.

                //
                // If the user has the permissions, save their password if requested.
                //

                if (viewModel.RememberPassword == true)
                {
                    // Both the client setting and the user setting must allow saving the password,
                    // and a null user setting counts as not allowed. The non-short-circuit |
                    // evaluates both. Example: client true and user null turns RememberPassword
                    // off and notifies the sink.
                    var clientCanSaveInSyncPassword = userSession.User.Client.ClientSettings.CanSaveInSyncPassword;
                    var userCanSaveInSyncPassword = (userSession.User.UserSettings.CanSaveInSyncPassword ?? false);

                    if (!clientCanSaveInSyncPassword | !userCanSaveInSyncPassword)
                    {
                        viewModel.RememberPassword = false;
                        this.sink.OnUserSettingsPasswordSaveFailed();
                    }
                }

                //
                // Save users password in preferences when requested.
                //

                LoginCredentialsViewModel record = null;

                // A failure building or saving the record is reported but does not stop the login.
                // The record can then be null or partly filled, and it is still kept as
                // AuthenticatedCredentials.
                try
                {
                    record = new LoginCredentialsViewModel
                    {
                        UserId = userSession.UserId,
                        RememberUserName = viewModel.RememberUsername ?? false,
                        RememberPassword = viewModel.RememberPassword ?? false,
                        LastLogin = DateTime.Now
                    };

                    // Username and client are stored encrypted only when the username is
                    // remembered, and the password only when the password is remembered; otherwise
                    // each field is null.
                    record.UserName = ((viewModel.RememberUsername ?? false) ? this.sink.AuthenticationEncryption.Encrypt(viewModel.UserName) : null);
                    record.Password = ((viewModel.RememberPassword ?? false) ? this.sink.AuthenticationEncryption.Encrypt(viewModel.Password) : null);
                    record.ClientName = ((viewModel.RememberUsername ?? false) ? this.sink.AuthenticationEncryption.Encrypt(viewModel.Client) : null);

                    // LastUserId changes on every successful login. The record is kept only when
                    // the username is remembered. With RememberPassword true but RememberUsername
                    // false, the record is removed, so the password is not kept either.
                    this.preferencesSubsystem.LastUserId = record.UserId;

                    // If: User opted to remember username.
                    // Else: Remove recorded username.
                    if (record.RememberUserName ?? false)
                        this.preferencesSubsystem.AddRememberedLogin(record);
                    else
                        this.preferencesSubsystem.RemoveRememberedLogin(record.UserId);
                }
                catch (Exception ex)
                {
                    this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "An error occurred saving user information: {0}", ex);
                    this.sink.OnException(ex);
                    this.sink.OnSaveUserInformationFailed();
                }

                //
                // Update the authentication state of this subsystem.
                //

                this.LastSessionVerify = DateTime.Now;
                // Starting the timer begins the idle and session checks. LastSessionVerify was set
                // just before, so the first server check comes about five minutes after login.
                this.timerTimeout.IsEnabled = true;

                // Set before listeners are notified so that they see the new user through the
                // property.
                this.AuthenticatedUser = userSession;
                this.AuthenticatedCredentials = record;

                // Listeners are awaited before the sink hears of success, so a listener failure
                // turns the login into a reported failure.
                await this.OnAuthenticationChangedAsync(this.AuthenticatedUser, operation);
                this.sink.OnAuthenticationSucceeded();

                return this.AuthenticatedUser;
            }
            finally
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Stop, 0);
            }
        }

        ////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Logs in by using cached user credentials.
        /// </summary>
        public async Task<UserSessionViewModel> LoginAsync(LoginCredentialsViewModel loginCredentials,
            LoginOptions loginOptions, Operation.Operation operation)
        {
            //
            // Setup local variables.
            //

            string username = null,
                clientName = null,
                password = null;

            // With null loginCredentials these defaults go straight to LoginAsync, which shows the
            // manual dialog with no values filled in.
            bool rememberUsername = false,
                rememberPassword = false;

            //
            // Load the credentials and thier save state.
            //

            if (loginCredentials != null)
            {
                // Each field is decrypted only if it is stored, and the password only when
                // IsPasswordRemembered is true. If a decryption throws, fields decrypted before it
                // are kept, later ones stay null and both remember flags stay false. For example,
                // a failing client name leaves clientName and password null, so auto-login is
                // skipped and the manual dialog opens with just the username.
                try
                {
                    if (loginCredentials.UserName != null)
                    {
                        username = this.sink.AuthenticationEncryption.Decrypt(loginCredentials.UserName);
                    }
                    if (loginCredentials.ClientName != null)
                    {
                        clientName = this.sink.AuthenticationEncryption.Decrypt(loginCredentials.ClientName);
                    }
                    if (loginCredentials.Password != null)
                    {
                        if (loginCredentials.IsPasswordRemembered == true)
                        {
                            password = this.sink.AuthenticationEncryption.Decrypt(loginCredentials.Password);
                        }
                    }

                    rememberUsername = (loginCredentials.RememberUserName == true);
                    rememberPassword = (loginCredentials.RememberPassword == true);
                }
                catch (Exception ex)
                {
                    this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "An error occurred while loading user information: {0}", ex);
                    this.sink.OnException(ex);
                    this.sink.OnLoadUserInformationFailed();
                }
            }

            //
            // Attempt to login with the given credentials.
            //

            return await this.LoginAsync(username, clientName, password, rememberUsername, rememberPassword, loginOptions, operation);
        }

        ////////////////////////////////////////////////////////////////////////////////

        public async Task<UserSessionViewModel> LoginAsLastUserAsync(LoginOptions loginOptions, Operation.Operation operation)
        {
            // Whatever record the preferences return for the last user id is passed on. A null
            // record leads to the manual dialog with empty fields.
            var lastUserId = this.preferencesSubsystem.LastUserId;
            var lastUserSession = this.preferencesSubsystem.GetRememberedLogin(lastUserId);

            return await this.LoginAsync(lastUserSession, loginOptions, operation);
        }

        ////////////////////////////////////////////////////////////////////////////////

        public async Task LogoutAsync(Operation.Operation operation)
        {
            this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Start, 0, "LogoutAsync");
            try
            {
                //
                // Clear the authentication information.
                //

                this.AuthenticatedUser = null;
                this.AuthenticatedCredentials = null;
                // Stopping the timer ends idle and session checks. Listeners are then notified
                // with a null user.
                this.timerTimeout.IsEnabled = false;

                await this.OnAuthenticationChangedAsync(this.AuthenticatedUser, operation);
            }
            catch (Exception ex)
            {
                // By the time this runs, the user and credentials may already be cleared, because
                // listeners are notified after clearing.
                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "An error occurred while logging out: {0}", ex);
                this.sink.OnException(ex);
                this.sink.OnDeauthenticationFailed();
            }
            finally
            {
                this.traceSource.TraceEvent(System.Diagnostics.TraceEventType.Stop, 0);
            }
        }

        ////////////////////////////////////////////////////////////////////////////////

        public async Task<bool> ChangePasswordAsync(Operation.Operation operation)
        {
            try
            {
                // Calling this while logged out throws, and the catch below turns that into
                // OnChangePasswordFailed and a false result.
                if (AuthenticatedUser == null)
                {
                    throw new InvalidOperationException("User is not logged in.");
                }

                var cancellationToken = CancellationToken.None;

                // Any missing user or client leaves the matching view model field null.
                var userName = AuthenticatedUser.User?.UserName;
                var clientName = AuthenticatedUser.User?.Client?.Code;
                var clientPasswordRequirements = AuthenticatedUser.User?.Client?.ClientPasswordComplexitySettings;

                //
                // Ask the user for new password.
                //

                var viewModel = new ChangePasswordViewModel(this)
                {
                    UserName = userName,
                    Client = clientName,
                    PasswordRequirements = clientPasswordRequirements
                };

                var result = await sink.OnChangePasswordAsync(viewModel, cancellationToken);
                if (result)
                {
                    var credential = AuthenticatedCredentials;
                    // The stored password is replaced only when the current credentials keep one,
                    // so the next auto-login uses the new password. credential and
                    // AuthenticatedCredentials are the same object, so the saved record carries
                    // the newly encrypted password.
                    if ((credential != null) && (credential.IsPasswordRemembered == true))
                    {
                        //
                        // Save the change password.
                        //

                        AuthenticatedCredentials.Password = this.sink.AuthenticationEncryption.Encrypt(viewModel.NewPassword);
                        this.preferencesSubsystem.AddRememberedLogin(credential);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "An error occurred while changing your password: {0}", ex);
                sink.OnException(ex);
                sink.OnChangePasswordFailed();
            }
            finally
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Stop, 0);
            }

            return false;
        }
    }
}
