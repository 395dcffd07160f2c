/*
 * Signs users in and out of the App, keeps the remembered login and the current session in step,
 * opens the change-password dialog and registers the workstation device with the server.
 * LoginAsync first tries ProcessAutomaticLoginAsync (refresh token, then legacy credentials) and
 * otherwise loops over OnManualLoginAsync until the user cancels or an acceptable client is used.
 * It then saves the session to the cache and to disk, updates the remembered login in preferences
 * and hands the session to the session subsystem. GetWorkstationDeviceAsync fetches the
 * workstation device, corrects its flags on the server, and makes sure a root device folder and a
 * configuration option for the user's client exist. The remaining members forward cache paths and
 * settings to the cache subsystem and manage per-feature cancellation token sources, where each
 * new token cancels the one before it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Solridex.Core;
using Solridex.DataFlow;
using Solridex.Encryption;
using Solridex.FootPedals;
using Solridex.InSync.Common;
using Solridex.InSync.Devices;
using Solridex.InSync.Devices.Workstation;
using Solridex.InSync.Microphones;
using Solridex.InSync.Packages;
using Solridex.InSync.PowerMic;
using Solridex.InSync.RecMic;
using Solridex.InSync.Recording;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.SpeechMike;
using Solridex.InSync.Subsystems.Analytics;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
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
using Solridex.InSync.ValueConverters;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows;
using Solridex.InSync.Windows.Authentication;
using Solridex.InSync.Windows.Authentication.ViewModels;
using Solridex.InSync.Windows.Home;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.Model.HeaderConfiguration;
using Solridex.ShadowSync.Model;
using Solridex.WpfDockLibrary;
using Solridex.WpfPatterns;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Path = System.IO.Path;

namespace Solridex.InSync {
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : IArchiveManagementSink, ICacheManagementSink, IDeviceManagementSink, IAudioPlayerSubsystemListenerSink, IFootPedalSubsystemSink, IHomeControllerSink, IJobSubsystemListener, INetworkSubsystemListener, IOperationSubsystemSink, IPACSSubsystemListenerSink, IPreferencesListenerSink, ISessionListenerSink, IUploadListenerSink, IUploadManagementSink, IMicrophoneManagementSubsystemListenerSink, IPreferencesSink, ISystemTrayManagementSink, ITicketSubsystemSink, IVersionSubsystemSink, IWindowsHookSink {

		/// <summary>
		/// Attempts to acquire a workstation device.
		/// </summary>
		/// <param name="userSession">A user session to use for the device folder.</param>
		/// <param name="workstationIdentifier">The hardware identifier of the workstation.</param>
		/// <param name="cancellationToken">A cancellation token.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		private async Task<AuthenticationResult> GetWorkstationDeviceAsync(UserSessionViewModel userSession, string workstationIdentifier, CancellationToken cancellationToken) {
			// The Start event here is paired with the Stop event in the finally block, so every
			// return path below, success or failure, closes the trace.
			traceSource.TraceEvent(TraceEventType.Start, 0, nameof(GetWorkstationDeviceAsync));
			try {
				// Only a Success status carries device data. Every other status is turned into an
				// AuthenticationResult.Failure with the same user-facing text, and only the trace
				// message tells them apart.
				var getDeviceResult = await serviceProxy.GetDeviceAsync(DeviceApiTypes.InSyncWorkstation, workstationIdentifier, false, false, cancellationToken);
				switch (getDeviceResult.Status) {
					case ContainerStatus.Success:
						var device = getDeviceResult.Data;
						var deviceAuthenticationToken = device.DeviceSessionToken;
						var sessionToken = userSession.SessionToken;
						// The server edit and the folder option call use the user's session token,
						// while the folder read and create calls use the device's own
						// authentication token.
						var currentClient = userSession.User.Client;

						// Suppress unwanted options.
						if (device.Data.ShowsDictationLog == true || device.Data.PrintsDictationLog == true || device.Data.TypeId != DeviceApiTypes.InSyncWorkstation) {
							// These values are changed on the server copy before the view model is
							// built. Because the condition is false whenever neither flag is true,
							// the two dictation log flags on the view model end up false on either
							// path.
							device.Data.ShowsDictationLog = false;
							device.Data.PrintsDictationLog = false;
							device.Data.TypeId = DeviceApiTypes.InSyncWorkstation;

							// If the edit is rejected, the method stops before any view model or
							// folder is created.
							var editDeviceResult = await serviceProxy.EditDeviceAsync(sessionToken, device.DeviceUri, device.Data, cancellationToken);
							if (!editDeviceResult) {
								traceSource.TraceEvent(TraceEventType.Warning, 0, "Unable to Edit Device");
								return new AuthenticationResult.Failure("Unable to update workstation information.");
							}
						}

						var deviceViewModel = new DeviceViewModel(new WorkstationDeviceViewModelSink(), new InSyncWorkstationDevice(device.Data.Identifier)) {
							DeviceUri = device.DeviceUri,
							FoldersUri = device.FoldersUri,
							DictationsUri = device.DictationsUri,
							ShowsDictationLog = device.Data.ShowsDictationLog == true,
							PrintsDictationLog = device.Data.PrintsDictationLog == true,
						};

						// The root folder is read from Folders only after OnConnected has run on
						// the new view model.
						deviceViewModel.OnConnected();

						var workstationRootFolderViewModel = deviceViewModel.Folders.FirstOrDefault();

						// A null result means the request failed and ends the login with an error.
						// An empty list only means the server has no folder yet, which the next
						// steps handle by creating one.
						var getDeviceFoldersResult = await serviceProxy.GetDeviceFoldersAsync(deviceAuthenticationToken, device.FoldersUri, device.Data, cancellationToken);
						if (getDeviceFoldersResult == null) {
							traceSource.TraceEvent(TraceEventType.Warning, 0, "Get Device Folders Failed");
							return new AuthenticationResult.Failure("Unable to obtain workstation information.");
						}

						var deviceFolderData = getDeviceFoldersResult.FirstOrDefault();

						// With no folder on the server, one is created from the local root folder
						// view model, and the created folder then stands in for the missing one.
						if (deviceFolderData == null) {
							var addDeviceFolderResult = await serviceProxy.AddDeviceFolderAsync(deviceAuthenticationToken, device.FoldersUri, device.Data, ModelFactory.Create(workstationRootFolderViewModel), cancellationToken);
							if (addDeviceFolderResult == null) {
								traceSource.TraceEvent(TraceEventType.Warning, 0, "Add Device Folder Failed");
								return new AuthenticationResult.Failure("Unable to obtain workstation information.");
							}
							deviceFolderData = addDeviceFolderResult;
						}

						// The server's id and URIs are copied onto the local root folder so later
						// calls against this folder reach the server record.
						workstationRootFolderViewModel.Id = deviceFolderData.Data.Id;
						workstationRootFolderViewModel.FoldersUri = deviceFolderData.FoldersUri;
						workstationRootFolderViewModel.OptionsUri = deviceFolderData.OptionsUri;

						// A null configuration list is replaced by an empty one, so the Any check
						// and the Add below always work on a list.
						var configurationOptions = deviceFolderData.Data.Configurations ?? new List<DeviceFolderConfigurationOption>();

						// Makes sure the folder has an option for the logged-in user's client. For
						// example, if the options cover clients 5 and 7 and the user belongs to
						// client 9, an option for client 9 is created on the server and appended
						// to the list.
						if (!configurationOptions.Any(i => i.ClientId == currentClient.Id)) {
							var option = new DeviceFolderConfigurationOption {
								ClientId = currentClient.Id,
							};
							var addedOption = await serviceProxy.AddDeviceFolderOptionAsync(sessionToken, deviceFolderData.OptionsUri, option, cancellationToken);
							if (addedOption == null) {
								traceSource.TraceEvent(TraceEventType.Warning, 0, "Unable to Add Device Folder Configuration Option");
								return new AuthenticationResult.Failure("Unable to obtain workstation information.");
							}
							configurationOptions.Add(addedOption);
						}

						// Adds a view model for each client option that has none yet, matched by
						// client id. Existing view models are kept, so running this twice creates
						// no duplicates. The client object is resolved from the cache by id.
						foreach (var shadowSyncOption in configurationOptions) {
							var optionViewModel = workstationRootFolderViewModel.ConfigurationOptions.FirstOrDefault(i => i.Client.Id == shadowSyncOption.ClientId);
							if (optionViewModel == null) {
								optionViewModel = new DeviceFolderConfigurationOptionViewModel {
									Client = cacheManagement.GetClient(shadowSyncOption.ClientId),
								};
								workstationRootFolderViewModel.ConfigurationOptions.Add(optionViewModel);
							}
						}
						return new AuthenticationResult.Success();
					case ContainerStatus.ConnectionFailure:
						traceSource.TraceEvent(TraceEventType.Warning, 0, "Get Device Connection Failed");
						return new AuthenticationResult.Failure("Unable to obtain workstation information.");
					case ContainerStatus.Failure:
						traceSource.TraceEvent(TraceEventType.Warning, 0, "Get Device Failed");
						return new AuthenticationResult.Failure("Unable to obtain workstation information.");
					case ContainerStatus.NotFound:
						traceSource.TraceEvent(TraceEventType.Warning, 0, "Device Not Found");
						return new AuthenticationResult.Failure("Unable to obtain workstation information.");
					// Unknown statuses reuse the "Device Not Found" trace text.
					default: // Something else went wrong.
						traceSource.TraceEvent(TraceEventType.Warning, 0, "Device Not Found");
						return new AuthenticationResult.Failure("Unable to obtain workstation information.");
				}
			} finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		/// <summary>
		/// Attempts form automatic login with the information on the workstation.
		/// </summary>
		/// <param name="loginCredentials">Login credentials to use to authenticate with.</param>
		/// <param name="cancellationToken">A cancellation token.</param>
		/// <returns>Null if the automatic login failed, or a <see cref="LoginResultViewModel"/> if the automatic login succeeded.</returns>
		public async Task<LoginResultViewModel> ProcessAutomaticLoginAsync(LoginCredentialsViewModel loginCredentials, CancellationToken cancellationToken) {
			// No credentials means nothing to try, and the caller goes on to a manual login.
			if (loginCredentials == null) {
				return null;
			}
			// A refresh token takes priority. If refresh-token login fails, the method returns
			// null without falling back to the user name and password, even when those are
			// present.
			if (loginCredentials.RefreshToken != null) {
				// The cast through as yields null for any result that is not the Success type, so
				// every kind of failure collapses to a null return.
				var loginResult = await ProcessRefreshTokenLoginAsync(loginCredentials.RefreshToken, cancellationToken) as AuthenticationResult<LoginResultViewModel>.Success;
				if (loginResult != null) {
					return loginResult.Data;
				}
			} else if (loginCredentials.ClientName != null && loginCredentials.UserName != null && loginCredentials.Password != null) {
				// The legacy path runs only when client, user name and password are all non-null.
				// Empty strings still pass this check.
				var loginResult = await ProcessLegacyLoginAsync(loginCredentials, cancellationToken) as AuthenticationResult<LoginResultViewModel>.Success;
				if (loginResult != null) {
					return loginResult.Data;
				}
			}
			return null;
		}

		/// <summary>
		/// Performs a login, either by automatically logging in based on the credentials and options, or by prompting the user for any necessary information.
		/// </summary>
		/// <param name="loginOptions">The options to consider when logging in.</param>
		/// <returns>A <see cref="UserSessionViewModel"/> representing the login was successful, or Null if the user canceled or the login was not successful.</returns>
		public async Task<UserSessionViewModel> LoginAsync(LoginCredentialsViewModel loginCredentials, LoginOptions loginOptions, Operation operation) {
			traceSource.TraceEvent(TraceEventType.Start, 0, nameof(LoginAsync));
			// Nothing in this method can cancel the token it passes down, so the login steps run
			// until they finish or the user closes the prompts.
			CancellationToken cancellationToken = CancellationToken.None;

			try {
				// Automatic login is tried only when the AttemptAutoLogin flag is set and
				// credentials were supplied. LoginAsCurrentOrNewUserAsync passes null credentials,
				// so that path always goes straight to the manual prompt.
				var loginResult = loginOptions.HasFlag(LoginOptions.AttemptAutoLogin) && loginCredentials is not null
					? await ProcessAutomaticLoginAsync(loginCredentials, cancellationToken)
					: null;

				if (loginResult is null) {
					var isDone = false;
					// The prompt is shown again until the user cancels (a null result) or a login
					// is accepted. The same original credentials are offered on each pass.
					while (!isDone) {
						loginResult = await OnManualLoginAsync(loginCredentials, cancellationToken);
						if (loginResult == null) {
							isDone = true;
							continue;
						}

						// When a specific client is required, names are compared trimmed and
						// case-insensitively. For example, " Acme " and "acme" match. If the
						// caller's client name is null, any client is accepted. A mismatch shows a
						// message and loops back to the prompt without keeping that login.
						if (loginOptions.HasFlag(LoginOptions.RequireSpecificClient)) {
							var attemptedClientName = loginCredentials?.ClientName?.Trim();
							if (attemptedClientName is not null) {
								var loggedInClientName = loginResult.LoginCredentials?.ClientName?.Trim();
								if (string.Equals(loggedInClientName, attemptedClientName, StringComparison.CurrentCultureIgnoreCase)) {
									// login succeeded
									isDone = true;
									continue;
								}

								DisplayMessage($"You must login using client: {attemptedClientName}", "Invalid Client", MessageBoxImage.Hand);
								continue;
							}
						}

						isDone = true;
					}
				}

				// A cancelled prompt or an incomplete result returns null here, before anything is
				// saved.
				if (loginResult?.UserSession is not {} userSession || loginResult.LoginCredentials is not {} newLoginCredentials) {
					return null;
				}

				// The session is written to the cache and to disk before preferences are touched,
				// so a failure while saving preferences below does not undo it.
				cacheManagement.Save(userSession);
				await cacheManagement.SaveLoginToDiskAsync();

				// Errors while saving preferences are reported and swallowed in this inner try, so
				// the login still completes and the session is still set.
				try {
					preferences.LastUserId = newLoginCredentials.UserId;
					if (newLoginCredentials.RememberUserName) {
						if (newLoginCredentials.RememberPassword) {
							// Saving the password needs both the client setting and the user
							// setting to be true. A missing user setting counts as false. For
							// example, a client that allows it combined with a user whose setting
							// is null yields false.
							var canSaveInSyncPassword = userSession.User.Client.ClientSettings.CanSaveInSyncPassword & userSession.User.UserSettings.CanSaveInSyncPassword.GetValueOrDefault(false);

							// When saving is not allowed, the password and refresh token are
							// cleared but the user name is still remembered.
							if (!canSaveInSyncPassword) {
								newLoginCredentials.RememberPassword = false;
								newLoginCredentials.Password = null;
								newLoginCredentials.RefreshToken = null;
								DisplayMessage("User settings do not allow passwords to be saved.", "Password cannot be saved", MessageBoxImage.Asterisk);
							}
						} else {
							// When only the user name is remembered, the password and refresh
							// token are dropped before the preference is built.
							newLoginCredentials.Password = null;
							newLoginCredentials.RefreshToken = null;
						}

						// The remembered-login preference is built from the credentials together
						// with authenticationEncryption.
						var newLoginPreference = ModelFactory.Create(newLoginCredentials, authenticationEncryption); 
						preferences.UpdateRememberedLogin(newLoginPreference);
					} else {
						// If the user name is not to be remembered, any remembered login for this
						// user id is removed.
						preferences.RemoveRememberedLogin(newLoginCredentials.UserId);
					}
				} catch (Exception ex) {
					traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred saving user information: {0}", ex);
					analyticsSubsystem.TrackException(ex);
					DisplayMessage("An error occurred while saving user information.", "Save Error", MessageBoxImage.Hand);
				}

				// The session becomes current only after it has been persisted and preferences are
				// updated.
				await sessionSubsystem.SetCurrentSessionAsync(userSession, operation);

				analyticsSubsystem.TrackEvent(AnalyticsEvents.Operation, AnalyticsPropertyKeys.OperationSucceeded, AnalyticsLabels.Login);
				return userSession;
			} catch ( Exception exception ) {
				traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while logging in: {0}", exception);
				analyticsSubsystem.TrackException(exception);
				analyticsSubsystem.TrackEvent(AnalyticsEvents.Operation, AnalyticsPropertyKeys.OperationFailed, AnalyticsLabels.Login);
				DisplayMessage("An error occurred while logging in. Please verify your user information and try again.", "Login Error", MessageBoxImage.Hand);
			} finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
			return null;
		}

		/// <summary>
		/// Uses the currently logged in user or displays the login window and allows the user to login.
		/// </summary>
		/// <returns></returns>
		public async Task<UserSessionViewModel> LoginAsCurrentOrNewUserAsync(LoginOptions loginOptions, OperationSubsystem operationSubsystem) {
			// An existing session is returned as it is, without starting an operation or showing
			// any prompt.
			var currentSession = sessionSubsystem.GetCurrentSession();
			if (currentSession != null) {
				return currentSession;
			}

			var operation = new Operation {
				Description = "Login",
				ShouldWaitWhenBusy = true,
			};

			// The login runs inside an operation that waits when the subsystem is busy. Null
			// credentials are passed, so no automatic login is attempted.
			return await operationSubsystem.ExecuteAsync(operation, async op => await LoginAsync(null, loginOptions, op));
		}

		/// <summary>
		/// Logs the current user out of an SOLRIDEX->InSync session.
		/// </summary>
		public async Task LogoutAsync(Operation operation) {
			traceSource.TraceEvent(TraceEventType.Start, 0, nameof(LogoutAsync));
			// Logout errors are logged, tracked and shown to the user but not rethrown, so callers
			// cannot tell from this method whether logout failed.
			try {
				await sessionSubsystem.ClearCurrentSessionAsync(operation);
			} catch ( Exception exception ) {
				traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while logging out: {0}", exception);
				analyticsSubsystem.TrackException(exception);
				DisplayMessage("An error occurred while logging out.", "Logout Error", MessageBoxImage.Hand);
			} finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		/// <summary>
		/// Prompts the user for credentials and attempts to change the logged-in user's password.
		/// </summary>
		/// <returns></returns>
		public async Task<bool> ChangePasswordAsync(Operation operation) {
			try {
				var currentSession = sessionSubsystem.GetCurrentSession();

				// Throwing here sends the not-logged-in case to the catch block below, which shows
				// the error message and returns false.
				if (currentSession is null) { throw new InvalidOperationException("User is not logged in."); }

				var cancellationToken = CancellationToken.None;

				// Any of these values may be null when the user or client is missing. They are
				// passed on to the view model unchanged.
				var userName = currentSession.User?.UserName;
				var clientCode = currentSession.User?.Client?.Code;
				var clientPasswordSettings = currentSession.User?.Client?.ClientPasswordComplexitySettings;

				var changePasswordViewModel = CreateChangePasswordViewModel(userName, clientCode, clientPasswordSettings, cancellationToken);
				return await OnChangePasswordAsync(changePasswordViewModel, cancellationToken);
			} catch (Exception ex) {
				traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while changing your password: {0}", ex);
				analyticsSubsystem.TrackException(ex);
				DisplayMessage("An error occurred while changing your password.", "Change Password Error", MessageBoxImage.Hand);
			} finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}

			return false;
		}

		/// <summary>
		/// Executed when there was an error verifying the session.
		/// </summary>
		private void OnSessionTimeoutFailed() {
			DisplayMessage("An error occurred while verifying the session", "Session Error", MessageBoxImage.Hand);
		}

		/// <summary>
		/// Executed when the user needs to manually login. This would imply the user did not have stored credentials.
		/// </summary>
		/// <param name="cancellationToken">A cancellation token.</param>
		/// <param name="loginCredentials">The saved login information if present.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		private async Task<LoginResultViewModel> OnManualLoginAsync(LoginCredentialsViewModel loginCredentials, CancellationToken cancellationToken) {
			traceSource.TraceEvent(TraceEventType.Start, 0, nameof(OnManualLoginAsync));
			try {
				var loginViewModel = new LoginViewModel();
				var loginResult = await AskUserToLoginAsync(loginViewModel, loginCredentials, cancellationToken);
				// Any missing credentials, session or user is treated as cancellation, which ends
				// the retry loop in LoginAsync.
				if (loginResult?.LoginCredentials is not {} newLoginCredentials ||
					loginResult.UserSession is not {} userSession ||
					userSession.User is not {} user
				) {
					return null;
				}

				// The save-credentials prompt is skipped when the user already chose to remember
				// the user name or the password.
				if (newLoginCredentials.RememberUserName || newLoginCredentials.RememberPassword) {
					return loginResult;
				}

				// The user did not indicate that they wished to have their credentials saved.
				var saveCredentialsViewModel = CreateSaveCredentialsViewModel(user.UserSettings, user.Client?.ClientSettings);
				await AskToSaveCredentialsAsync(saveCredentialsViewModel, cancellationToken);

				// The answers from the save-credentials dialog replace both remember flags on the
				// credentials returned to LoginAsync.
				newLoginCredentials.RememberUserName = saveCredentialsViewModel.ShouldRememberUsername;
				newLoginCredentials.RememberPassword = saveCredentialsViewModel.ShouldRememberPassword;

				return loginResult;
			} finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		/// <summary>
		/// Executed when the user needs to change their password.
		/// </summary>
		/// <param name="changePasswordViewModel">Model of the View for changing the user password.</param>
		/// <param name="cancellationToken">A cancellation token.</param>
		/// <returns>True if the user's password was changed. False otherwise.</returns>
		private async Task<bool> OnChangePasswordAsync(ChangePasswordViewModel changePasswordViewModel, CancellationToken cancellationToken) {
			traceSource.TraceEvent(TraceEventType.Start, 0, nameof(OnChangePasswordAsync));
			try {
				// Only one change-password window exists at a time. A second request brings the
				// open window forward and reports false for this call.
				if (changePasswordWindow != null) {
					traceSource.TraceEvent(TraceEventType.Information, 0, "Change Password window is open");
					changePasswordWindow.Restore();
					return false;
				}
				changePasswordWindow = new ChangePasswordWindow {
					ChangePasswordViewModel = changePasswordViewModel,
					Title = "Change Password",
					WindowStartupLocation = WindowStartupLocation.CenterScreen,
					Owner = MainWindow,
				};
				try {
					analyticsSubsystem.TrackWindow(AnalyticsPages.ChangePassword, changePasswordWindow);
					// The outcome is read from the view model after the dialog closes.
					await changePasswordWindow.ShowDialogAsync(changePasswordViewModel, cancellationToken);
					return changePasswordViewModel.PasswordChangeSucceeded;
				} finally {
					// The field is cleared in a finally block so that a dialog that throws does
					// not stop later requests from opening a new window.
					changePasswordWindow = null;
				}
			} finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}
		/// <summary>
		/// These explicit ICacheManagementSink members forward the App's folder paths, preferences,
		/// dispatcher and hash algorithm to the cache subsystem.
		/// </summary>
		string ICacheManagementSink.CacheFolderPath => CacheFolderPath;
		string ICacheManagementSink.RecordingFolderPath => RecordingFolderPath;
		string ICacheManagementSink.UploadFolderPath => UploadFolderPath;
		string ICacheManagementSink.ArchiveFolderPath => ArchiveFolderPath;
		Uri ICacheManagementSink.DefaultLocationId => preferences.DefaultWorkstationLocationId;
		bool ICacheManagementSink.UseEncryption => preferences.UseEncryption;
		Dispatcher ICacheManagementSink.Dispatcher => Dispatcher;
		/// <summary>
		/// A failed cache encryption update is shown to the user.
		/// </summary>
		void ICacheManagementSink.OnCacheEncryptionUpdateFailed() {
			DisplayMessage("An error occurred while updating the cache.", "Cache Update Error", MessageBoxImage.Hand);
		}
		/// <summary>
		/// Cache exceptions are only tracked in analytics, with no message shown.
		/// </summary>
		void ICacheManagementSink.OnException(Exception ex) {
			analyticsSubsystem.TrackException(ex);
		}
		string ICacheManagementSink.ApplicationDataPath => ApplicationDataPath;
		string ICacheManagementSink.RootApplicationDataPath => RootApplicationDataPath;
		string ICacheManagementSink.TempFolderPath => TempFolderPath;
		HashAlgorithm ICacheManagementSink.HashAlgorithm => hashAlgorithm;

		#region Cancellation Token Management

		/// <summary>
		/// Starting a new schedule token cancels any earlier one, so only the newest request stays
		/// live. The callback handed to the wrapper sets the field back to null.
		/// </summary>
		private WrappedCancellationToken CreateWrappedScheduleCancellationToken() {
			if (scheduleCancellationTokenSource != null) {
				scheduleCancellationTokenSource.Cancel();
				scheduleCancellationTokenSource = null;
			}
			scheduleCancellationTokenSource = new CancellationTokenSource();
			return new WrappedCancellationToken(scheduleCancellationTokenSource.Token, () => scheduleCancellationTokenSource = null);
		}

		/// <summary>
		/// This and the following creators follow the same pattern: cancel the previous source for
		/// the feature, store a new one, and give the wrapper a callback that clears the field.
		/// </summary>
		private WrappedCancellationToken CreateWrappedDocumentTemplateCancellationToken() {
			if (documentTemplateCancellationTokenSource != null) {
				documentTemplateCancellationTokenSource.Cancel();
			}
			documentTemplateCancellationTokenSource = new CancellationTokenSource();
			return new WrappedCancellationToken(documentTemplateCancellationTokenSource.Token, () => documentTemplateCancellationTokenSource = null);
		}

		private WrappedCancellationToken CreateWrappedTranscriptionCancellationToken() {
			if (transcriptionCancellationTokenSource != null) {
				transcriptionCancellationTokenSource.Cancel();
			}
			transcriptionCancellationTokenSource = new CancellationTokenSource();
			return new WrappedCancellationToken(transcriptionCancellationTokenSource.Token, () => transcriptionCancellationTokenSource = null);
		}

		private WrappedCancellationToken CreateWrappedDictationCancellationToken() {
			if (dictationCancellationTokenSource is not null) {
				dictationCancellationTokenSource.Cancel();
			}
			dictationCancellationTokenSource = new CancellationTokenSource();
			return new WrappedCancellationToken(dictationCancellationTokenSource.Token, () => dictationCancellationTokenSource = null);
		}

		private WrappedCancellationToken CreateWrappedArtifactSearchCancellationToken() {
			if (artifactSearchCancellationTokenSource != null) {
				artifactSearchCancellationTokenSource.Cancel();
			}
			artifactSearchCancellationTokenSource = new CancellationTokenSource();
			return new WrappedCancellationToken(artifactSearchCancellationTokenSource.Token, () => artifactSearchCancellationTokenSource = null);
		}

		private WrappedCancellationToken CreateWrappedViewTranscriptionCancellationToken() {
			if (viewTranscriptionCancellationTokenSource != null) {
				viewTranscriptionCancellationTokenSource.Cancel();
			}
			viewTranscriptionCancellationTokenSource = new CancellationTokenSource();
			return new WrappedCancellationToken(viewTranscriptionCancellationTokenSource.Token, () => viewTranscriptionCancellationTokenSource = null);
		}

		/// <summary>
		/// Cancels dictation first, then every search-related token.
		/// </summary>
		private void CancelRecordingTokens() {
			if (dictationCancellationTokenSource is not null) {
				dictationCancellationTokenSource.Cancel();
				dictationCancellationTokenSource = null;
			}

			CancelRecordingSearchTokens();
		}

		/// <summary>
		/// Cancels and clears the schedule, document template, transcription, artifact search and
		/// view transcription sources. The dictation source is not touched here. Exceptions are
		/// logged and not rethrown, so callers continue even if a cancellation throws.
		/// </summary>
		private void CancelRecordingSearchTokens() {
			try {
				if (scheduleCancellationTokenSource != null) {
					scheduleCancellationTokenSource.Cancel();
					scheduleCancellationTokenSource = null;
				}
				if (documentTemplateCancellationTokenSource != null) {
					documentTemplateCancellationTokenSource.Cancel();
					documentTemplateCancellationTokenSource = null;
				}
				if (transcriptionCancellationTokenSource != null) {
					transcriptionCancellationTokenSource.Cancel();
					transcriptionCancellationTokenSource = null;
				}
				if (artifactSearchCancellationTokenSource != null) {
					artifactSearchCancellationTokenSource.Cancel();
					artifactSearchCancellationTokenSource = null;
				}
				if (viewTranscriptionCancellationTokenSource != null) {
					viewTranscriptionCancellationTokenSource.Cancel();
					viewTranscriptionCancellationTokenSource = null;
				}
			} catch (Exception ex) {
				traceSource.TraceEvent(TraceEventType.Error, 0, "Unable to cancel searches.", ex);
			}
		}

		#endregion Cancellation Token Management
	}
}
