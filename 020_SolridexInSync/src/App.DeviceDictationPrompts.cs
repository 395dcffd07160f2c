/*
 * Handles the device-management callbacks that need the user: modeless prompt windows for a
 * dictation's missing location, user or document type, or for an oversized dictation, plus tray
 * notifications for device configuration outcomes, windows for newly detected devices, and opening
 * files passed to the application. The four dictation prompts share one pattern: show the window,
 * await the view model's WaitUntilDoneAsync, and let a Closed handler mark the view model done, so
 * closing the window also ends the wait. When the user ticks apply-to-all, the chosen value is
 * written back to DownloadProgressViewModel as a default. Most callbacks put a trace Start before
 * their try and a trace Stop in its finally, so every exit from the try, including cancellation or
 * exceptions, logs the Stop.
 */
using Solridex.InSync.Subsystems.Analytics;
using Solridex.InSync.Subsystems.SystemTrayManagement;
using Solridex.InSync.Windows.DeviceConfiguration.ViewModels;
using Solridex.InSync.Windows.DeviceDetection;
using Solridex.InSync.Windows.DeviceDetection.ViewModels;
using Solridex.InSync.Windows.DeviceDictation;
using Solridex.InSync.Windows.DeviceDictation.ViewModels;
using Solridex.WpfPatterns;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using WinForms = System.Windows.Forms;

namespace Solridex.InSync
{
	/// <summary>
	/// Represents the object that contains the current WPF application state.
	/// </summary>
	/// <seealso cref="System.Windows.Application" />
	/// <seealso cref="Solridex.InSync.Subsystems.Archive.IArchiveManagementSink" />
	/// <seealso cref="Solridex.InSync.Subsystems.CacheManagement.ICacheManagementSink" />
	/// <seealso cref="Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink" />
	/// <seealso cref="Solridex.InSync.Subsystems.AudioPlayer.IAudioPlayerSubsystemListenerSink" />
	/// <seealso cref="Solridex.InSync.Windows.Home.Sinks.IHomeControllerSink" />
	/// <seealso cref="Solridex.InSync.Subsystems.Job.IJobSubsystemListener" />
	/// <seealso cref="Solridex.InSync.Subsystems.Network.INetworkSubsystemListener" />
	/// <seealso cref="Solridex.InSync.Subsystems.Operation.IOperationSubsystemSink" />
	/// <seealso cref="Solridex.InSync.Subsystems.PACS.IPACSSubsystemListenerSink" />
	/// <seealso cref="Solridex.InSync.Subsystems.Session.ISessionListenerSink" />
	/// <seealso cref="Solridex.InSync.Subsystems.UploadManagement.IUploadListenerSink" />
	/// <seealso cref="Solridex.InSync.Subsystems.UploadManagement.IUploadManagementSink" />
	/// <seealso cref="Solridex.InSync.Subsystems.MicrophoneManagement.IMicrophoneManagementSubsystemListenerSink" />
	/// <seealso cref="Solridex.InSync.Subsystems.Preferences.IPreferencesSink" />
	/// <seealso cref="Solridex.InSync.Subsystems.SystemTrayManagement.ISystemTrayManagementSink" />
	/// <seealso cref="Solridex.InSync.Subsystems.Tickets.ITicketSubsystemSink" />
	/// <seealso cref="Solridex.InSync.Subsystems.Versions.IVersionSubsystemSink" />
	/// <seealso cref="Solridex.InSync.Subsystems.WindowsHook.IWindowsHookSink" />
	public partial class App : Application,
		Solridex.InSync.Subsystems.Archive.IArchiveManagementSink,
		Solridex.InSync.Subsystems.CacheManagement.ICacheManagementSink,
		Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink,
		Solridex.InSync.Subsystems.AudioPlayer.IAudioPlayerSubsystemListenerSink,
		Solridex.InSync.Subsystems.FootPedals.IFootPedalSubsystemSink,
		Solridex.InSync.Windows.Home.Sinks.IHomeControllerSink,
		Solridex.InSync.Subsystems.Job.IJobSubsystemListener,
		Solridex.InSync.Subsystems.Network.INetworkSubsystemListener,
		Solridex.InSync.Subsystems.Operation.IOperationSubsystemSink,
		Solridex.InSync.Subsystems.PACS.IPACSSubsystemListenerSink,
		Solridex.InSync.Subsystems.Preferences.IPreferencesListenerSink,
		Solridex.InSync.Subsystems.Session.ISessionListenerSink,
		Solridex.InSync.Subsystems.UploadManagement.IUploadListenerSink,
		Solridex.InSync.Subsystems.UploadManagement.IUploadManagementSink,
		Solridex.InSync.Subsystems.MicrophoneManagement.IMicrophoneManagementSubsystemListenerSink,
		Solridex.InSync.Subsystems.Preferences.IPreferencesSink,
		Solridex.InSync.Subsystems.SystemTrayManagement.ISystemTrayManagementSink,
		Solridex.InSync.Subsystems.Tickets.ITicketSubsystemSink,
		Solridex.InSync.Subsystems.Versions.IVersionSubsystemSink,
		Solridex.InSync.Subsystems.WindowsHook.IWindowsHookSink
	{
		#region Methods

		#region IDeviceManagementSink Members

		/// <summary>
		/// Called when a device has a missing dictation location.
		/// </summary>
		/// <param name="downloadProgressViewModel">The download progress view model.</param>
		/// <param name="cancellationToken">Notifies caller to cancel wait.</param>
		/// <returns>
		/// Task that returns the dictation's <see cref="T:LocationViewModel" />
		/// </returns>
		async Task<Solridex.InSync.ViewModels.LocationViewModel> Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.OnDeviceDictationMissingLocationAsync(DownloadProgressViewModel downloadProgressViewModel, CancellationToken cancellationToken)
		{
			// The Start event is paired with the Stop in the finally below, so a cancelled wait or
			// a thrown exception still closes the trace activity.
			traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceDictationMissingLocationAsync");

			try {

				// The user-default location is assigned to the current dictation before the prompt
				// view model is created from downloadProgressViewModel, so anything the factory
				// reads from the current dictation already carries that default.
				downloadProgressViewModel.CurrentDictation.Location = cacheManagement.GetLocation(Solridex.InSync.Common.Uris.UserDefault);
				var promptForLocationViewModel = CreatePromptForLocationViewModel(downloadProgressViewModel);

				var window = new PromptForLocationWindow {
					WindowStartupLocation = WindowStartupLocation.CenterScreen,
					Owner = MainWindow,
					PromptForLocationViewModel = promptForLocationViewModel
				};

				analyticsSubsystem.TrackWindow(AnalyticsPages.DictationMissingLocation, window);

				// If the user closes the window without confirming, the view model is marked not
				// applied and done, which releases WaitUntilDoneAsync with a null result. The
				// IsDone check keeps a choice already made from being overwritten when the finally
				// below closes the window.
				EventHandler closedDelegate = (a, b) => {
					if (!promptForLocationViewModel.IsDone) {
						promptForLocationViewModel.IsApplied = false;
						promptForLocationViewModel.IsDone = true;
					}
				};

				window.Closed += closedDelegate;
				// Show is modeless, so this method does not block the UI thread; completion is
				// signalled only through the view model.
				window.Show();

				try {
					// Ends when IsDone is set, either by the window's own commands or by the
					// Closed handler, or when cancellationToken is cancelled.
					await promptForLocationViewModel.WaitUntilDoneAsync(cancellationToken);
				}
				finally {
					// Close runs while the handler is still attached, so a window closed from here
					// because of cancellation goes through the same IsDone check; detaching
					// afterwards keeps the window from holding the handler.
					window.Close();
					window.Closed -= closedDelegate;
				}

				// Three outcomes: not applied gives null; applied with UseDefaultValue exactly
				// true reads the user default from the cache again; applied with UseDefaultValue
				// false or null uses SelectedLocation. For example, IsApplied true and
				// UseDefaultValue null yields SelectedLocation, which may itself be null.
				var location =
					promptForLocationViewModel.IsApplied ?
						promptForLocationViewModel.UseDefaultValue == true ?
							cacheManagement.GetLocation(Solridex.InSync.Common.Uris.UserDefault) :
							promptForLocationViewModel.SelectedLocation :
						null;
				// A null result, from closing, cancelling or confirming with nothing chosen,
				// clears any apply-to-all location stored earlier in this download before
				// returning null to the caller.
				if (location == null) {
					downloadProgressViewModel.DefaultLocation = null;
					return null;
				}

				// ApplyAll is compared with true, so a null or false value returns the location
				// for this dictation only and leaves DefaultLocation unchanged.
				if (promptForLocationViewModel.ApplyAll == true)
					downloadProgressViewModel.DefaultLocation = location;

				return location;
			}
			finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}


		/// <summary>
		/// Called when a device has a missing dictation user.
		/// </summary>
		/// <param name="downloadProgressViewModel">The download progress view model.</param>
		/// <param name="cancellationToken">Notifies caller to cancel wait.</param>
		/// <returns>
		/// Task that returns the missing dictation's <see cref="T:UserViewModel" />
		/// </returns>
		async Task<Solridex.InSync.ViewModels.UserViewModel> Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.OnDeviceDictationMissingUserAsync(DownloadProgressViewModel downloadProgressViewModel, CancellationToken cancellationToken)
		{
			// Same Start/Stop tracing bracket as the location prompt.
			traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceDictationMissingUserAsync");

			try {
				// Null when CurrentClient is null, and then it is compared as null with the
				// current user's client code below.
				var clientName = downloadProgressViewModel.CurrentClient?.Code;
				var currentUser = downloadProgressViewModel.CurrentUser;
				// A login is needed when no user is known or the user belongs to another client.
				// For example, ClientCode "A" against client code "B" forces a login, while a user
				// whose ClientCode is null matches a null clientName and skips it.
				if (currentUser == null || currentUser.ClientCode != clientName) {
					// A non-blank client code restricts the login to that client; a blank or null
					// one allows any client.
					var loginOptions = (!string.IsNullOrWhiteSpace(clientName) ? LoginOptions.RequireSpecificClient : LoginOptions.None);
					var operation = new Solridex.InSync.Subsystems.Operation.Operation {
						Description = "Login",
						ShouldWaitWhenBusy = true
					};
					// The login runs inside the operation subsystem, which passes its operation
					// object into LoginAsync; the value the lambda returns becomes the new current
					// user.
					currentUser = await operationSubsystem.ExecuteAsync(operation, async (op) => {
						var loginCredentialsViewModel = new Solridex.InSync.ViewModels.LoginCredentialsViewModel {
							ClientName = clientName
						};

						return await LoginAsync(loginCredentialsViewModel, loginOptions, op);
					});
					// A failed or abandoned login returns null at once, without showing the user
					// prompt and without clearing DefaultUser.
					if (currentUser == null)
						return null;
				}

				// Unlike the location and document type prompts, no default is written to the
				// current dictation before this view model is created.
				var promptForUserViewModel = CreatePromptForUserViewModel(downloadProgressViewModel);

				var window = new PromptForUserWindow {
					WindowStartupLocation = WindowStartupLocation.CenterScreen,
					Owner = MainWindow,
					PromptForUserViewModel = promptForUserViewModel
				};

				analyticsSubsystem.TrackWindow(AnalyticsPages.DictationMissingUser, window);

				// Closing the window without confirming marks the prompt not applied and done, so
				// the await below completes with a null user.
				EventHandler closedDelegate = (a, b) => {
					if (!promptForUserViewModel.IsDone) {
						promptForUserViewModel.IsApplied = false;
						promptForUserViewModel.IsDone = true;
					}
				};

				window.Closed += closedDelegate;
				window.Show();

				// If the wait is cancelled, the finally still closes the window and removes the
				// handler before the exception leaves the method.
				try {
					await promptForUserViewModel.WaitUntilDoneAsync(cancellationToken);
				}
				finally {
					window.Close();
					window.Closed -= closedDelegate;
				}

				// There is no use-default branch here: only an applied prompt with a SelectedUser
				// yields a user.
				var user = (promptForUserViewModel.IsApplied ? promptForUserViewModel.SelectedUser : null);
				// A null user clears any apply-to-all user stored earlier in this download.
				if (user == null) {
					downloadProgressViewModel.DefaultUser = null;
					return null;
				}

				// Only ApplyAll equal to true makes this user the default for later dictations;
				// null or false affects this dictation only.
				if (promptForUserViewModel.ApplyAll == true)
					downloadProgressViewModel.DefaultUser = user;

				return user;
			}
			finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}


		/// <summary>
		/// Called when a device has a missing dictation document type.
		/// </summary>
		/// <param name="downloadProgressViewModel">The download progress view model.</param>
		/// <param name="cancellationToken">Notifies caller to cancel wait.</param>
		/// <returns>
		/// Task that returns the missing dictation's <see cref="T:DocumentTypeViewModel" />
		/// </returns>
		async Task<Solridex.InSync.ViewModels.DocumentTypeViewModel> Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.OnDeviceDictationMissingDocumentTypeAsync(DownloadProgressViewModel downloadProgressViewModel, CancellationToken cancellationToken)
		{
			// Same Start/Stop tracing bracket as the other prompts.
			traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceDictationMissingDocumentTypeAsync");

			try {

				// Seeds the current dictation with the user-default document type before the
				// prompt view model is created, in the same way the location prompt does.
				downloadProgressViewModel.CurrentDictation.DocumentType = cacheManagement.GetDocumentType(Solridex.InSync.Common.Uris.UserDefault);
				var promptForDocumentTypeViewModel = CreatePromptForDocumentTypeViewModel(downloadProgressViewModel);

				var window = new PromptForDocumentTypeWindow {
					WindowStartupLocation = WindowStartupLocation.CenterScreen,
					Owner = MainWindow,
					PromptForDocumentTypeViewModel = promptForDocumentTypeViewModel
				};

				analyticsSubsystem.TrackWindow(AnalyticsPages.DictationMissingDocumentType, window);

				// Closing the window without confirming marks the prompt not applied and done, so
				// the method returns null.
				EventHandler closedDelegate = (a, b) => {
					if (!promptForDocumentTypeViewModel.IsDone) {
						promptForDocumentTypeViewModel.IsApplied = false;
						promptForDocumentTypeViewModel.IsDone = true;
					}
				};

				window.Closed += closedDelegate;
				window.Show();

				try {
					// Waits for the user or for cancellation; the finally below runs in both
					// cases.
					await promptForDocumentTypeViewModel.WaitUntilDoneAsync(cancellationToken);
				}
				finally {
					window.Close();
					window.Closed -= closedDelegate;
				}

				// Not applied gives null; applied with UseDefaultValue exactly true reads the user
				// default from the cache again; otherwise SelectedDocumentType is used.
				var documentType =
					promptForDocumentTypeViewModel.IsApplied ?
						promptForDocumentTypeViewModel.UseDefaultValue == true ?
							cacheManagement.GetDocumentType(Solridex.InSync.Common.Uris.UserDefault) :
						promptForDocumentTypeViewModel.SelectedDocumentType :
					null;
				// A null document type clears any apply-to-all document type stored earlier before
				// returning null.
				if (documentType == null) {
					downloadProgressViewModel.DefaultDocumentType = null;
					return null;
				}

				// Only ApplyAll equal to true stores the document type as the default.
				if (promptForDocumentTypeViewModel.ApplyAll == true)
					downloadProgressViewModel.DefaultDocumentType = documentType;

				return documentType;
			}
			finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}


		/// <summary>
		/// Called when a dictation exceeds the upload limit.
		/// </summary>
		/// <param name="downloadProgressViewModel">The download progress view model.</param>
		/// <param name="cancellationToken">Notifies caller to cancel wait.</param>
		/// <returns>
		/// The task that returns the <see cref="T:DictationDownloadAction" /> that should be applied to the current dictation.
		/// </returns>
		async Task<Solridex.InSync.Windows.DeviceDictation.DictationDownloadAction> Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.OnDeviceDictationExceedsUploadLimitAsync(DownloadProgressViewModel downloadProgressViewModel, CancellationToken cancellationToken)
		{
			traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceDictationExceedsUploadLimitAsync");

			try {
				// The view model is built from the current dictation alone, not from the whole
				// download progress view model.
				var largeDictationViewModel = CreatePromptForLargeDictationDownloadViewModel(downloadProgressViewModel.CurrentDictation);

				var window = new PromptForLargeDictationDownloadWindow {
					WindowStartupLocation = WindowStartupLocation.CenterScreen,
					Owner = MainWindow,
					PromptForLargeDictationDownloadViewModel = largeDictationViewModel
				};

				analyticsSubsystem.TrackWindow(AnalyticsPages.DictationExceedsUploadLimit, window);

				// Closing the window without choosing counts as Cancel, so the caller always
				// receives an action once the wait completes normally.
				EventHandler closedDelegate = (a, b) => {
					if (!largeDictationViewModel.IsDone) {
						largeDictationViewModel.DownloadAction = DictationDownloadAction.Cancel;
						largeDictationViewModel.IsDone = true;
					}
				};

				window.Closed += closedDelegate;
				window.Show();

				try {
					// Ends when the user chooses an action, closes the window, or the token is
					// cancelled; the finally still closes the window.
					await largeDictationViewModel.WaitUntilDoneAsync(cancellationToken);
				}
				finally {
					window.Close();
					window.Closed -= closedDelegate;
				}

				// Here ApplyAll is a plain bool. Send, Delete and Ignore become the download-wide
				// default, Cancel leaves the current default unchanged, and any other value falls
				// through the switch without a change.
				if (largeDictationViewModel.ApplyAll) {
					switch (largeDictationViewModel.DownloadAction) {
					case DictationDownloadAction.Cancel:
						break;

					case DictationDownloadAction.Send:
						downloadProgressViewModel.DefaultDictationDownloadAction = DefaultDictationDownloadAction.Send;
						break;

					case DictationDownloadAction.Delete:
						downloadProgressViewModel.DefaultDictationDownloadAction = DefaultDictationDownloadAction.Delete;
						break;

					case DictationDownloadAction.Ignore:
						downloadProgressViewModel.DefaultDictationDownloadAction = DefaultDictationDownloadAction.Ignore;
						break;
					}
				}

				// The chosen action is returned for the current dictation whether or not it was
				// also stored as the default.
				return largeDictationViewModel.DownloadAction;
			}
			finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}


		/// <summary>
		/// Called when it could not set a device to ignored
		/// </summary>
		/// <param name="device">The device view model.</param>
		void Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.OnDeviceIgnoreFailed(Solridex.InSync.ViewModels.DeviceViewModel device)
		{
			// Reports the failure in a modal message box only, with no tracing or analytics.
			DisplayMessage("An error occurred while setting a device to be ignored.", "Device Error", MessageBoxImage.Error);
		}

		/// <summary>
		/// Called when it could not reset a device to be used
		/// </summary>
		/// <param name="device">The device view model.</param>
		void Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.OnDeviceUnignoreFailed(Solridex.InSync.ViewModels.DeviceViewModel device)
		{
			// Reports the failure in a modal message box only, with no tracing or analytics.
			DisplayMessage("An error occurred while setting a device to be used.", "Device Error", MessageBoxImage.Error);
		}

		/// <summary>
		/// Called when it could not complete a device setup
		/// </summary>
		/// <param name="device">The device view model.</param>
		void Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.OnDeviceConfigurationFailed(Solridex.InSync.ViewModels.DeviceViewModel device)
		{
			// The null-conditional lets this trace line run even when no device is passed.
			traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceConfigurationFailed, deviceID: {0}", device?.Id);

			try {
				// The failure is recorded in analytics before the notification is shown, so it is
				// still tracked if showing the notification throws.
				analyticsSubsystem.TrackEvent(AnalyticsEvents.Operation, AnalyticsPropertyKeys.OperationFailed, AnalyticsLabels.ConfigureDevice);
				var trayNotificationSink = new DeviceConfigurationFailedTrayNotificationSink();
				var title = "Device Configuration Failed";
				var content = "InSync was unable to finish configuring your device.";
				var icon = WinForms.ToolTipIcon.Error;
				systemTrayManagement.ShowNotification(trayNotificationSink, title, content, icon);
			}
			catch (Exception ex) {
				traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", ex);
				analyticsSubsystem.TrackException(ex);
				DisplayMessage("An error occurred while displaying a notification", "Notification Error", MessageBoxImage.Error);
			}
			finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}


		/// <summary>
		/// Called when device configuration was cancelled.
		/// </summary>
		/// <param name="device">The device viewmodel.</param>
		void Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.OnDeviceConfigurationCancelled(Solridex.InSync.ViewModels.DeviceViewModel device)
		{
			traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceConfigurationCancled, deviceID: {0}", device.Id);

			try {
				// Unlike the failed and complete callbacks, a cancellation records no analytics
				// event, only a tray notification.
				var trayNotificationSink = new DeviceConfigurationCancelledTrayNotificationSink();
				var title = "Device Configuration Canceled";
				var content = "Device configuration was canceled.";
				var icon = WinForms.ToolTipIcon.Info;
				systemTrayManagement.ShowNotification(trayNotificationSink, title, content, icon);
			}
			catch (Exception ex) {
				traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", ex);
				analyticsSubsystem.TrackException(ex);
				DisplayMessage("An error occurred while displaying a notification", "Notification Error", MessageBoxImage.Error);
			}
			finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}


		/// <summary>
		/// Called when a device needs a new user added during configuration.
		/// </summary>
		/// <param name="device">The device.</param>
		void Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.OnDeviceConfigurationAddUserFailed(Solridex.InSync.ViewModels.DeviceViewModel device)
		{
			// Reports the failure in a modal message box only, with no tracing or analytics.
			DisplayMessage("An error occurred while adding a new user to device configuration.", "Device Error", MessageBoxImage.Error);
		}

		/// <summary>
		/// Called when prompting for device downloads.
		/// </summary>
		/// <param name="device">The device.</param>
		private void OnPromptForDeviceDownloads(Solridex.InSync.ViewModels.DeviceViewModel device)
		{
			traceSource.TraceEvent(TraceEventType.Start, 0, "OnPromptForDeviceDownloads, deviceID: {0}", device.Id);

			try {
				// A device without dictations returns without a window; the finally still logs the
				// Stop.
				if (!device.HasDictations)
					return;
				var deviceDetectedViewModel = new DeviceDetectedViewModel { Device = device };
				var window = new DeviceWithDictationsWindow {
					DeviceDetectedViewModel = deviceDetectedViewModel,
					Owner = MainWindow
				};

				// The handler is an async lambda raised by the view model, so exceptions cannot
				// reach the caller: the inner catch reports errors to the user, and the outer
				// catch only traces anything the inner catch itself throws, such as a failure in
				// DisplayMessage.
				deviceDetectedViewModel.SelectionChanged +=
					async (a, b) => {
						try {
							try {
								switch (deviceDetectedViewModel.SelectedResult) {
								// For Download the window closes only after
								// InitiateDeviceDownloadsAsync completes; if that call throws, the
								// window stays open and an error message is shown.
								case "Download":
									await deviceManagement.InitiateDeviceDownloadsAsync(device);
									window.Close();
									break;

								case "Cancel":
									window.Close();
									break;

								// Any result other than Download simply closes the window,
								// including Cancel.
								default:
									window.Close();
									break;
								}
							}
							catch (Exception ex) {
								traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", "SelectionChanged", ex);
								analyticsSubsystem.TrackException(ex);
								DisplayMessage("An error occurred while selecting a device option.", "Device Error", MessageBoxImage.Error);
							}
						}
						catch (Exception unhandledEx) {
							traceSource.TraceEvent(TraceEventType.Error, 0, "Unhandled error in {0}: {1}", "SelectionChanged", unhandledEx);
						}
					};

				analyticsSubsystem.TrackWindow(AnalyticsPages.DeviceWithDictationsDetected, window);
				// ShowDialog is modal and blocks here until the window is closed, so the handler
				// is subscribed before the call.
				window.ShowDialog();
			}
			catch (Exception ex) {
				traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while updating the device: {0}", ex);
				analyticsSubsystem.TrackException(ex);
				DisplayMessage("An error occurred while updating a device.", "Device Error", MessageBoxImage.Error);
			}
			finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}


		/// <summary>
		/// Called when device configuration has started.
		/// </summary>
		/// <param name="configureDeviceViewModel"></param>
		async Task Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.OnDeviceConfigurationStartedAsync(ConfigureDeviceViewModel configureDeviceViewModel)
		{
			traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceConfigurationStartedAsync");

			try {
				// Delegates entirely to the configuration wizard; this wrapper only adds tracing.
				await StartDeviceConfigurationWizardAsync(configureDeviceViewModel);
			}
			finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}


		/// <summary>
		/// Called when a device's configuration is complete.
		/// </summary>
		/// <param name="device">The device.</param>
		void Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.OnDeviceConfigurationComplete(Solridex.InSync.ViewModels.DeviceViewModel device)
		{
			traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceConfigurationComplete, deviceID: " + device.Id);

			try {
				// Success is recorded in analytics before the notification and the download prompt
				// run.
				analyticsSubsystem.TrackEvent(AnalyticsEvents.Operation, AnalyticsPropertyKeys.OperationSucceeded, AnalyticsLabels.ConfigureDevice);
				// Unlike the failed and cancelled sinks, this sink receives the App instance.
				var trayNotificationSink = new DeviceConfigurationCompleteTrayNotificationSink(this);
				var title = "Device Configuration Complete";
				var content = "InSync has finished configuring your device. \n\nClick here to view your devices.";
				var icon = WinForms.ToolTipIcon.Info;
				systemTrayManagement.ShowNotification(trayNotificationSink, title, content, icon);
				// Runs after the notification is shown; OnPromptForDeviceDownloads catches its own
				// errors inside its try, so the catch below mainly covers the notification.
				OnPromptForDeviceDownloads(device);
			}
			catch (Exception ex) {
				traceSource.TraceEvent(TraceEventType.Error, 0, $"An error occurred while displaying a notification: {ex}");
				analyticsSubsystem.TrackException(ex);
				DisplayMessage("An error occurred while displaying a notification.", "Notification Error", MessageBoxImage.Error);
			}
			finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}


		/// <summary>
		/// Called when another device configuration is in progress.
		/// </summary>
		void Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.OnDeviceConfigurationInProgress()
		{
			traceSource.TraceEvent(TraceEventType.Start, 0, "OnDeviceConfigurationInProgress");

			try {
				// Reuses the configuration-failed sink and title, but with a Warning icon and a
				// message asking the user to retry later.
				var trayNotificationSink = new DeviceConfigurationFailedTrayNotificationSink();
				var title = "Device Configuration Failed";
				var content = "InSync could not start configuration because another configuration operation is in progress. Please try again later.";
				var icon = WinForms.ToolTipIcon.Warning;
				systemTrayManagement.ShowNotification(trayNotificationSink, title, content, icon);
			}
			catch (Exception ex) {
				traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying a notification: {0}", ex);
				analyticsSubsystem.TrackException(ex);
				DisplayMessage("An error occurred while displaying a notification", "Notification Error", MessageBoxImage.Error);
			}
			finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}


		/// <summary>
		/// Called when a device is discovered that is not configured for use with InSync.
		/// </summary>
		/// <param name="deviceViewModel">The device view model.</param>
		void Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.OnUnconfiguredDeviceFound(Solridex.InSync.ViewModels.DeviceViewModel deviceViewModel)
		{
			traceSource.TraceEvent(TraceEventType.Start, 0, "OnUnconfiguredDeviceFound");

			try {
				// One detected-device view model backs whichever window is chosen below.
				var deviceDetectedViewModel = new DeviceDetectedViewModel();
				deviceDetectedViewModel.Device = deviceViewModel;
				Window window;

				// Legacy-configured devices always get the legacy window;
				// SuppressPromptToConfigure is checked only for devices that are not
				// legacy-configured.
				if (deviceViewModel.IsLegacyConfigured) {
					traceSource.TraceEvent(TraceEventType.Information, 0, "IsLegacyConfigured = true");
					window = new LegacyDeviceDetectedWindow {
						DeviceDetectedViewModel = deviceDetectedViewModel,
						WindowStartupLocation = WindowStartupLocation.CenterScreen,
						Owner = MainWindow
					};
				}
				else {
					// With the preference set, an unconfigured device produces no window at all,
					// and only the Stop trace follows.
					if (preferences.SuppressPromptToConfigure) {
						traceSource.TraceEvent(TraceEventType.Information, 0, "SuppressPromptToConfigure = true");
						return;
					}

					traceSource.TraceEvent(TraceEventType.Information, 0, "IsLegacyConfigured = false");

					window = new UnconfiguredDeviceDetectedWindow {
						DeviceDetectedViewModel = deviceDetectedViewModel,
						WindowStartupLocation = WindowStartupLocation.CenterScreen,
						Owner = MainWindow
					};
				}
				// Declared as null first so the lambda can refer to itself and unsubscribe.
				EventHandler selectionChanged = null;

				selectionChanged =
					async (a, b) => {
						try {
							try {
								// Unsubscribing and closing before the switch means a selection is
								// handled once and the window is gone before any configuration
								// work is awaited.
								deviceDetectedViewModel.SelectionChanged -= selectionChanged;
								window.Close();
								switch (deviceDetectedViewModel.SelectedResult) {
								case "Configure":
									// A registered device is prepared for configuration; an
									// unregistered one goes through ReconfigureDeviceAsync.
									if (deviceViewModel.IsRegistered)
										await deviceManagement.PrepareConfigurationAsync(deviceViewModel);
									else
										await deviceManagement.ReconfigureDeviceAsync(deviceViewModel);
									break;

								case "Ignore":
									deviceManagement.IgnoreDevice(deviceViewModel);
									break;

								case "Cancel":
									break;

								// An unexpected result throws NotSupportedException, which the
								// catch below turns into the unconfigured-device error message.
								default:
									throw new NotSupportedException();
								}
							}
							catch (Exception ex) {
								traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", "SelectionChanged", ex);
								analyticsSubsystem.TrackException(ex);
								OnUnconfiguredDeviceFoundFailed(deviceViewModel);
							}
						}
						catch (Exception unhandledEx) {
							traceSource.TraceEvent(TraceEventType.Error, 0, "Unhandled error in {0}: {1}", "SelectionChanged", unhandledEx);
						}
					};
				deviceDetectedViewModel.SelectionChanged += selectionChanged;

				analyticsSubsystem.TrackWindow(AnalyticsPages.UnconfiguredDeviceDetected, window);
				// Show is modeless, so this method returns at once and the configure, ignore or
				// cancel work happens later in the handler.
				window.Show();
			}
			catch (Exception ex) {
				// Failures while building or showing the window get the same user message as
				// failures inside the selection handler.
				traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred during device detection: {0}", ex);
				analyticsSubsystem.TrackException(ex);
				OnUnconfiguredDeviceFoundFailed(deviceViewModel);
			}
			finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}


		/// <summary>
		/// Called when an unconfigured device is found and it could not be displayed.
		/// </summary>
		/// <param name="device">The device.</param>
		private void OnUnconfiguredDeviceFoundFailed(Solridex.InSync.ViewModels.DeviceViewModel device)
		{
			// Shows a modal error message only; the device parameter does not change the text.
			DisplayMessage("An error occurred while preparing an unconfigured device.", "Device Error", MessageBoxImage.Error);
		}

		/// <summary>
		/// Called when it should open files that were passed to the application.
		/// </summary>
		public async Task OnOpenFilesAsync()
		{
			traceSource.TraceEvent(TraceEventType.Start, 0, "OnOpenFilesAsync");

			try {
				LoginOptions loginOptions = LoginOptions.None;
				// No login restriction is applied; a null user means no login, and the method
				// returns without reading or downloading any files.
				var user = await LoginAsCurrentOrNewUserAsync(loginOptions, operationSubsystem);
				if (user == null)
					return;

				// The file paths come from the single-instance subsystem and are downloaded under
				// the logged-in user's client id.
				IEnumerable<string> devicePaths = singleInstanceSubsystem.GetUploadfiles();

				// Download File(s) to InSync
				await deviceManagement.InitiateFileDownloadsAsync(devicePaths, user.ClientId);
			}
			catch (Exception ex) {
				// Any failure, including one during login, is traced, sent to analytics through
				// the sink's OnException, and reported to the user with a message box.
				traceSource.TraceEvent(TraceEventType.Error, 0, "Error connecting device: {0}", ex);
				((Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink)this).OnException(ex);
				OnOpenFileFailed();
			}
			finally {
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}


		/// <summary>
		/// Called when it fails to open a set of files that were passed to the application.
		/// </summary>
		private void OnOpenFileFailed()
		{
			// Shows a modal error message only; it does not name which files failed.
			DisplayMessage("An error occurred while opening the requested files.", "Open Error", MessageBoxImage.Error);
		}

		/// <summary>
		/// Called when open files message is recieved.
		/// </summary>
		Task Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.OnOpenFileMessageReceivedAsync()
		{
			// Returns the task from OnOpenFilesAsync, so the interface caller can await the whole
			// login and download sequence.
			return OnOpenFilesAsync();
		}

		/// <summary>
		/// Called when an exception occurs and needs to be reported.
		/// </summary>
		/// <param name="ex">The exception.</param>
		void Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.OnException(Exception ex)
		{
			// Only forwards the exception to analytics; it neither traces it nor shows anything to
			// the user.
			analyticsSubsystem.TrackException(ex);
		}

		/// <summary>
		/// Gets the temporary folder path.
		/// </summary>
		string Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.TempFolderPath => TempFolderPath;

		/// <summary>
		/// Gets a value indicating whether we should register devices on startup.
		/// </summary>
		/// <value>
		///   <c>true</c> if should register devices on startup; otherwise, <c>false</c>.
		/// </value>
		bool Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.RegisterDevicesOnStartup => GetProcessCount("InSync", true) < 2;

		/// <summary>
		/// Gets the device upload encryption sink.
		/// </summary>
		/// <value>
		/// The device upload encryption sink.
		/// </value>
		IEncryptionSinkWithoutSalt Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.DeviceUploadEncryptionSink => deviceUploadEncryptionSink;

		/// <summary>
		/// Gets the hash algorithm.
		/// </summary>
		/// <value>
		/// The hash algorithm.
		/// </value>
		System.Security.Cryptography.HashAlgorithm Solridex.InSync.Subsystems.DeviceManagement.IDeviceManagementSink.HashAlgorithm => hashAlgorithm;
		#endregion IDeviceManagementSink Members
		#endregion Methods
	}
}
