/*
 * Shows the modal prompts for choosing or adding a region, logging in and saving or removing
 * credentials, maps recording hotkeys to commands, and opens the recording screen.
 * StartDictationAsync is the main path: it first brings forward any open sub-window or screen, and
 * if the recording controller has no data it runs an operation that logs in when needed, rebuilds
 * the dictation log grid and calls DisplayRecordingScreen. DisplayRecordingScreen reuses the home
 * window or the compact window, or creates one of them based on preferences, and then may warn
 * once per day about overdue on-hold dictations. Hotkeys go through GetRecordingFunction to a
 * RecordingFunction, and ExecuteRecordingFunction turns one into a command via
 * GetRecordingCommand. These methods share the App fields for the open windows, the recording
 * controller view model and preferences.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Dynamic;
using System.IO.Pipes;
using System.Linq;
using System.Net.Security;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.Subsystems.UploadManagement;
using Solridex.InSync.Subsystems.Analytics;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioCues;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.DeviceManagement;
using Solridex.InSync.Subsystems.FootPedals;
using Solridex.InSync.Subsystems.Job;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.Subsystems.Network;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.PACS;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.SystemTrayManagement;
using Solridex.InSync.Subsystems.Tickets;
using Solridex.InSync.Subsystems.Versions;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Authentication;
using Solridex.InSync.Windows.Authentication.ViewModels;
using Solridex.InSync.Windows.Home;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.InSync.Windows.Recording;
using Solridex.InSync.Windows.Recording.ViewModels;
using Solridex.InSync.Windows.Regions;
using Solridex.InSync.Windows.Regions.ViewModels;
using Solridex.WpfDockLibrary;
using Microsoft.Win32;
using DialogResult=System.Windows.Forms.DialogResult;
using Keys=System.Windows.Forms.Keys;

namespace Solridex.InSync
{
	public partial class App :
		Application,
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
		/// Shows the region picker modally, centred on the given owner, and returns whatever Server
		/// the view model holds once the dialog closes; the result comes from the view model, not
		/// from the window.
		/// </summary>
		async Task<ServerViewModel> AskForRegionAsync(SelectRegionViewModel selectRegionViewModel, Window owner, CancellationToken cancellationToken)
		{
			await new SelectRegionWindow
			{
				SelectRegionViewModel = selectRegionViewModel,
				Owner = owner,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				WindowState = WindowState.Normal
			}.ShowDialogAsync(selectRegionViewModel, cancellationToken);
			return selectRegionViewModel.Server;
		}

		async Task<ServerViewModel> AskToAddRegionAsync(AddRegionViewModel addRegionViewModel, CancellationToken cancellationToken)
		{
			// The add-region dialog is owned by the first open region picker; FirstOrDefault
			// yields null when no picker is open, so the dialog then has no owner.
			var selectRegionWindow = Windows.OfType<SelectRegionWindow>().FirstOrDefault();

			await new AddRegionWindow
			{
				AddRegionViewModel = addRegionViewModel,
				Owner = selectRegionWindow,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				WindowState = WindowState.Normal
			}.ShowDialogAsync(addRegionViewModel, cancellationToken);
			return addRegionViewModel.Server;
		}

		/// <summary>
		/// Only one login window may exist at a time: a second call restores the open window and
		/// returns null instead of a login result, so callers must handle null.
		/// </summary>
		async Task<LoginResultViewModel> AskUserToLoginAsync(LoginViewModel loginViewModel, LoginCredentialsViewModel loginCredentials, CancellationToken cancellationToken)
		{
			if (loginWindow != null)
			{
				traceSource.TraceEvent(TraceEventType.Information, Constants.TraceEventId.None, "OAuth Login window is open");
				loginWindow.Restore();
				return null;
			}
			var selectCredentialsViewModel = CreateSelectCredentialsViewModel(loginViewModel, cancellationToken);
			var selectCredentialsPage = new SelectCredentialsPage
			{
				SelectCredentialsViewModel = selectCredentialsViewModel
			};

			// Runs once the window has loaded, so navigation has a live frame to work with. When
			// credentials are supplied, the manual login runs at once and its result is stored in
			// LoginResult, which the outer method returns after the dialog closes.
			async void LoginWindow_Loaded(object sender, RoutedEventArgs e)
			{
				// The handler is async void, so any exception escaping it could not be observed by
				// a caller; it is traced here instead.
				try
				{
					await loginWindow.NavigateAsync(selectCredentialsPage, cancellationToken);
					
					if (loginCredentials != null)
					{
						loginViewModel.LoginResult = await ProcessManualLoginAsync(selectCredentialsViewModel, loginCredentials, cancellationToken);
					}
				}
				catch (Exception ex)
				{
					traceSource.TraceEvent(TraceEventType.Error, Constants.TraceEventId.None, $"Exception in {nameof(LoginWindow_Loaded)}: {ex}");
				}
			}

			// The field is set before the dialog is shown, which is what makes the null check at
			// the top reject overlapping calls.
			loginWindow = new LoginWindow
			{
				LoginViewModel = loginViewModel,
				Title = "InSync Login",
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				Owner = MainWindow
			};
			
			try
			{
				loginWindow.Loaded += LoginWindow_Loaded;
				try
				{
					analyticsSubsystem.TrackWindow(AnalyticsPages.Login, loginWindow);
					await loginWindow.ShowDialogAsync(loginViewModel, cancellationToken);
				}
				finally
				{
					// The handler is detached even if showing the dialog throws, so a later window
					// never gets a stale handler from this call.
					loginWindow.Loaded -= LoginWindow_Loaded;
				}
				return loginViewModel.LoginResult;
			}
			finally
			{
				// Clearing the field in the outer finally means a failed or cancelled dialog does
				// not leave later login attempts stuck on the restore-and-return-null path.
				loginWindow = null;
			}
		}

		/// <summary>
		/// Shown without an owner, unlike the remove-credentials prompt below, so it is not centred
		/// on or tied to any window.
		/// </summary>
		async Task AskToSaveCredentialsAsync(SaveCredentialsViewModel saveCredentialsViewModel, CancellationToken cancellationToken)
		{
			await new SaveCredentialsWindow
			{
				SaveCredentialsViewModel = saveCredentialsViewModel
			}.ShowDialogAsync(saveCredentialsViewModel, cancellationToken);
		}

		async Task AskToRemoveCredentialsAsync(RemoveCredentialsViewModel removeCredentialsViewModel, Window owner, CancellationToken cancellationToken)
		{
			await new RemoveCredentialsWindow
			{
				RemoveCredentialsViewModel = removeCredentialsViewModel, 
				Owner = owner
			}.ShowDialogAsync(removeCredentialsViewModel, cancellationToken);
		}
		
		/// <summary>
		/// Checks the hotkeys in a fixed order and returns the first match, so if two preferences
		/// hold the same key the earlier one wins (for example RecordHotKey over PlayHotKey). An
		/// unset hotkey is skipped because the null-conditional comparison is false. Returns null
		/// when no hotkey matches.
		/// </summary>
		RecordingFunction? GetRecordingFunction(Keys key, RecordingPreferencesViewModel recordingPreferences)
		{
			if(recordingPreferences.RecordHotKey?.Value == key)
				return RecordingFunction.ToggleRecording;
			if (recordingPreferences.PlayHotKey?.Value == key)
				return RecordingFunction.TogglePlayback;
			if (recordingPreferences.RewindHotKey?.Value == key)
				return RecordingFunction.Rewind;
			if (recordingPreferences.FastForwardHotKey?.Value == key)
				return RecordingFunction.FastFoward;
			if (recordingPreferences.PauseHotKey?.Value == key)
				return RecordingFunction.Pause;
			if (recordingPreferences.RecordingModeHotKey?.Value == key)
				return RecordingFunction.RecordMode;
			if (recordingPreferences.CompleteHotKey?.Value == key)
				return RecordingFunction.Complete;
			if (recordingPreferences.StatHotKey?.Value == key)
				return RecordingFunction.ToggleStat;
			if (recordingPreferences.NewDictationHotKey?.Value == key)
				return RecordingFunction.NewDictation;
			if (recordingPreferences.PlaceOnHoldHotKey?.Value == key)
				return RecordingFunction.Hold;
			if (recordingPreferences.RecordingWindowHotKey?.Value == key)
				return RecordingFunction.RecordingWindow;

			return null;
		}

		/// <summary>
		/// Maps a function to the matching command on the view model; any function without a case,
		/// such as RecordingFunction.RecordingWindow, yields null.
		/// </summary>
		ICommand GetRecordingCommand(RecordingFunction recordingFunction, RecordingControllerViewModel viewModel)
		{
			switch (recordingFunction)
			{
				case RecordingFunction.Complete:			return viewModel.Complete;
				case RecordingFunction.JumpToStart:			return viewModel.JumpToStart;
				case RecordingFunction.Record:				return viewModel.Record;
				case RecordingFunction.JumpToEnd:			return viewModel.JumpToEnd;
				case RecordingFunction.Rewind:				return viewModel.Rewind;
				case RecordingFunction.FastFoward:			return viewModel.FastForward;
				case RecordingFunction.TogglePlayback:		return viewModel.TogglePlayback;
				case RecordingFunction.ToggleRecording:		return viewModel.ToggleRecording;
				case RecordingFunction.Play:				return viewModel.Play;
				case RecordingFunction.Pause:				return viewModel.Pause;
				case RecordingFunction.ToggleStat:			return viewModel.ToggleStat;
				case RecordingFunction.RecordMode:			return viewModel.ToggleRecordMode;
				case RecordingFunction.Hold:				return viewModel.PlaceOnHold;
				case RecordingFunction.NewDictation:		return viewModel.AddNewDictation;
				case RecordingFunction.Scan:				return viewModel.Scan;
				case RecordingFunction.CompleteOrNewDictation: return viewModel.CompleteOrNewDictation;
			}

			return null;
		}

		/// <summary>
		/// Runs a recording command only when there is a current session and the gate below lets it
		/// through; the parameter is passed to both CanExecute and Execute.
		/// </summary>
		void ExecuteRecordingFunction(RecordingFunction recordingFunction, RecordingControllerViewModel recordingController, object functionParameter = null)
		{
			if (recordingController?.CurrentSession == null)
				return;

			// The empty branches are pass conditions: execution continues when the controller is
			// compact, a dictation is loaded, the function is RecordingWindow, or
			// CompleteOrNewDictation arrives while the Record tab is current. Anything else
			// returns here. RecordingWindow passes this gate but has no command, so it stops at
			// the null check below.
			if (recordingController.IsCompact == true)
			{
				// do nothing
			}
			else if (recordingController.IsDictationLoaded)
			{
				// do nothing
			}
			else if (recordingFunction == RecordingFunction.RecordingWindow)
			{
				// do nothing
			}
			else if (recordingFunction == RecordingFunction.CompleteOrNewDictation && homeControllerViewModel?.CurrentTab == Subsystems.Home.HomeTabs.Record)
			{
				// do nothing
			}
			else
				return;

			var command = GetRecordingCommand(recordingFunction, recordingController);

			if (command == null)
				return;

			// CanExecute is checked first so a hotkey pressed in the wrong state is silently
			// ignored rather than running a disabled command.
			if (command.CanExecute(functionParameter))
				command.Execute(functionParameter);
		}

		async Task StartDictationAsync(bool createNew)
		{
			traceSource.TraceEvent(TraceEventType.Start, Constants.TraceEventId.None, nameof(StartDictationAsync));
			try
			{
				// first check specific windows on top of the record window
				var topMostSubWindow = new Window[] { recordingSettingsWindow, scheduleSettingsWindow, saveOptionsPromptWindow, saveSecuritySettingsPromptWindow, pacsFieldWindow }.FirstOrDefault(w => w != null);

				// FirstOrDefault returns the first non-null window in the array order above, so
				// that order, not the on-screen stacking, decides which prompt is restored.
				if (topMostSubWindow != null)
				{
					topMostSubWindow.Restore();
					return;
				}

				// A local copy is captured by the local function below, which runs later inside
				// the operation.
				var recordingController = recordingControllerViewModel;
				var userSession = sessionSubsystem.GetCurrentSession();

				// An existing screen is brought forward first; the home window is switched to the
				// Record tab only when a user is already logged in.
				if (recordingCompactWindow != null)
				{
					recordingCompactWindow.Restore();
				}
				else if (homeWindow != null && userSession != null)
				{
					DisplayExistingHomeWindow(Subsystems.Home.HomeTabs.Record);
				}

				// When the controller already holds data, restoring the window above is all that
				// happens; login and screen setup run only for an empty controller.
				if (recordingControllerViewModel.HasData == false)
				{
					// Runs inside the operation. If no session exists it prompts for login, and if
					// that yields no session it returns to the Home tab without opening the
					// recording screen.
					async Task CheckUserSessionAndDisplayRecordingScreen(Operation op)
					{
						if (userSession == null)
						{
							// This reassigns the captured variable, so the session from the login
							// is the one passed on to DisplayRecordingScreen and
							// AddNewDictationAsync below.
							userSession = await LoginAsync(null, LoginOptions.None, op);

							if (userSession == null)
							{
								if (homeWindow != null)
								{
									DisplayExistingHomeWindow(Subsystems.Home.HomeTabs.Home);
								}
								return;
							}
						}

						// Ensure that preferences DG is up-to-date. This must be called before DisplayRecordingScreen() because if
						// recorder screen opens recording preference window, we need to ensure that profile settings is up-to-date.
						BuildDictationLogGrid();

						DisplayRecordingScreen(recordingController, userSession, op);

						// if createNew was passed as true, add a new dictation if one is not already loaded
						var dictation = recordingController.CurrentDictation;
						if (createNew && dictation == null)
						{
							dictation = await AddNewDictationAsync(recordingController, userSession.User, op);
						}
					}

					//begin opertion
					var operation = new Operation()
					{
						Description = "Start Dictation"
					};

					try
					{
						// An OperationTransitionException is only traced as a warning, with no
						// message to the user; any other exception reaches the outer catch, which
						// shows an error message.
						await operationSubsystem.ExecuteAsync(operation, CheckUserSessionAndDisplayRecordingScreen);
					}
					catch (OperationTransitionException ex)
					{
						traceSource.TraceEvent(TraceEventType.Warning, Constants.TraceEventId.None, "Operation Error in {0}: {1}", nameof(StartDictationAsync), ex);
					}
				}
			}
			catch (Exception ex)
			{
				traceSource.TraceEvent(TraceEventType.Error, Constants.TraceEventId.None, "An error occurred while starting a new dictation: {0}", ex);
				analyticsSubsystem.TrackException(ex);
				DisplayMessage("An error occurred while starting a dictation.", "Start Dictation Failed", MessageBoxImage.Error);
			}
			finally
			{
				traceSource.TraceEvent(TraceEventType.Stop, Constants.TraceEventId.None);
			}
		}

		/// <summary>
		/// Closes the settings, schedule and transcription windows if they are open; each field is
		/// null-checked, so calling this with nothing open does nothing.
		/// </summary>
		void CloseRecordingPromptWindows()
		{
			//close pop-up windows
			if (recordingSettingsWindow != null)
				recordingSettingsWindow.Close();
			if (scheduleSettingsWindow != null)
				scheduleSettingsWindow.Close();
			if (viewTranscriptionWindow != null)
				viewTranscriptionWindow.Close();
		}
		
		void DisplayCompactRecordingScreen(RecordingControllerViewModel recordingController, Operation operation)
		{
			traceSource.TraceEvent(TraceEventType.Start, Constants.TraceEventId.None, nameof(DisplayCompactRecordingScreen));
			try
			{
				var recordingPreferences = preferences.GetRecordingPreferences();
				var dockPosition = recordingPreferences.CompactRecordingScreenDockPosition.ToDockPosition();
				// Marking the controller compact is one of the conditions that lets
				// ExecuteRecordingFunction run hotkey commands.
				recordingController.IsCompact = true;

				recordingCompactWindow = new RecordingCompactWindow
				{
					RecordingControllerViewModel = recordingController,
					WindowStartupLocation = WindowStartupLocation.Manual,
					Topmost = recordingPreferences.RecordScreenAlwaysOnTop == true,
					Owner = MainWindow
				};

				recordingController.DisableAutomaticNewDictationInCompactMode = false;

				//set the height/width of the compact window based on if the screen is docked or not
				ResizeMode resizeMode;
				int fixedHeight;

				// Docking left or right gives a fixed 50 px, non-resizable bar and ignores the
				// saved compact position. Any other dock position, or none, gives an 85 px
				// resizable window placed at the saved position when there is one.
				if (dockPosition != null && (dockPosition == DockPosition.Left || dockPosition == DockPosition.Right))
				{
					useRecordingScreenPosition = false;
					resizeMode = ResizeMode.NoResize;
					fixedHeight = 50;
				}
				else
				{
					useRecordingScreenPosition = true;
					resizeMode = ResizeMode.CanResize;
					fixedHeight = 85;
				}

				// Setting Height, MinHeight and MaxHeight to the same value pins the height, so
				// even with CanResize only the width can change.
				recordingCompactWindow.Height = fixedHeight;
				recordingCompactWindow.MinHeight = fixedHeight;
				recordingCompactWindow.MaxHeight = fixedHeight;
				recordingCompactWindow.ResizeMode = resizeMode;

				//set the position of the compact window
				var rect = useRecordingScreenPosition ? preferences.CompactRecordingScreenDimensions : null;

				// use Home Screen position if Recording Screen position was unavailable.
				if (rect == null)
				{
					// Falls back to the home screen's top-left corner, combined with the compact
					// window's own width and height.
					if (preferences.HomeScreenDimensions is Rect r)
						rect = new Rect(r.X, r.Y, recordingCompactWindow.Width, recordingCompactWindow.Height);
				}

				// Used when there is no rectangle or placement fails. For a work area whose right
				// edge is at 1920 and a window 400 wide, Left becomes 1520, and the window sits
				// flush against the bottom of the work area.
				if (rect == null || !recordingCompactWindow.TryPlaceWindowAtRect(rect))
				{
					//default the compact window to the bottom right of the screen
					Rect screenBounds = SystemParameters.WorkArea;
					recordingCompactWindow.Left = screenBounds.Right - recordingCompactWindow.Width;
					recordingCompactWindow.Top = screenBounds.Bottom - recordingCompactWindow.Height;
				}

				// Reset before the window opens, so this new window starts out not ready to close.
				isReadyToClose = false;

				// The handlers are attached before Show so the Loaded event reaches them.
				recordingCompactWindow.Loaded += RecordingCompactWindow_Loaded;
				recordingCompactWindow.Closing += RecordingCompactWindow_Closing;
				recordingCompactWindow.Closed += RecordingCompactWindow_Closed;

				//suppress welcome-back balloon when the compact window opens
				systemTrayManagement.NotificationsEnabled = false;

				analyticsSubsystem.TrackWindow(AnalyticsPages.CompactRecording, recordingCompactWindow);
				// Show is modeless and returns at once; the window's lifetime is then tracked
				// through the Closing and Closed handlers.
				recordingCompactWindow.Show();

			}
			finally
			{
				traceSource.TraceEvent(TraceEventType.Stop, Constants.TraceEventId.None);
			}
		}

		/// <summary>
		/// Chooses the owner for recording-related dialogs: the home window first, then the compact
		/// window, then MainWindow.
		/// </summary>
		Window GetRecordingWindowOwner()
		{
			if (homeWindow != null)
				return homeWindow;

			if (recordingCompactWindow != null)
				return recordingCompactWindow;

			return MainWindow;
		}

		void DisplayRecordingScreen(RecordingControllerViewModel recordingController, UserSessionViewModel userSession, Operation operation)
		{
			traceSource.TraceEvent(TraceEventType.Start, Constants.TraceEventId.None, nameof(DisplayRecordingScreen));
			try
			{
				// An open home window or compact window is reused; a new window is created only
				// when neither exists.
				if (homeWindow != null)
				{
					DisplayExistingHomeWindow(Subsystems.Home.HomeTabs.Record);
				}
				else if (recordingCompactWindow != null)
				{
					recordingCompactWindow.Restore();
				}
				else
				{
					// if the audio access failed, always open to the home screen
					if (recordingController == null || recordingController.HasAudioError)
						preferences.UseCompactRecordingWindow = false;

					if (preferences.UseCompactRecordingWindow)
					{
						DisplayCompactRecordingScreen(recordingController, operation);
					}
					else
					{
						DisplayNewHomeWindow(Subsystems.Home.HomeTabs.Record);
					}
				}

				// The overdue warning runs at most once per calendar day per user, tracked by
				// LastOnHoldNotification.
				if (userSession != null)
				{
					// track overdue dictation warning
					var user = userSession.User;
					if (user.LastOnHoldNotification == null || user.LastOnHoldNotification.Value < DateTime.Today)
					{
						var recordingPreferences = preferences.GetRecordingPreferences();
						// With no setting, days is 0, so any appointment date before the current
						// time counts.
						var days = recordingPreferences.OnHoldNotificationDays ?? 0;

						// A dictation counts as overdue if its own appointment date, or its linked
						// appointment's date, plus the configured days is before now. A missing
						// date is replaced with now, so with zero or more days it never matches.
						// For example, with days set to 3, an appointment 5 days ago matches
						// because its date plus 3 days is still 2 days in the past.
						if (cacheManagement.FindRecordingDictations(user, true)
							.Select(d => new { d, dictationAppointmentDate = d.AppointmentDate ?? DateTimeOffset.Now })
							.Select(a => new { a, appointment = a.d.Appointment != null ? cacheManagement.GetAppointment(a.d.Appointment) : null })
							.Select(a => new { a, appointmentAppointmentDate = a.appointment?.AppointmentDate ?? DateTimeOffset.Now })
							.Where(a => a.a.a.dictationAppointmentDate.AddDays(days) < DateTimeOffset.Now ||
							            a.appointmentAppointmentDate.AddDays(days) < DateTimeOffset.Now)
							.Select(a => a.a.a.d)
							.Count() > 0)
						{
							// Do not notify again until tomorrow.
							user.LastOnHoldNotification = DateTime.Today;

							// The message shows the configured day count, not the age of the
							// oldest dictation.
							string message = $"There are dictations on hold for appointments more than {days} days ago.";
							DisplayMessage(message, "Overdue Dictations Found", MessageBoxImage.Information );
						}
					}
				}
			}
			finally
			{
				traceSource.TraceEvent(TraceEventType.Stop, Constants.TraceEventId.None);
			}
		}


		/// <summary>
		/// Returns the audio cue validation result. On failure it shows a modal notice, owned by
		/// the recording settings window if one is open and otherwise by the usual recording owner,
		/// and still returns false. An exception is traced and also gives false.
		/// </summary>
		public bool OnValidateAudioCue(string filename)
		{
			traceSource.TraceEvent(TraceEventType.Start, Constants.TraceEventId.None, nameof(OnValidateAudioCue));
			try
			{
				bool result = audioCuesSubsystem.ValidateAudioCue(filename);

				if (!result)
				{
					Window mainWindow = recordingSettingsWindow != null ? recordingSettingsWindow : GetRecordingWindowOwner();
					
					var window = new UnsupportedAudioCueWindow()
					{
						UnsupportedAudioCueViewModel = new UnsupportedAudioCueViewModel(),
						WindowStartupLocation = WindowStartupLocation.CenterScreen,
						Owner = mainWindow
					};

					// ShowDialog blocks until the user dismisses the notice, so the false result
					// reaches the caller only afterwards.
					window.ShowDialog();
				}

				return result;
			}
			catch (Exception ex)
			{
				traceSource.TraceEvent(TraceEventType.Error, Constants.TraceEventId.None, $"Error in {nameof(OnValidateAudioCue)}: {ex}");
			}
			finally
			{
				traceSource.TraceEvent(TraceEventType.Stop, Constants.TraceEventId.None);
			}

			return false;
		}

		/// <summary>
		/// Opens the Windows Sound control panel applet through control.exe, passing 1 as the tab
		/// argument; a launch failure is traced, tracked and reported to the user.
		/// </summary>
		void OnDisplaySoundSettings()
		{
			traceSource.TraceEvent(TraceEventType.Start, Constants.TraceEventId.None, nameof(OnDisplaySoundSettings));
			try
			{
				// The analytics event is recorded before the launch, so it is logged even when
				// starting the process fails.
				analyticsSubsystem.TrackEvent(Subsystems.Analytics.AnalyticsEvents.Action, AnalyticsPropertyKeys.CommandAction, AnalyticsLabels.DisplayWindowsSounds);
				Process.Start("control", "mmsys.cpl,,1");
			}
			catch (Exception ex)
			{
				traceSource.TraceEvent(TraceEventType.Error, Constants.TraceEventId.None, $"An error occurred while displaying sound settings: {ex}");
				analyticsSubsystem.TrackException(ex);
				DisplayMessage("An error occurred while displaying sound settings.", "Load Error", MessageBoxImage.Error);
			}
			finally
			{
				traceSource.TraceEvent(TraceEventType.Stop, Constants.TraceEventId.None);
			}
		}
	}
}
