/*
 * Shows, restores, wires up and tears down the home window, and handles the home-window callbacks
 * that print the dictation log, save pedal and microphone mappings, open a web page and update the
 * recording view model from the audio player. DisplayHomeWindowAsync picks what to bring forward,
 * and DisplayNewHomeWindow builds a window around the shared homeControllerViewModel and
 * recordingControllerViewModel. The homeWindow field is set when a window is created and cleared
 * in its Closed handler, and the display path checks it. A Closing/Closed pair gates closing: the
 * first close is cancelled, a save-options prompt and a recording-readiness operation run, and
 * only then is the window closed again. BuildDictationLogGrid rebuilds the dictation log columns
 * with client-specific headers and stored sort and order settings.
 */
using Solridex.Core;
using Solridex.InSync.Microphones;
using Solridex.InSync.Recording;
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
using Solridex.InSync.Windows.Home;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.InSync.Windows.Recording;
using Solridex.InSync.Windows.Recording.ViewModels;
using Solridex.WpfPatterns.AttachedProperties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Threading;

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
		#region Home Window

		#region Methods

		/// <summary>
		/// Order matters: an open settings, prompt or PACS field window is restored instead of the
		/// home window, and the first one found wins. An existing home window is brought forward
		/// only when it has a view model; otherwise the call does nothing and no second window is
		/// created.
		/// </summary>
		public async Task DisplayHomeWindowAsync(HomeTabs tab)
		{
			traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(DisplayHomeWindowAsync)}, tab: {tab}");
			try
			{
				if(recordingSettingsWindow != null)
				{
					recordingSettingsWindow.Restore();
					return;
				}

				if(scheduleSettingsWindow != null)
				{
					scheduleSettingsWindow.Restore();
					return;
				}

				if(saveOptionsPromptWindow != null)
				{
					saveOptionsPromptWindow.Restore();
					return;
				}

				if(saveSecuritySettingsPromptWindow != null)
				{
					saveSecuritySettingsPromptWindow.Restore();
					return;
				}

				if(pacsFieldWindow != null)
				{
					pacsFieldWindow.Restore();
					return;
				}

				var homeWindow = this.homeWindow;
				if(homeWindow != null)
				{
					if(homeWindow.HomeControllerViewModel != null)
					{
						DisplayExistingHomeWindow(tab);
					}
					return;
				}

				//If Compact window is open, wait for close
				var tempControl = recordingCompactWindow;
				// The compact window is awaited for at most 60 seconds. If the timeout ends the
				// wait with an OperationCanceledException, the first catch below only traces it
				// and no home window is shown.
				if(tempControl != null)
				{
					const int maxWaitSeconds = 60;
					using(var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(maxWaitSeconds)))
					{
						await tempControl.WaitForCloseAsync(timeout.Token);
					}
				}
				DisplayNewHomeWindow(tab);
			}
			catch(OperationCanceledException ex)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, $"An operation was canceled: {ex}");
			}
			catch(Exception ex)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, $"An error occurred while starting home: {ex}");
				analyticsSubsystem.TrackException(ex);
				DisplayMessage("An error occurred while displaying the Home Window.", "Display Error", MessageBoxImage.Error);
			}
			finally
			{
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		/// <summary>
		/// Assumes homeWindow and its HomeControllerViewModel are non-null, which
		/// DisplayHomeWindowAsync checks before calling.
		/// </summary>
		private void DisplayExistingHomeWindow(HomeTabs tab)
		{
			traceSource.TraceEvent(TraceEventType.Start, 0, "DisplayExistingWindow, tab: {0}", tab);
			try
			{
				homeWindow.Restore();
				homeWindow.HomeControllerViewModel.CurrentTab = tab;
				// Tracking runs after CurrentTab is set, so analytics records the newly selected
				// tab.
				TrackHomeWindowPageTab();
			}
			finally
			{
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		/// <summary>
		/// Maps the current tab to an analytics page, treating a null tab as Home. The Options tab
		/// is split by the selected option, and unlisted options count as WorkstationSettings. For
		/// example, Options with SelectedOptionsValue PACS tracks AnalyticsPages.PACS.
		/// </summary>
		private void TrackHomeWindowPageTab()
		{
			traceSource.TraceEvent(TraceEventType.Start, 0, $"{nameof(TrackHomeWindowPageTab)}");
			try
			{
				if(homeWindow != null)
				{
					HomeControllerViewModel viewModel = homeWindow.HomeControllerViewModel;

					if(viewModel != null)
					{
						HomeTabs tabToTrack = viewModel.CurrentTab ?? HomeTabs.Home;
						AnalyticsPages activePage;
						switch(tabToTrack)
						{
							case HomeTabs.DictationLog:
								activePage = AnalyticsPages.DictationLogTab;
								break;
							case HomeTabs.Record:
								activePage = AnalyticsPages.RecordTab;
								break;
							case HomeTabs.ConnectedDevices:
								activePage = AnalyticsPages.DevicesTab;
								break;
							case HomeTabs.Options:
								switch(viewModel.Options.SelectedOptionsValue)
								{
									case OptionTypes.PACS:
										activePage = AnalyticsPages.PACS;
										break;
									case OptionTypes.RecordingSettings:
										activePage = AnalyticsPages.RecordingOptions;
										break;
									case OptionTypes.WorkstationDefaults:
										activePage = AnalyticsPages.WorkstationDefaults;
										break;
									case OptionTypes.SecuritySettings:
										activePage = AnalyticsPages.SecuritySettings;
										break;
									default:
										activePage = AnalyticsPages.WorkstationSettings;
										break;
								}
								break;
							default: // default/Home tab
								activePage = AnalyticsPages.HomeTab;
								break;
						}
						analyticsSubsystem.TrackWindow(activePage, homeWindow);
					}
				}
			}
			finally
			{
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		private void DisplayNewHomeWindow(HomeTabs tab)
		{
			traceSource.TraceEvent(TraceEventType.Start, 0, "{0} tab: {1}", nameof(DisplayNewHomeWindow), tab);
			try
			{
                // The window is constructed before the field check. If homeWindow is already set,
                // this new instance is dropped without being shown or wired.
                var newHomeWindow = new HomeWindow()
				{
					Owner = this.MainWindow
				};
				if(this.homeWindow != null)
				{
					return;
				}
				this.homeWindow = newHomeWindow;

				// send the user to the appropriate tab. IF tab == record AND !authenticated so dictation for authentication need to be viewed.
				if(homeControllerViewModel.UserSession == null && tab == HomeTabs.Record)
				{
					tab = HomeTabs.Home;
				}

				// The same controller view models are reused by every home window instance.
				// IsCompact is set to false while the recording controller is hosted here.
				HomeControllerViewModel viewModel = homeControllerViewModel;
				viewModel.CurrentTab = tab;
				viewModel.RecordingController = recordingControllerViewModel;
				viewModel.RecordingController.IsCompact = false;
				// Saved dimensions are tried first; if they cannot be applied, the window is
				// centred on screen.
				if(!homeWindow.TryPlaceWindowAtRect(preferences.HomeScreenDimensions))
				{
					homeWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				}

				homeWindow.HomeControllerViewModel = viewModel;

				// Persists every window state change so the next window can restore it. Errors are
				// traced only.
				EventHandler stateChangedHandler = (sender, e) =>
				{
					try
					{
						preferences.HomeWindowState = homeWindow.WindowState;
					}
					catch(Exception ex)
					{
						traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(stateChangedHandler)}:{ex}");
					}
				};
				homeWindow.StateChanged += stateChangedHandler;

				//Add method to invoked by dictationLogTimer
				EventHandler dictationLogTimerTickHandler = (sender, e) =>
				{
					try
					{
						var refreshCommand = viewModel?.DictationLog?.Refresh;
						if(refreshCommand == null || !refreshCommand.CanExecute(null))
						{
							return;
						}
						viewModel.DictationLog.Refresh.Execute(null);
					}
					catch(Exception ex)
					{
						traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(dictationLogTimerTickHandler), ex);
					}
				};

				// A DispatcherTimer raises Tick on the UI thread, here every five minutes. It is
				// started only after the window is shown.
				DispatcherTimer dictationLogTimer = new DispatcherTimer();
				dictationLogTimer.Interval = TimeSpan.FromMinutes(5);
				dictationLogTimer.Tick += dictationLogTimerTickHandler;
				// Shared by closeFunctionAsync and the Closing handler. It stays false until the
				// prompt and the readiness operation both pass, and setting it lets the second
				// Close go through.
				bool isReadyToClose = false;

				// Runs the deferred close. If options changed, a modal prompt is shown, and a
				// ContinueEditing answer switches to the Options tab and abandons the close.
				// Otherwise the timer is stopped and an operation waits for the recording
				// controller to be ready. Only on success is the flag set and Close called again.
				Func<Task> closeFunctionAsync = async () =>
				{

					try
					{
						traceSource.TraceEvent(TraceEventType.Start, 0, "OnPromptSaveOptions");
						try
						{

							// prompt to save options.
							if(viewModel.Options.HasChanged == true)
							{
								this.saveOptionsPromptWindow = new Windows.Home.SaveOptionsPromptWindow()
								{
									OptionsViewModel = viewModel.Options,
									Owner = homeWindow
								};
								// Clears the field when the prompt closes, so
								// DisplayHomeWindowAsync stops restoring it.
								this.saveOptionsPromptWindow.Closed += (a, b) =>
								{
									this.saveOptionsPromptWindow = null;
								};
								// set initial to ContinueEditing.
								viewModel.Options.OptionPromptResult = OptionPromptResults.ContinueEditing;
								// track
								this.analyticsSubsystem.TrackWindow(AnalyticsPages.SaveOptionsPrompt, saveOptionsPromptWindow);
								this.saveOptionsPromptWindow.ShowDialog();
								// if ContinueEditing.
								if(viewModel.Options.OptionPromptResult == OptionPromptResults.ContinueEditing)
								{
									viewModel.CurrentTab = HomeTabs.Options;
									isReadyToClose = false;
									return;
								}
							}
							// Removing the Tick handler here and again in Closed is harmless,
							// because removing a delegate that is no longer subscribed does
							// nothing.
							dictationLogTimer.Stop();
							dictationLogTimer.Tick -= dictationLogTimerTickHandler;
						}
						catch(Exception ex)
						{
							traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while saving options: {0}", ex);
							analyticsSubsystem.TrackException(ex);
							OnSaveOptionsFailed();
						}
						finally
						{
							traceSource.TraceEvent(TraceEventType.Stop, 0);
						}

						Operation operation = new Operation
						{
							Description = "Closing Window",
							ShouldWaitWhenBusy = true
						};

						bool wasSuccessful = await operationSubsystem.ExecuteAsync(
							operation: operation,
							func: op => IsRecordingWindowReadyToCloseAsync(viewModel.RecordingController, operation));

						// A false result leaves the window open with isReadyToClose still false,
						// so the next close attempt starts the whole sequence again.
						if(!wasSuccessful)
						{
							return;
						}


						isReadyToClose = true;
						// Close raises Closing again; the handler now sees isReadyToClose and lets
						// the window close.
						homeWindow.Close();
					}
					catch(Exception ex)
					{
						traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(closeFunctionAsync)}: {ex}");
					}
				};

				// Every close is cancelled and handed to closeFunctionAsync until isReadyToClose
				// is set. This lets the async prompt and wait run outside the synchronous Closing
				// event.
				CancelEventHandler recordingWindowClosingEventHandler = (sender, e) =>
				{
					// With the compact recording window preference on, closing skips the save
					// prompt and the wait; the Closed handler stops the dictation log timer.
					if(preferences.UseCompactRecordingWindow == true)
					{
						e.Cancel = false;
						return;
					}

					if(isReadyToClose == true)
					{
						e.Cancel = false;
						return;
					}

					e.Cancel = true;
					// InvokeAsync queues the work, so Closing returns with Cancel set before the
					// prompt appears.
					Dispatcher.InvokeAsync(async () => await closeFunctionAsync.Invoke());
				};
				homeWindow.Closing += recordingWindowClosingEventHandler;
				// Saves bounds and grid settings, then detaches the handlers and clears the view
				// model and field. After this, DisplayHomeWindowAsync creates a fresh window.
				homeWindow.Closed += (a, b) =>
				{
					try
					{
						dictationLogTimer.Stop();
						dictationLogTimer.Tick -= dictationLogTimerTickHandler;
						// Left, Top, Width and Height are stored as a Rect, which
						// TryPlaceWindowAtRect uses next time.
						var r = new Rect(homeWindow.Left, homeWindow.Top, homeWindow.Width, homeWindow.Height);
						preferences.HomeScreenDimensions = r;

						homeWindow.dictationLogControl.StoreDataGridSettings(preferences.DictationLogGridSettings);

						homeWindow.Closing -= recordingWindowClosingEventHandler;
						homeWindow.StateChanged -= stateChangedHandler;
                        homeWindow.HomeControllerViewModel = null;
                        this.homeWindow = null;
					}
					catch(Exception ex)
					{
						traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while saving preferences: {0}", ex);
						analyticsSubsystem.TrackException(ex);
						DisplayMessage("An error occurred while closing the Home window.", "Window Error", MessageBoxImage.Error);
					}
				};

				// Tracks the Home page first and then the specific tab it opened on.
				analyticsSubsystem.TrackWindow(AnalyticsPages.Home, homeWindow);
				TrackHomeWindowPageTab();

				// restore last state.
				WindowState lastState = preferences.HomeWindowState;
				// A saved Minimized state is turned into Normal so the window never reopens
				// minimized; Normal and Maximized are restored as saved.
				if(lastState == WindowState.Minimized)
				{
					// always set to normal
					homeWindow.WindowState = WindowState.Normal;
				}
				else
				{
					// restore any other state.
					homeWindow.WindowState = lastState;
				}

				homeWindow.Show();

				// Dictation Log
				BuildDictationLogGrid();

				// Started last, so the first automatic refresh comes five minutes after the window
				// opens.
				dictationLogTimer.Start();
			}
			finally
			{
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		/// <summary>
		/// Prints in landscape by default. The default-printer path fails with a message when no
		/// print queue is set, and the other path returns if the dialog is cancelled. The printable
		/// area of the chosen printer sizes both the report layout and its paginator.
		/// </summary>
		private void OnPrintDictations(IEnumerable<DictationLogItemViewModel> dictations, string title, UserSessionViewModel userSession, bool displayDetail, bool sendToDefaultPrinter)
		{
			traceSource.TraceEvent(TraceEventType.Start, 0, nameof(OnPrintDictations));
			try
			{
				PageOrientation defaultDictationLogOrientation = PageOrientation.Landscape;
				PrintDialog printDialog = new PrintDialog();
				printDialog.PrintTicket.PageOrientation = defaultDictationLogOrientation;

				if(sendToDefaultPrinter == true)
				{
					if(printDialog.PrintQueue == null)
					{
						DisplayMessage("You do not have a default printer selected. Please select one to print.", "No Default Printer", MessageBoxImage.Information);
						return;
					}
				}
				else
				{
					if(printDialog.ShowDialog() != true)
					{
						return;
					}
				}

				var doc = new DictationLogDocument(dictations, userSession, title, displayDetail);

				Size pageSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
				IDocumentPaginatorSource source = doc.GetReport(pageSize);
				source.DocumentPaginator.PageSize = pageSize;

				printDialog.PrintDocument(source.DocumentPaginator, "Dictation Log");
			}
			finally
			{
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		private void OnPrintDictationsFailed()
		{
			DisplayMessage("An error occurred while printing dictations", "Print Error", MessageBoxImage.Error);
		}

		/// <summary>
		/// Rebuilds foot pedal settings from scratch and replaces the stored ones. Only pedals with
		/// both DeviceId and ButtonId are kept, and their Action may be null.
		/// </summary>
		private static void SaveFootPedalSettings(OptionsViewModel options, PreferencesSubsystem preferencesSubsystem)
		{
			FootPedalSettingsViewModel footPedalSettingsViewModel = options.FootPedalSettings;
			FootPedalSettings newFootPedalSettings = new FootPedalSettings();
			List<FootPedalDeviceButtonMapping> newFootPedalDeviceButtonMappings = newFootPedalSettings.DeviceButtonMappings;
			foreach(FootPedalOperationViewModel operationViewModel in footPedalSettingsViewModel.Pedals
					   .Where(i => i.DeviceId != null && i.ButtonId != null))
			{
				FootPedalAction? action = operationViewModel.SelectedChoice;
				string deviceId = operationViewModel.DeviceId;
				string buttonId = operationViewModel.ButtonId;

				newFootPedalDeviceButtonMappings.Add(new FootPedalDeviceButtonMapping
				{
					DeviceId = deviceId,
					ButtonId = buttonId,
					Action = action,
				});
			}

			preferencesSubsystem.FootPedalSettings = newFootPedalSettings;
		}

		/// <summary>
		/// Merges mappings: whatever AddMicrophoneSettings adds for SpeechMike and RecMic comes
		/// first, then stored mappings are appended when no new mapping has the same type and
		/// device. For example, new SpeechMike B plus stored RecMic A keeps both. Matches are
		/// checked against the growing list, so only the first stored mapping for a type and device
		/// pair is carried over.
		/// </summary>
		private static void SaveMicrophoneSettings(OptionsViewModel options, PreferencesSubsystem preferencesSubsystem)
		{
			MicrophoneSettingsViewModel speechMikeSettings = options.SpeechMikeSettings;
			MicrophoneSettingsViewModel recMicSettings = options.RecMicSettings;

			MicrophoneSettings newMicrophoneSettings = new MicrophoneSettings();
			List<MicrophoneDeviceButtonMapping> newButtonMappings = newMicrophoneSettings.DeviceButtonMappings;

			AddMicrophoneSettings(speechMikeSettings, MicrophoneType.SpeechMike, newButtonMappings);
			AddMicrophoneSettings(recMicSettings, MicrophoneType.RecMic, newButtonMappings);

			List<MicrophoneDeviceButtonMapping> mappingsInMemory = preferencesSubsystem.MicrophoneSettings?.DeviceButtonMappings;
			if(mappingsInMemory != null)
			{
				foreach(MicrophoneDeviceButtonMapping mapping in mappingsInMemory)
				{
					if(!newButtonMappings.Any(i => i.MicrophoneType == mapping.MicrophoneType && i.DeviceId == mapping.DeviceId))
					{
						newButtonMappings.Add(mapping);
					}
				}
			}


			preferencesSubsystem.MicrophoneSettings = newMicrophoneSettings;
		}


		/// <summary>
		/// The user name and client code are passed with the URL to UriExtensions.TryValidateUrl
		/// along with allowedUriProtocol. The validated URI is opened with Process.Start. An
		/// invalid URL is thrown and caught by this method's own catch, so the user sees
		/// OnOpenWebsiteFailed.
		/// </summary>
		private void OnOpenInQuiry(string url, UserSessionViewModel userSession)
		{
			traceSource.TraceEvent(TraceEventType.Start, 0, "OnOpenInQuiry, url: " + url);
			try
			{
				Dictionary<string, string> propertyNameToItsValue = new Dictionary<string, string>
				{
					{ "FormUserName", userSession.UserName},
					{ "FormClientName", userSession.ClientCode}
				};

				if(UriExtensions.TryValidateUrl(url, propertyNameToItsValue, allowedUriProtocol, out Uri validUri))
				{
					analyticsSubsystem.TrackEvent(AnalyticsEvents.Action, AnalyticsPropertyKeys.CommandAction, AnalyticsLabels.OpenWeb);

					// open in default browser .
					Process.Start(validUri.ToString());
				}
				else
				{
					throw new InvalidOperationException("Invalid URL");
				}
			}
			catch(Exception ex)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, $"An error occurred while opening the website: {ex}");
				analyticsSubsystem.TrackException(ex);
				OnOpenWebsiteFailed();
			}
			finally
			{
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}
		}

		/// <summary>
		/// Returns silently when there is no window. Current grid settings are stored before the
		/// columns are cleared, so the rebuild keeps the user's layout, which is restored at the
		/// end.
		/// </summary>
		private void BuildDictationLogGrid()
		{
			var dictationLog = homeWindow?.dictationLogControl;
			if(dictationLog == null) { return; }

			// Empty existing grid
			if(dictationLog.dataGrid.Columns.Count > 0)
			{
				dictationLog.StoreDataGridSettings(preferences.DictationLogGridSettings);
			}
			dictationLog.dataGrid.Columns.Clear();


			var colList = new List<DictationLogColumn>()
			{
				new DictationLogColumn("Client", "Client.Name", false),
				new DictationLogColumn("Dictator", "User.Name.DisplayName", false),
				new DictationLogColumn("DocumentType", "DocumentType.Name", false),
				new DictationLogColumn("Location", "Location.Name", false),
				new DictationLogColumn("DateDictated", "DateDictated", false),
				new DictationLogColumn("DateSent", "DateSent", false),
				new DictationLogColumn("ReceiptCode", "ReceiptCode", false),
				new DictationLogColumn("DictationStatus", "DictationStatus", false),
				new DictationLogColumn("TranscriptionID", "TranscriptionID", false),
				new DictationLogColumn("PatientCode", "PatientCode", true),
				new DictationLogColumn("PatientFullName", "PatientFullName", true),
				new DictationLogColumn("AccountNumber", "AccountNumber", true),
				new DictationLogColumn("OrderNumber", "OrderNumber", true),
			};

			var userSession = homeControllerViewModel.DictationLog.UserSession;
			Solridex.InSync.Subsystems.Database.Entities.Labels clientLabels;
			if(userSession != null)
			{
				// With a signed-in user, missing client labels throw. With no session,
				// clientLabels is null and GetClientLabel falls back to default headers.
				if(!databaseSubsystem.TryGetLabelsForClient(databaseSubsystem.GetClient(userSession).Id, out clientLabels))
				{
					throw new InvalidOperationException("Unable to get labels for client");
				}
			}
			else
			{
				clientLabels = null;
			}

			var displayDetails = homeControllerViewModel.DictationLog.DisplayDetailedInformation == true;

			foreach(var c in colList)
			{
				DataGridTextColumn newColumn = new DataGridTextColumn();
				newColumn.Binding = new Binding(c.ColumnBinding);
				// Applied to every column. For DateTime values, "g" gives short date and short
				// time.
				newColumn.Binding.StringFormat = "{0:g}";
				newColumn.Header = GetClientLabel(c.Id, clientLabels);
				newColumn.IsReadOnly = true;
				// Only the column whose Id equals the stored SortColumnId shows a sort direction.
				if(c.Id == preferences.DictationLogGridSettings.SortColumnId)
				{
					newColumn.SortDirection = preferences.DictationLogGridSettings.IsSortDescending ? ListSortDirection.Descending : ListSortDirection.Ascending;
				}

				// Example: PatientCode is a PHI column, so with DisplayDetailedInformation false
				// it is Collapsed, while Client stays Visible.
				newColumn.Visibility = (!c.IsPHIColumn || displayDetails) ? Visibility.Visible : Visibility.Collapsed;
				Tag.SetText(newColumn, c.Id);

				dictationLog.dataGrid.Columns.Add(newColumn);
			}

			// Restore user's column order
			dictationLog.RestoreDataGridSettings(preferences.DictationLogGridSettings);
		}

		/// <summary>
		/// Four patient and order columns take the client's label when labels and the property are
		/// non-null, and otherwise a default, such as "ID" for PatientCode. Unknown ids get an
		/// empty header.
		/// </summary>
		private string GetClientLabel(string columnId, Solridex.InSync.Subsystems.Database.Entities.Labels clientLabels)
		{
			switch(columnId)
			{
				case "AccountNumber":
					return clientLabels?.AccountNumber ?? "Account Number";
				case "Client":
					return "Client";
				case "DateDictated":
					return "Date Dictated";
				case "DateSent":
					return "Date Sent";
				case "DictationStatus":
					return "Dictation Status";
				case "Dictator":
					return "Dictator";
				case "DocumentType":
					return "Document Type";
				case "Location":
					return "Location";
				case "OrderNumber":
					return clientLabels?.OrderNumber ?? "Order";
				case "PatientFullName":
					return clientLabels?.PatientName ?? "Name";
				case "PatientCode":
					return clientLabels?.PatientId ?? "ID";
				case "ReceiptCode":
					return "Receipt Code";
				case "TranscriptionID":
					return "Transcription ID";
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Each audio callback does nothing when there is no recording view model. A successful
		/// load clears the error flag and leaves playback paused or stopped.
		/// </summary>
		void IAudioPlayerSubsystemListenerSink.OnAudioLoaded(WaveFile recordedFile, Subsystems.Operation.Operation operation)
		{
			var viewModel = recordingControllerViewModel;
			if(viewModel == null) { return; }

			viewModel.HasAudioError = false;
			viewModel.CurrentPlaybackMode = PlaybackMode.PauseOrStop;
		}

		/// <summary>
		/// Resets the drag flag, position and duration to zero as well as the playback mode and
		/// error flag.
		/// </summary>
		void IAudioPlayerSubsystemListenerSink.OnAudioUnloaded(Subsystems.Operation.Operation operation)
		{
			var viewModel = recordingControllerViewModel;
			if(viewModel == null) { return; }

			viewModel.HasAudioError = false;
			viewModel.DragStarted = false;
			viewModel.CurrentPlaybackMode = PlaybackMode.PauseOrStop;
			viewModel.RecordingPosition = TimeSpan.Zero;
			viewModel.RecordingDuration = TimeSpan.Zero;
		}

		void IAudioPlayerSubsystemListenerSink.OnDurationsChanged(TimeSpan recordingPosition, TimeSpan recordingDuration)
		{
			var viewModel = recordingControllerViewModel;
			if(viewModel == null) { return; }
			// Player updates are skipped while DragStarted is true, so values set during a drag
			// are not overwritten.
			if(viewModel.DragStarted == true)
			{
				return;
			}

			viewModel.RecordingPosition = recordingPosition;
			viewModel.RecordingDuration = recordingDuration;
		}

		void IAudioPlayerSubsystemListenerSink.OnEndReached()
		{
			// nothing yet
		}

		void IAudioPlayerSubsystemListenerSink.OnAudioLoadFailed(WaveFile recordedFile, Subsystems.Operation.Operation operation)
		{
			var viewModel = recordingControllerViewModel;
			if(viewModel == null) { return; }

			// Marks the error and resets playback so the view model is not left in a playing mode.
			viewModel.HasAudioError = true;
			viewModel.CurrentPlaybackMode = PlaybackMode.PauseOrStop;
		}

		void IAudioPlayerSubsystemListenerSink.OnAudioProgressFailed()
		{
		}

		void IAudioPlayerSubsystemListenerSink.OnFastForward()
		{
			// nothing yet
		}

		#endregion Methods

		#endregion Home Window
	}
}
