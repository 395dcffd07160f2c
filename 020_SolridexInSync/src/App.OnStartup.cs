/*
 * Starts the application and keeps the recording screen in step with the selected dictation.
 * OnStartup turns the startup arguments into StartupOptions and follows one of several paths. It
 * can relay an authorization response to another process, apply a run-at-startup setting, or hand
 * an upload file to the primary instance, and each of these ends the process. Otherwise, as the
 * primary instance, it registers handlers, loads connection settings and a region, then creates
 * subsystems and view models in that order. OnSessionChangeAsync resolves default document type
 * and location for the current dictation, sets the controller's edit flags, builds the
 * demographics panel, and decides whether to search for attached orders.
 */
using Solridex.InSync.HeaderConfigurations;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.Connections;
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
using Solridex.InSync.Subsystems.SingleInstance;
using Solridex.InSync.Subsystems.SystemTrayManagement;
using Solridex.InSync.Subsystems.Tickets;
using Solridex.InSync.Subsystems.UploadManagement;
using Solridex.InSync.Subsystems.Versions;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Recording.ViewModels;
using Solridex.WpfPatterns.Messages;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using Timer = Solridex.InSync.Subsystems.Analytics.Timer;

namespace Solridex.InSync
{
	public partial class App : Application, IArchiveManagementSink, ICacheManagementSink, IDeviceManagementSink, IAudioPlayerSubsystemListenerSink, IFootPedalSubsystemSink, IHomeControllerSink, IJobSubsystemListener, INetworkSubsystemListener, IOperationSubsystemSink, IPACSSubsystemListenerSink, IPreferencesListenerSink, ISessionListenerSink, IUploadListenerSink, IUploadManagementSink, IMicrophoneManagementSubsystemListenerSink, IPreferencesSink, ISystemTrayManagementSink, ITicketSubsystemSink, IVersionSubsystemSink, IWindowsHookSink
	{
		/// <summary>
		/// Bit flags meant to be combined with bitwise OR; each member is a distinct power of two,
		/// though they are not declared in numeric order.
		/// </summary>
		[Flags]
		private enum ArtifactSearchOptions : uint
		{
			None = 0,
			ShowWindowBeforeSearching = 1,
			ShowRemoveAllButton = 32,
			ShowGoBackButton = 64,
			AllowMultipleSelections = 4,
			ShowEmptyResults = 2,
			ShowSingleResult = 8,
			HideSearchButton = 16,
			AutomaticallySelectResults = 128
		}

		/// <summary>
		/// Bit flags for artifact criteria; only one option is defined besides None.
		/// </summary>
		[Flags]
		public enum ArtifactCriteriaOptions : uint
		{
			None = 0,
			AutomaticallySelectResults = 1u
		}

		/// <summary>
		/// Does nothing unless both a session and a current dictation exist. Throws
		/// InvalidOperationException when the client's labels or the header configuration cannot be
		/// loaded. The prior dictation values, when given, only affect whether an order search is
		/// run.
		/// </summary>
		private async Task OnSessionChangeAsync(RecordingControllerViewModel recordingController, RecordedDictationViewModel currentDictation, RecordedDictationViewModel priorDictationValues, Operation operation)
		{
			UserSessionViewModel currentSession = recordingController.CurrentSession;
			if (currentSession != null && currentDictation != null)
			{
				DocumentTypeViewModel defaultDictationDocumentType = this.GetDefaultDictationDocumentType(currentDictation.DocumentType, recordingController.DefaultDocumentType, recordingController.AvailableDocumentTypes);
				// If the resolved default is not among the favorites while only favorites are
				// shown, the controller switches to the full list so the selected value appears in
				// the list on display.
				if (defaultDictationDocumentType != null && recordingController.DisplayFavoriteDocumentTypes && !recordingController.FavoriteDocumentTypes.Any((DocumentTypeViewModel x) => x.Id == defaultDictationDocumentType.Id))
				{
					recordingController.DisplayFavoriteDocumentTypes = false;
					recordingController.DocumentTypeList = recordingController.AvailableDocumentTypes;
				}
				// Falls back to the first entry of the current list, which may have just become
				// the full list; this is null when that list is empty.
				currentDictation.DocumentType = (defaultDictationDocumentType ?? recordingController.DocumentTypeList.FirstOrDefault<DocumentTypeViewModel>());
				// The location default depends on the document type just chosen, so it must be
				// resolved after the line above.
				LocationViewModel defaultDictationLocation = this.GetDefaultDictationLocation(currentDictation.DocumentType, currentDictation.Location, currentDictation.Appointment, recordingController.DefaultLocation, recordingController.AvailableLocations);
				if (defaultDictationLocation != null && recordingController.DisplayFavoriteLocations && !recordingController.FavoriteLocations.Any((LocationViewModel x) => x.Id == defaultDictationLocation.Id))
				{
					recordingController.DisplayFavoriteLocations = false;
					recordingController.LocationsList = recordingController.AvailableLocations;
				}
				currentDictation.Location = (defaultDictationLocation ?? recordingController.LocationsList.FirstOrDefault<LocationViewModel>());
				Client client = this.databaseSubsystem.GetClient(currentSession);
				UserViewModel user = currentDictation.User;
				DocumentTypeViewModel documentType = currentDictation.DocumentType;
				LocationViewModel location = currentDictation.Location;
				AppointmentViewModel appointment = currentDictation.Appointment;
				LocationViewModel documentLocation = (documentType != null) ? documentType.Location : null;
				// With no document type, prompting defaults to PatientID.
				DocumentTypePromptType documentTypePromptType = (documentType != null) ? documentType.PromptType : DocumentTypePromptType.PatientID;
				bool isPrimary = currentDictation.IsPrimary;
				bool isRecordingComplete = currentDictation.IsRecordingComplete;
				recordingController.FieldsEntered = (user != null && documentType != null && location != null);
				// A document type that carries its own location fixes the location, and a
				// completed recording locks it as well.
				recordingController.CanChangeLocation = (!isRecordingComplete && documentLocation == null);
				// For example, a non-primary, incomplete dictation with an appointment may change
				// its patient code; a primary one never can.
				recordingController.CanChangePatientCode = (!isRecordingComplete && !isPrimary && appointment != null);
				recordingController.CanChangeAppointmentDate = (!isRecordingComplete && !isPrimary);
				Labels labels;
				if (!this.databaseSubsystem.TryGetLabelsForClient(client.Id, out labels))
				{
					throw new InvalidOperationException("Unable to get labels for client");
				}
				int promptTextLength = this.GetPromptTextLength(documentTypePromptType);
				string promptTypeLabel = this.GetPromptTypeLabel(documentTypePromptType, labels);
				recordingController.PromptTextLength = new int?(promptTextLength);
				recordingController.PromptLabel = promptTypeLabel;
				recordingController.CanChangePromptText = (!isPrimary);
				App.UpdatePromptText(this.recordingControllerViewModel, currentDictation, documentTypePromptType);
				// The header configuration drives both the demographics panel and the artifact
				// search target read below.
				HeaderConfiguration headerConfiguration = await this.GetDictationHeaderConfigurationAsync(currentDictation, currentSession, CancellationToken.None);
				if (headerConfiguration == null)
				{
					throw new InvalidOperationException("Unable to load header configuration");
				}
				HeaderConfiguration priorHeaderConfiguration;
				// The prior configuration is loaded only when prior values are supplied; if it
				// stays null, only the new-primary case below can trigger an order search.
				if (priorDictationValues != null)
				{
					priorHeaderConfiguration = await this.GetDictationHeaderConfigurationAsync(priorDictationValues, currentSession, CancellationToken.None);
				}
				else
				{
					priorHeaderConfiguration = null;
				}
				bool isDefaultHeaderConfiguration = headerConfiguration.Id == HeaderConfigurationFactory.DefaultInSyncConfigurationId;
				this.BuildDemographicsPanel(headerConfiguration.Configuration, labels, isDefaultHeaderConfiguration);
				string target = headerConfiguration.Configuration.ArtifactSearching.Target;
				// Set to true when attached orders should be searched for.
				bool flag = false;
				switch (target)
				{
				// Patient-level targets do not keep orders, so any orders attached to the
				// dictation are dropped.
				case "Patient":
				case "PatientVisit":
					currentDictation.Orders.Clear();
					break;
				// An order search needs an appointment. It then runs for a new primary dictation,
				// or when the prior configuration targeted Patient or PatientVisit. For example,
				// switching from a PatientVisit configuration to an Order configuration triggers a
				// search, but Order to Order does not.
				case "Order":
					if (appointment != null)
					{
						if (currentDictation.IsPrimary && currentDictation.IsNew)
						{
							flag = true;
						}
						else if (priorHeaderConfiguration != null)
						{
							string target2 = priorHeaderConfiguration.Configuration.ArtifactSearching.Target;
							flag = (target2 == "Patient" || target2 == "PatientVisit");
						}
					}
					break;
				}
				if (flag)
				{
					// Orders are searched first so that the patient-data update sees the attached
					// orders.
					await this.SearchForAttachedOrdersAsync(recordingController, currentDictation, appointment, operation);
					await this.OnPatientDataChangedAsync(recordingController, currentDictation, operation);
				}
				// Templates are refreshed only when a document type exists; otherwise both
				// template lists are cleared.
				if (documentType != null)
				{
					await this.OnTemplateSearchAsync(recordingController, currentDictation, operation);
				}
				else
				{
					recordingController.DictationTemplates = null;
					recordingController.DocumentTemplates = null;
				}
			}
		}

		/// <summary>
		/// Because this method is async void, every failure must be caught here: the outer catch
		/// shows an error, logs it and shuts down with a distinct exit code. The finally block logs
		/// the stop on every path.
		/// </summary>
		private async void OnStartup(object sender, StartupEventArgs e)
		{
			try
			{
				// The timer measures the whole startup up to the TrackTiming call at the end of
				// the successful path.
				Timer timer = new Timer();
				this.AddNativeDllRoutines(e);
				this.traceSource = new TraceSource(base.GetType().FullName);
				this.traceSource.TraceEvent(TraceEventType.Start, 0, "OnStartup");
				this.traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("Version: {0}, Windows: {1}, 64Bit: {2}", this.Version, this.WindowsVersion, this.IsWindows64));
				// The interface-typed reference lets the code call the preference members App
				// implements for IPreferencesSink.
				IPreferencesSink preferencesSink = this;
				StartupOptions startupOptions = e.ToStartupOptions();
				Uri authorizationResponseContent = startupOptions.AuthorizationResponseMessage;
				// When an authorization response is present, this process only relays it and then
				// exits; it never becomes the running application.
				if (authorizationResponseContent != null)
				{
					this.traceSource.TraceEvent(TraceEventType.Start, 0, "Login Message Received");
					string str;
					try
					{
						// The parsed value initializes the message sender. If parsing fails, the
						// exception is logged by the inner catch and the process still shuts down.
						if (!ServiceProxy.ServiceProxy.TryParseAuthorizationResponseUri(authorizationResponseContent, out str))
						{
							throw new InvalidOperationException("Invalid Authorization Id");
						}
						// Sending is given a one-minute limit through this cancellation token.
						CancellationTokenSource sendMessageCancellationTokenSource = new CancellationTokenSource(TimeSpan.FromMinutes(1.0));
						using (MessageSender messageSender = new MessageSender())
						{
							messageSender.Initialize(App.INSYNC_MESSAGE_APPLICATIONID, str);
							await messageSender.SendMessageAsync(authorizationResponseContent.ToString(), sendMessageCancellationTokenSource.Token);
						}
						this.traceSource.TraceEvent(TraceEventType.Information, 0, "Login Message Sent");
					}
					catch (Exception ex)
					{
						this.traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("An error occured while starting the application: {0}", ex));
					}
					// Shuts down whether the relay succeeded or failed.
					base.Shutdown(8);
				}
				else
				{
					// On a server change, this polls every 500 ms until at most one InSync process
					// remains; there is no timeout.
					if (startupOptions.ChangeServer)
					{
						while (this.GetProcessCount("InSync", true) > 1)
						{
							await Task.Delay(500);
						}
					}
					// The single-instance subsystem is set up before the option checks so that
					// IsPrimaryApplication and the upload-file handoff are available below.
					this.singleInstanceSubsystem = new SingleInstanceSubsystem();
					this.singleInstanceSubsystem.Initialize(App.INSYNC_MUTEX_NAME, App.INSYNC_MAPPED_FILENAME);
					// Each of these three options performs one preference action and exits without
					// showing any UI.
					if (startupOptions.RunAtStartup)
					{
						preferencesSink.SavePreferencesToRegistry(true);
						base.Shutdown(3);
					}
					else if (startupOptions.RemoveRunAtStartup)
					{
						preferencesSink.SavePreferencesToRegistry(false);
						base.Shutdown(3);
					}
					else if (startupOptions.RunAdminRunAtStartup)
					{
						preferencesSink.SetRunOnStartup(true);
						base.Shutdown(3);
					}
					else
					{
						// The file is recorded through the single-instance subsystem before the
						// primary check. A secondary instance therefore only signals the primary
						// to open it and exits, while the primary flags itself to upload.
						if (!string.IsNullOrWhiteSpace(startupOptions.UploadFilePath))
						{
							this.singleInstanceSubsystem.AddUploadFile(startupOptions.UploadFilePath);
							if (!this.singleInstanceSubsystem.IsPrimaryApplication)
							{
								WindowsHookSubsystem.SendOpenFileMessage();
								base.Shutdown(6);
								return;
							}
							this.uploadfiles = true;
						}
						// A second launch without an upload file simply exits.
						if (!this.singleInstanceSubsystem.IsPrimaryApplication)
						{
							base.Shutdown(1);
						}
						else
						{
							// Handlers are attached before any window or subsystem exists, so
							// failures during the rest of startup reach the unhandled-exception
							// handlers. The class handler applies to every TextBox.
							EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotFocusEvent, new RoutedEventHandler(this.TextBox_GotFocus));
							base.DispatcherUnhandledException += this.App_DispatcherUnhandledException;
							AppDomain.CurrentDomain.UnhandledException += this.CurrentDomain_UnhandledException;
							base.Activated += this.App_Activated;
							base.Deactivated += this.App_Deactivated;
							// The app data directory must exist before the connection settings
							// path below is built from RootApplicationDataPath.
							this.InitializeAppDataDirectory();
							// A main window is created and shown, but it stays minimized and
							// hidden.
							new MainWindow
							{
								WindowState = WindowState.Minimized,
								WindowStartupLocation = WindowStartupLocation.CenterScreen,
								Visibility = Visibility.Hidden
							}.Show();
							string cssPath = Path.Combine(this.RootApplicationDataPath, "connectionsettings.xml");
							this.connectionSettingsSubsystem = new ConnectionSettingsSubsystem(cssPath);
							await this.connectionSettingsSubsystem.InitializeAsync();
							// Without a selected region, startup stops and shuts down without a
							// specific exit code.
							if (!await this.InitializeRegionAsync(CancellationToken.None))
							{
								this.traceSource.TraceEvent(TraceEventType.Information, 0, "Endpoint not selected");
								base.Shutdown();
							}
							else
							{
								this.traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("Endpoint: {0}", this.connectionSettingsSubsystem.CurrentServer.Address));
								this.PurgeTemporaryDirectory();
								await this.CreateSubsystemsAsync();
								// The home-window flag is set before InitializeViewModelsAsync
								// runs.
								if (startupOptions.DisplayHome || this.preferences.ShowHomeWindowOnStartup)
								{
									this.displayHomeAtStartup = true;
								}
								await this.InitializeViewModelsAsync();
								await this.versionSubsystem.OnValidateApplicationAsync();
								// Startup time is recorded only when every step above completes.
								this.analyticsSubsystem.TrackTiming(timer, "Application startup time", "User Timing (sec)");
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception from the steps above ends up here: the user is told, the error is
				// traced, and the application exits.
				this.DisplayMessage("An error occurred while starting the application.", "Application Error", MessageBoxImage.Hand);
				this.traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", "OnStartup", ex);
				base.Shutdown(7);
			}
			finally
			{
				// This runs on every path, including the early return after the upload-file
				// handoff.
				this.traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}
	}
}
