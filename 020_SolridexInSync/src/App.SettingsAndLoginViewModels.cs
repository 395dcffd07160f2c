/*
 * Builds and wires the view models behind the account page, the schedule and recording settings
 * dialogs, region selection and the login screens. Most builders create a view model, attach
 * commands through CommandFactory to a Source or to conditions derived from its properties, fill
 * the source with that same instance and return it. Local functions capture the view model and
 * start-up values of their builder, so later commands act on the instance the caller shows. The
 * login path runs from the select-credentials commands into LoginAsync, and
 * ProcessManualLoginAsync drives a web login page inside the login window and turns its result
 * into a login result or a message. CreateSelectCredentialsViewModel also stores its view models
 * and token in fields that later login and removal calls read.
 */
using Solridex.DataFlow;
using Solridex.Encryption;
using Solridex.InSync.Common;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.DeviceManagement;
using Solridex.InSync.Subsystems.Versions;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Authentication;
using Solridex.InSync.Windows.Authentication.ViewModels;
using Solridex.InSync.Windows.Recording.ViewModels;
using Solridex.InSync.Windows.Regions;
using Solridex.InSync.Windows.Regions.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Solridex.InSync
{
	using Solridex.InSync.Subsystems.FootPedals;
	using Solridex.InSync.Subsystems.Home;
	using Solridex.InSync.Subsystems.Job;
	using Solridex.InSync.Subsystems.Network;
	using Solridex.InSync.Subsystems.Operation;
	using Solridex.InSync.Subsystems.PACS;
	using Solridex.InSync.Subsystems.Preferences;
	using Solridex.InSync.Subsystems.Session;
	using Solridex.InSync.Subsystems.SystemTrayManagement;
	using Solridex.InSync.Subsystems.Tickets;
	using Solridex.InSync.Subsystems.UploadManagement;
	using Solridex.InSync.Subsystems.WindowsHook;
	using Solridex.InSync.Windows.Home.Sinks;
	using Solridex.InSync.Windows.Home.ViewModels;

	public partial class App : Application,
		IHomeControllerSink,
		IAudioPlayerSubsystemListenerSink,
		IOperationSubsystemSink,
		ISessionListenerSink,
		IJobSubsystemListener,
		IUploadListenerSink,
		IArchiveManagementSink,
		IUploadManagementSink,
		IPreferencesListenerSink,
		IDeviceManagementSink,
		ISystemTrayManagementSink,
		IVersionSubsystemSink,
		IPreferencesSink,
		ITicketSubsystemSink,
		IPACSSubsystemListenerSink,
		INetworkSubsystemListener,
		IWindowsHookSink,
		IFootPedalSubsystemSink,
		ICacheManagementSink,
		Solridex.InSync.Subsystems.MicrophoneManagement.IMicrophoneManagementSubsystemListenerSink
	{
		/// <summary>
		/// Fills the account page from the local database and the e-mail verification service. A
		/// null view model is ignored, and with no session only HasChanged is reset. If any of the
		/// three lookups fails, InvalidOperationException is thrown before Id or Email is assigned,
		/// and HasChanged is left as it was.
		/// </summary>
		private async Task PopulateMyAccountInformationAsync(MyAccountInformationViewModel myAccountInformation)
		{
			if (myAccountInformation == null)
				return;

			var userSession = myAccountInformation.UserSession;
			if (userSession != null)
			{
				// Cleared before the lookups, so the flag is false even when a lookup throws.
				myAccountInformation.IsEmailNotVerified = false;

				if (!databaseSubsystem.TryGetUser(userSession.UserId, out var userEntity))
					throw new InvalidOperationException("Failed to populate account information.");

				// The contact info and login are looked up by the user entity's Id, not by the
				// session's UserId.
				if (!databaseSubsystem.TryGetContactInfoForUser(userEntity.Id, out var contactInfo))
					throw new InvalidOperationException("Failed to populate account information.");

				if (!databaseSubsystem.TryGetLogin(userEntity.Id, out var login))
					throw new InvalidOperationException("Failed to populate account information.");

				// A fill for another user than the page showed is the first after a sign-in.
				var isNewUser = myAccountInformation.Id != contactInfo.Id;
				myAccountInformation.Id = contactInfo.Id;
				myAccountInformation.Email = contactInfo.Email;
				// The status is fetched with the session token and the login's verification URL;
				// CancellationToken.None means this call is not cancelled.
				myAccountInformation.EmailVerificationStatus = await serviceProxy.GetEmailVerificationAsync(userSession.SessionToken, login.EmailVerificationURL, CancellationToken.None);
				var optionVM = homeControllerViewModel.Options.OptionsList.FirstOrDefault(o => o.Value == OptionTypes.MyAccountInformation);
				// Only the exact string "Unverified" sets the flag; any other status, including
				// null, clears it.
				if(myAccountInformation.EmailVerificationStatus == "Unverified")
				{
					myAccountInformation.IsEmailNotVerified = true;
				}
				else
				{
					myAccountInformation.IsEmailNotVerified = false;
				}

				// After a sign-in, a missing e-mail is asked for and an unverified one is pointed
				// out; the update window closes once the update is done.
				if (isNewUser && string.IsNullOrEmpty(myAccountInformation.Email))
				{
					// Cleared before the dialog opens, so a true value left over from an earlier
					// use is not taken as the update being finished.
					myAccountInformation.IsDone = false;
					await new Windows.Home.UpdateEmailWindow { MyAccountInformationViewModel = myAccountInformation, Owner = homeWindow }.ShowDialogAsync(myAccountInformation, CancellationToken.None);
				}
				else if (isNewUser && myAccountInformation.IsEmailNotVerified == true)
				{
					await homeControllerViewModel.DoUnverifiedEmailNotificationAsync(myAccountInformation);
				}
			}

			// Reset only after the loaded values were assigned, so filling the page does not
			// itself leave it marked as changed.
			myAccountInformation.HasChanged = false;
		}
		/// <summary>
		/// Builds the schedule settings dialog from stored preferences: one filter per resource
		/// available to the user, four dictation status filters, four sort orders and the
		/// hidden-appointment flag. Apply writes no preferences here. It only sets HasApplied and
		/// IsDone, so the caller can tell that the dialog ended with Apply.
		/// </summary>
		private ScheduleSettingsViewModel CreateScheduleSettingsViewModel(UserSessionViewModel userSession, Operation operation)
		{
			// With no user or no resources, the resource filter list stays empty.
			var userSchedules = userSession.User?.AvailableResources;

			var scheduleResources = new ObservableCollection<SelectableOptionViewModel<ScheduleResourceViewModel>>();
			if (userSchedules != null)
			{
				foreach (var sr in userSchedules)
				{
					// A resource with no stored value gets false as its third argument.
					var hideResource = preferences.GetScheduleResource(sr.Id);
					scheduleResources.Add(new SelectableOptionViewModel<ScheduleResourceViewModel>(sr, sr.Name, hideResource.GetValueOrDefault()));
				}
			}

			// Each status defaults to true when no preference is stored for it.
			var dictationStatusTypes = new ObservableCollection<SelectableOptionViewModel<DictationStatusTypes>>
			{
				new SelectableOptionViewModel<DictationStatusTypes>(DictationStatusTypes.Server, "Dictations on other device", (preferences.GetScheduleDictationStatusType(DictationStatusTypes.Server) ?? true)),
				new SelectableOptionViewModel<DictationStatusTypes>(DictationStatusTypes.Uploading, "Dictation uploading", (preferences.GetScheduleDictationStatusType(DictationStatusTypes.Uploading) ?? true)),
				new SelectableOptionViewModel<DictationStatusTypes>(DictationStatusTypes.Uploaded, "Dictation complete", (preferences.GetScheduleDictationStatusType(DictationStatusTypes.Uploaded) ?? true)),
				new SelectableOptionViewModel<DictationStatusTypes>(DictationStatusTypes.Transcribed, "Transcribed", (preferences.GetScheduleDictationStatusType(DictationStatusTypes.Transcribed) ?? true))
			};

			var scheduleSortTypes = new ObservableCollection<SelectableOptionViewModel<ScheduleSort>>
			{
				new SelectableOptionViewModel<ScheduleSort>(ScheduleSort.PatientName_FirstName, ScheduleSortExtensions.ToDisplayText(ScheduleSort.PatientName_FirstName)),
				new SelectableOptionViewModel<ScheduleSort>(ScheduleSort.PatientName_LastName, ScheduleSortExtensions.ToDisplayText(ScheduleSort.PatientName_LastName)),
				new SelectableOptionViewModel<ScheduleSort>(ScheduleSort.PatientName_FullName, ScheduleSortExtensions.ToDisplayText(ScheduleSort.PatientName_FullName)),
				new SelectableOptionViewModel<ScheduleSort>(ScheduleSort.StartTime, ScheduleSortExtensions.ToDisplayText(ScheduleSort.StartTime))
			};

			// If the stored sort is not one of these four, SelectedScheduleSort starts as null.
			var selectedScheduleSort = scheduleSortTypes.FirstOrDefault(x => x.Value == preferences.CurrentScheduleSort);

			var vm = new ScheduleSettingsViewModel
			{
				ScheduleResourceFilters = scheduleResources,
				DictationStatusTypeFilters = dictationStatusTypes,
				ScheduleSortList = scheduleSortTypes,
				SelectedScheduleSort = selectedScheduleSort,
				ShowHiddenAppointments = preferences.ShowHiddenAppointments
			};

			// Both commands are built on this source before Fill below supplies vm.
			var source = new Source<ScheduleSettingsViewModel>();
			vm.ApplyScheduleSettings = CommandFactory.Create(source,
				(ScheduleSettingsViewModel viewModel) =>
				{
					traceSource.TraceEvent(TraceEventType.Start, 0, "OnApplyScheduleSettings");

					try
					{
						// HasApplied is set before IsDone, so anything reacting to IsDone already
						// sees HasApplied as true.
						vm.HasApplied = true;
						vm.IsDone = true;
					}
					catch (Exception ex)
					{
						traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while updating recording settings: {0}", ex);
						analyticsSubsystem.TrackException(ex);
						DisplayMessage("An error occurred while updating schedule settings.", "Update Error", MessageBoxImage.Error);
					}
					finally
					{
						traceSource.TraceEvent(TraceEventType.Stop, 0);
					}
				});

			vm.CancelScheduleSettings = CommandFactory.Create(source,
					(ScheduleSettingsViewModel viewModel) =>
					{
						// Cancel only ends the dialog and leaves HasApplied unchanged.
						vm.IsDone = true;
					});

			source.Fill(vm);

			return vm;
		}

		/// <summary>
		/// Builds the recording settings dialog on the stored recording preferences. Apply saves
		/// the edited preferences and closes the recordingSettingsWindow field. Cancel replaces the
		/// edits with the stored preferences and closes the same window. If either step throws, the
		/// error is traced and reported, and the window stays open.
		/// </summary>
		private RecordingSettingsViewModel CreateRecordingSettingsViewModel()
		{
			var vm = new RecordingSettingsViewModel
			{
				RecordingPreferences = preferences.GetRecordingPreferences()
			};

			Action<RecordingSettingsViewModel> applyRecordingSettings = recordingSettings =>
			{
				traceSource.TraceEvent(TraceEventType.Start, 0, "OnApplySettings");

				try
				{
					// IsApplied is set before saving, so it stays true even if
					// SetRecordingPreferences throws and the window stays open.
					recordingSettings.IsApplied = true;
					preferences.SetRecordingPreferences(recordingSettings.RecordingPreferences);
					recordingSettingsWindow.Close();
				}
				catch (Exception ex)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0, $"An error occurred while updating recording settings: {ex}");
					analyticsSubsystem.TrackException(ex);
					DisplayMessage("An error occurred while updating recording settings.", "Update Error", MessageBoxImage.Error);
				}
				finally
				{
					traceSource.TraceEvent(TraceEventType.Stop, 0);
				}
			};

			Action<RecordingSettingsViewModel> cancelRecordingSettings = recordingSettings =>
			{
				traceSource.TraceEvent(TraceEventType.Start, 0, "cancelRecordingSettings");

				try
				{
					// Reassigned from storage so that the edits made in the window are not kept on
					// the view model.
					recordingSettings.RecordingPreferences = preferences.GetRecordingPreferences();
					recordingSettingsWindow.Close();
				}
				catch (Exception ex)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0, $"An error occurred while updating recording settings: {ex}");
					analyticsSubsystem.TrackException(ex);
					DisplayMessage("An error occurred while updating recording settings.", "Update Error", MessageBoxImage.Error);
				}
				finally
				{
					traceSource.TraceEvent(TraceEventType.Stop, 0);
				}
			};

			// Each command calls its lambda with the vm captured here.
			vm.ApplySettings = new ActionCommand(() => applyRecordingSettings(vm));
			vm.CancelSettings = new ActionCommand(() => cancelRecordingSettings(vm));

			vm.DisplaySoundSettings = new ActionCommand(OnDisplaySoundSettings);

			// The reset commands read vm.RecordingPreferences when they run, so they use the
			// object that a cancel may have put in its place.
			vm.ResetAudioCues = new ActionCommand(() => OnResetAudioCues(vm.RecordingPreferences));

			vm.ResetHotKeys = new ActionCommand(() => OnResetHotKeys(vm.RecordingPreferences));

			return vm;
		}

		/// <summary>
		/// Builds the region picker around the server that is current when it opens. Select
		/// persists the choice, Cancel falls back to the opening server, and Show hidden rebuilds
		/// the list and enables Add. Add opens a separate dialog and selects the region it creates.
		/// </summary>
		private SelectRegionViewModel CreateSelectRegionViewModel(CancellationToken cancellationToken)
		{
			var initialServer = connectionSettingsSubsystem.CurrentServer;
			var source = new Source<SelectRegionViewModel>();
			// The Select command receives the selected ServerViewModel, taken from the Server
			// property when it is not null.
			var selectedServerChanged = source.PropertyNotNull(nameof(SelectRegionViewModel.Server), (SelectRegionViewModel i) => i.Server);
			var addAllowedHasValue = source.PropertyHasValue(nameof(SelectRegionViewModel.IsAddAllowed), (SelectRegionViewModel i) => (bool?)i.IsAddAllowed, true);
			var selectRegionViewModel = new SelectRegionViewModel
			{
				Servers = ViewModelFactory.Create(connectionSettingsSubsystem.Servers, initialServer?.Id),
				IsAddAllowed = false
			};

			// With no current server, or one missing from the list, Server starts as null.
			selectRegionViewModel.Server = selectRegionViewModel.Servers.FirstOrDefault(i => i.Id == initialServer?.Id);
			selectRegionViewModel.CancelCommand = CommandFactory.Create(source, OnCancelSelectServer);
			selectRegionViewModel.SelectCommand = CommandFactory.Create(selectedServerChanged, OnSelectServer);
			selectRegionViewModel.ShowHiddenOptionsCommand = CommandFactory.Create(source, OnShowHiddenServerOptions);
			selectRegionViewModel.AddCommand = CommandFactory.Create(addAllowedHasValue, OnAddServer);
			source.Fill(selectRegionViewModel);
			return selectRegionViewModel;

			void OnCancelSelectServer(SelectRegionViewModel viewModel)
			{
				// True only if a server was current on opening, it had an Id and it is still in
				// the list.
				viewModel.IsServerSelected = initialServer?.Id != null && viewModel.Servers.Any(i => i.Id == initialServer.Id);
				// The dialog ends with the server that was current on opening, or with none.
				viewModel.Server = viewModel.IsServerSelected ? viewModel.Servers.First(i => i.Id == initialServer.Id) : null;
				viewModel.IsDone = true;
			}

			async void OnSelectServer(ServerViewModel viewModel)
			{
				// Persists the choice, then disables Add again and ends the dialog.
				await connectionSettingsSubsystem.SaveSettingsForServerChangeAsync(viewModel.Id);
				selectRegionViewModel.IsAddAllowed = false;
				selectRegionViewModel.IsServerSelected = true;
				selectRegionViewModel.IsDone = true;
			}

			void OnShowHiddenServerOptions(SelectRegionViewModel viewModel)
			{
				// The list is rebuilt with string.Empty as the selected Id. This replaces the
				// instances that were bound before.
				viewModel.Servers = ViewModelFactory.Create(connectionSettingsSubsystem.Servers, string.Empty);

				// Server is re-pointed to the matching new instance by Id, because the old one
				// belongs to the replaced list; if none matches it becomes null.
				if (viewModel.Server is not null)
					viewModel.Server = viewModel.Servers.FirstOrDefault(i => i.Id == viewModel.Server.Id);

				// Add stays disabled from construction until this runs, and OnSelectServer turns
				// it off again.
				viewModel.IsAddAllowed = true;
			}

			async void OnAddServer(bool isAddAllowed)
			{
				selectRegionViewModel.AddRegionViewModel = CreateAddRegionViewModel();
				// The region is chosen with no login window open, so the add form is a dialog of
				// its own; an added region is listed and selected.
				var server = await AskToAddRegionAsync(selectRegionViewModel.AddRegionViewModel, cancellationToken);
				// A null result leaves the list and selection as they were.
				if (server != null)
				{
					// The list is rebuilt so that it contains the new server, then Server is set
					// to the instance with that Id.
					selectRegionViewModel.Servers = ViewModelFactory.Create(connectionSettingsSubsystem.Servers, server.Id);
					selectRegionViewModel.Server = selectRegionViewModel.Servers.FirstOrDefault(i => i.Id == server.Id);
				}
			}
		}

		/// <summary>
		/// Builds the add-region form. Add is enabled only when Id and Name are non-empty and
		/// Address parses as an absolute URI, which is passed on as a Uri. For example, a bare host
		/// name with no scheme fails the absolute check, so Add stays unavailable.
		/// </summary>
		private AddRegionViewModel CreateAddRegionViewModel()
		{
			var source = new Source<AddRegionViewModel>();
			var idNotNullOrEmpty = source.PropertyNotNull(nameof(AddRegionViewModel.Id), (AddRegionViewModel i) => i.Id).IsNotNullOrEmpty();
			var nameNotNullOrEmpty = source.PropertyNotNull(nameof(AddRegionViewModel.Name), (AddRegionViewModel i) => i.Name).IsNotNullOrEmpty();
			var addressUri = source.PropertyNotNull(nameof(AddRegionViewModel.Address), (AddRegionViewModel i) => i.Address)
				.IsNotNullOrEmpty()
				.Filter(i => Uri.TryCreate(i, UriKind.Absolute, out _))
				.Select(i => new Uri(i));

			var addRegionViewModel = new AddRegionViewModel();
			addRegionViewModel.CancelCommand = CommandFactory.Create(source, OnCancelAddServerViewModel);
			addRegionViewModel.AddCommand = CommandFactory.Create(idNotNullOrEmpty, nameNotNullOrEmpty, addressUri, OnAddServer);
			source.Fill(addRegionViewModel);
			return addRegionViewModel;

			void OnCancelAddServerViewModel(AddRegionViewModel viewModel)
			{
				viewModel.IsDone = true;
			}

			async void OnAddServer(string id, string name, Uri address)
			{
				// If saving throws, a message is shown and IsDone is not set, so the form stays
				// open for correction.
				try
				{
					// A new region is hidden and sorts last, as the regions of the settings file.
					var server = new Subsystems.Connections.Entities.Server { Id = id, Name = name, Address = address, SortPriority = int.MaxValue, IsHidden = true };
					await connectionSettingsSubsystem.UpdateServerAsync(server);
					// Server is set before IsDone, so whoever waits on IsDone can read the added
					// server.
					addRegionViewModel.Server = ViewModelFactory.Create(server);
					addRegionViewModel.IsDone = true;
				}
				catch (Exception exception)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(OnAddServer)}: {exception}");
					DisplayMessage("Region is not valid. Please try again.", "Add Region Failed", MessageBoxImage.Error);
				}
			}
		}

		/// <summary>
		/// Builds the web login view model. Its cancel command ends only the login that owns the
		/// given token source.
		/// </summary>
		private WebLoginViewModel CreateWebLoginViewModel(CancellationTokenSource loginCancellationTokenSource)
		{
			var webLoginViewModel = new WebLoginViewModel
			{
				ApplicationId = INSYNC_MESSAGE_APPLICATIONID
			};

			webLoginViewModel.CancelCommand = new ActionCommand(OnCancelSelectCredentials);

			return webLoginViewModel;

			void OnCancelSelectCredentials()
			{
				// DidCancel is set first, so the login tells this cancel from a failure. This
				// cancels only the linked login source, not the application token it was created
				// from.
				webLoginViewModel.DidCancel = true;
				loginCancellationTokenSource.Cancel();
			}
		}

		/// <summary>
		/// Runs one interactive login: it marks the credentials view model as logging in, opens the
		/// web login page in the login window, runs the OAuth flow and maps its result. The return
		/// is a login result on success, or null on cancel, failure or exception. Each failure path
		/// except a cancelled result shows a message.
		/// </summary>
		private async Task<LoginResultViewModel?> ProcessManualLoginAsync(SelectCredentialsViewModel selectCredentialsViewModel, LoginCredentialsViewModel loginCredentialsViewModel, CancellationToken appCancellationToken)
		{
			traceSource.TraceEvent(TraceEventType.Start, 0, nameof(ProcessManualLoginAsync));

			try
			{
				// While this is true, the isNotLoggingIn condition disables every command on the
				// credentials screen.
				selectCredentialsViewModel.IsLoggingIn = true;

				// The linked source is cancelled either by the application token or by the page's
				// cancel command, which gets this source.
				var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(appCancellationToken);
				var loginCancellationToken = linkedTokenSource.Token;
				var webLoginViewModel = CreateWebLoginViewModel(linkedTokenSource);
				var webLoginPage = new WebLoginPage { WebLoginViewModel = webLoginViewModel };
				await loginWindow.NavigateAsync(webLoginPage, loginCancellationToken);

				// A cancel during navigation throws here, and the catch below traces it and shows
				// the login failed message.
				loginCancellationToken.ThrowIfCancellationRequested();

				var oauthLoginResult = await ProcessOAuthLoginAsync(webLoginViewModel, loginCredentialsViewModel, webLoginPage, loginCancellationToken);
				LoginResultViewModel? loginResult = null;
				switch (oauthLoginResult)
				{
					case AuthenticationResult<LoginResultViewModel>.Success success:
						loginResult = success.Data;
						break;
					// A cancelled login shows no message and returns null.
					case AuthenticationResult<LoginResultViewModel>.Canceled _:
						break;
					case AuthenticationResult<LoginResultViewModel>.Failure failure:
						DisplayMessage(failure.ErrorMessage, "Login Failed", MessageBoxImage.Error);
						break;
					// Any other result type is treated as a failure with a general message.
					default:
						DisplayMessage("Unable to login. Please try again.", "Login Failed", MessageBoxImage.Error);
						break;
				}

				// CancellationToken.None is used so that going back off the web page still runs
				// after the login token was cancelled.
				await loginWindow.BackAsync(CancellationToken.None);

				return loginResult;
			}
			catch (Exception ex)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(this.ProcessManualLoginAsync)}: {ex}");
				DisplayMessage("Unable to login. Please try again.", "Login Failed", MessageBoxImage.Error);
			}
			finally
			{
				// Runs on every path, so the login commands are enabled again even after an
				// exception.
				selectCredentialsViewModel.IsLoggingIn = false;
				traceSource.TraceEvent(TraceEventType.Stop, 0);
			}

			return null;
		}

		/// <summary>
		/// Builds the credentials screen from the remembered logins, turning each one into a row
		/// view model with the authentication crypto provider and the cache manager. The login and
		/// remove commands delegate to LoginAsync and RemoveCredentialsAsync.
		/// </summary>
		private SelectCredentialsViewModel CreateSelectCredentialsViewModel(LoginViewModel loginViewModel, CancellationToken appCancellationToken)
		{
			var cachedCredentials = preferences.GetRememberedLogins();
			var loginCredentialsViewModels = ViewModelFactory.Create(cachedCredentials, authenticationEncryption, cacheManagement, (Login item, CryptoProvider crypto, CacheManagementSubsystem cache) => ViewModelFactory.Create(item, crypto, cache));
			var selectCredentialsViewModel = new SelectCredentialsViewModel
			{
				Version = Version,
				LoginCredentials = new ObservableCollection<LoginCredentialsViewModel>(loginCredentialsViewModels),
			};
			var source = new Source<SelectCredentialsViewModel>();
			// Every command below depends on this condition, so none of them can start while
			// IsLoggingIn is true.
			var isNotLoggingIn = source.PropertyEquals(nameof(SelectCredentialsViewModel.IsLoggingIn), i => i.IsLoggingIn, false);
			var selectedLoginCredentials = source.PropertyNotNull(nameof(SelectCredentialsViewModel.SelectedLoginCredentials), i => i.SelectedLoginCredentials);
			selectCredentialsViewModel.LoginCommand = CommandFactory.Create(isNotLoggingIn, OnManualLogin);
			selectCredentialsViewModel.LoginWithRowCredentialsCommand = CommandFactory.Create(isNotLoggingIn, OnLoginWithRowCredentials);
			selectCredentialsViewModel.LoginWithSelectedCredentialsCommand = CommandFactory.Create(isNotLoggingIn, selectedLoginCredentials, OnLoginWithRowCredentials);
			selectCredentialsViewModel.RemoveLoginCredentialsCommand = CommandFactory.Create(isNotLoggingIn, OnRemoveLoginCredentials);
			source.Fill(selectCredentialsViewModel);
			// LoginAsync and RemoveCredentialsAsync (App.Credentials.cs) work on the login window's view
			// models and token.
			this.selectCredentialsViewModel = selectCredentialsViewModel;
			this.loginViewModel = loginViewModel;
			this.appCancellationToken = appCancellationToken;
			return selectCredentialsViewModel;

			// A new login, with no remembered credentials.
			async void OnManualLogin(bool isNotLoggingIn)
			{
				await LoginAsync(null);
			}

			// The row command passes the row's credentials as its parameter first; the selected
			// credentials command passes the selected credentials second.
			async void OnLoginWithRowCredentials<TFirst, TSecond>(TFirst first, TSecond second)
			{
				// For the row command the second argument is not a LoginCredentialsViewModel, so
				// the first is used; for the selected command the second is used. A null result
				// starts a login with no remembered credentials.
				await LoginAsync(second as LoginCredentialsViewModel ?? first as LoginCredentialsViewModel);
			}

			async void OnRemoveLoginCredentials(object parameter, bool isNotLoggingIn)
			{
				// A parameter that is not a LoginCredentialsViewModel is passed on as null.
				await RemoveCredentialsAsync(parameter as LoginCredentialsViewModel);
			}
		}
	}
}
