/*
 * Builds the view models behind the app's prompts and dialogs: choosing how to save credentials,
 * changing a password, the prompts raised while downloading device dictations, and a microphone's
 * button layout. Most prompts report their outcome by setting flags on their own view model, such
 * as IsApplied, DownloadAction and IsDone, which the code that shows them can read afterwards.
 * Prompts with reactive behavior create a Source, attach property handlers or command conditions
 * to it, and only then call Fill with the view model. Microphone configuration combines the
 * device's default button configuration with the user's preferences to preselect a command for
 * each button.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using Solridex.DataFlow;
using Solridex.Encryption;
using Solridex.FootPedals;
using Solridex.InSync;
using Solridex.InSync.Common;
using Solridex.InSync.Microphones;
using Solridex.InSync.Properties;
using Solridex.InSync.Recording;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.Subsystems;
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
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Authentication.ViewModels;
using Solridex.InSync.Windows.DeviceDictation;
using Solridex.InSync.Windows.DeviceDictation.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Home.ViewModels;
using NAudio.CoreAudioApi.Interfaces;
using AppResources = Solridex.InSync.Properties.Resources;
using Application = System.Windows.Application;
using Color = System.Windows.Media.Color;
using Exception = System.Exception;
using MessageBox = System.Windows.MessageBox;
using Window = System.Windows.Window;

namespace Solridex.InSync
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, IArchiveManagementSink, ICacheManagementSink, IDeviceManagementSink, IAudioPlayerSubsystemListenerSink, IFootPedalSubsystemSink, IHomeControllerSink, IJobSubsystemListener, INetworkSubsystemListener, IOperationSubsystemSink, IPACSSubsystemListenerSink, IPreferencesListenerSink, ISessionListenerSink, IUploadListenerSink, IUploadManagementSink, IMicrophoneManagementSubsystemListenerSink, IPreferencesSink, ISystemTrayManagementSink, ITicketSubsystemSink, IVersionSubsystemSink, IWindowsHookSink
	{
		/// <summary>
		/// CanSaveCredentialsWithPassword is true only when both the user and the client settings
		/// allow it; a null settings object counts as not allowed, so user true with client null
		/// gives false.
		/// </summary>
		public SaveCredentialsViewModel CreateSaveCredentialsViewModel(UserSettingsViewModel userSettings, ClientSettingsViewModel clientSettings)
		{
			var canSaveCredentialsWithPassword = userSettings?.CanSaveInSyncPassword == true && clientSettings?.CanSaveInSyncPassword == true;

			var saveCredentialsViewModel = new SaveCredentialsViewModel {
				CanSaveCredentialsWithPassword = canSaveCredentialsWithPassword
			};

			// The two save commands differ only in the last argument passed to SelectSaveOption:
			// false here, true for the password variant below.
			saveCredentialsViewModel.SaveCredentialsCommand = new ActionCommand(() => this.SelectSaveOption(saveCredentialsViewModel, true, false));

			// This command is created even when CanSaveCredentialsWithPassword is false; only the
			// flag on the view model reflects the restriction.
			saveCredentialsViewModel.SaveCredentialsWithPasswordCommand = new ActionCommand(() => this.SelectSaveOption(saveCredentialsViewModel, true, true));

			// Cancel closes the dialog with both remember flags false, so callers save nothing.
			saveCredentialsViewModel.Cancel = new ActionCommand(() => this.SelectSaveOption(saveCredentialsViewModel, false, false));

			return saveCredentialsViewModel;
		}

		/// <summary>
		/// Builds the change-password dialog, whose ChangePassword command is enabled only while
		/// the view model's CanChangePassword is true.
		/// </summary>
		private ChangePasswordViewModel CreateChangePasswordViewModel(string username, string clientCode, ClientPasswordComplexitySettingsViewModel passwordRequirements, CancellationToken cancellationToken)
		{
			var viewModel = new ChangePasswordViewModel {
				UserName = username,
				Client = clientCode,
				PasswordRequirements = passwordRequirements
			};

			var source = new Source<ChangePasswordViewModel>();

			// The condition is built on the source before any view model exists; the Fill call
			// near the end attaches viewModel so the condition follows its CanChangePassword.
			var canChangePassword = source.PropertyEquals(i => i.CanChangePassword, true);

			// The command parameter i is not used; the request works on the captured viewModel and
			// the caller's cancellationToken.
			viewModel.ChangePassword = CommandFactory.Create(canChangePassword, i => {
				// The request runs on a worker task, so the view model's ErrorMessage is set off the
				// calling thread. Because the token is passed to Task.Run, a token cancelled before
				// the task starts means the delegate never runs and no message is shown.
				Task.Run(async delegate {

					// The task from Task.Run is not awaited, so executing the command returns at
					// once while the request keeps running.
					await this.DoChangePasswordAsync(viewModel, cancellationToken);

				}, cancellationToken);
			});

			// Cancelling reports that the password was not changed.
			viewModel.Cancel = new ActionCommand(() => this.DoCancel(viewModel));

			source.Fill(viewModel);

			return viewModel;
		}

		/// <summary>
		/// Opens a login for adding a user while dictations are downloading, taking the client from
		/// the download in progress.
		/// </summary>
		private async Task AddDownloadDictationUserAsync(DownloadDictationPromptViewModel downloadDictationPromptViewModel, Operation operation)
		{
			// A missing CurrentClient yields a null code, which leaves the login unrestricted and
			// ClientName null.
			var clientCode = downloadDictationPromptViewModel.DownloadProgress.CurrentClient?.Code;

			// The enum's zero value, meaning no options set.
			var loginOptions = default(LoginOptions);

			if (!string.IsNullOrWhiteSpace(clientCode)) {

				// The login is held to the download's client only when the download already has a
				// non-blank client code; otherwise any client is accepted.
				loginOptions |= LoginOptions.RequireSpecificClient;

			}

			// The client name is prefilled with the code, which may be null or blank.
			var credentialsViewModel = new LoginCredentialsViewModel { ClientName = clientCode };

			await this.LoginAsync(credentialsViewModel, loginOptions, operation);
		}

		/// <summary>
		/// Shared by the client, document type, location and user prompts. The caller picks the
		/// starting CanApply: the client and user prompts pass false until a selection is made,
		/// while document type and location pass true.
		/// </summary>
		private T CreateDownloadDictationPromptViewModel<T>(DownloadProgressViewModel downloadProgress, bool canApply) where T : DownloadDictationPromptViewModel, new()
		{
			var downloadDictationPromptViewModel = new T {
				UseDefaultValue = true,
				ApplyAll = true,
				IsApplied = false,
				DownloadProgress = downloadProgress,
				CanApply = canApply,
			};

			var source = new Source<DownloadDictationPromptViewModel>();

			// Apply is enabled or disabled through the source according to CanApply.
			var promptViewModelCanApply = source.PropertyHasValue(i => i.CanApply, true);

			source.Property(i => i.UseDefaultValue).Attach(value => { }, () => { });

			// The bypass argument is ignored; Apply always just closes the prompt as applied.
			downloadDictationPromptViewModel.Apply = CommandFactory.Create<bool>(promptViewModelCanApply, (bypass) => {
				// IsApplied is set before IsDone, so anything reacting to IsDone already reads the
				// final result.
				downloadDictationPromptViewModel.IsApplied = true;
				downloadDictationPromptViewModel.IsDone = true;
			});

			// Mirrors Apply, but records that nothing was applied.
			downloadDictationPromptViewModel.Cancel = new ActionCommand(() => {
				downloadDictationPromptViewModel.IsApplied = false;
				downloadDictationPromptViewModel.IsDone = true;
			});

			// AddUser runs as an asynchronous command registered with the operation subsystem
			// under the description "Add User"; the lambda forwards the view model and Operation
			// it receives to AddDownloadDictationUserAsync.
			downloadDictationPromptViewModel.AddUser = AsyncCommand.Create(source, async (_promptViewModel, _operation) => {
				await this.AddDownloadDictationUserAsync(_promptViewModel, _operation);
			}, new Operation { Description = "Add User" }, this.operationSubsystem);

			// Attach the view model to the source
			source.Fill(downloadDictationPromptViewModel);

			return downloadDictationPromptViewModel;
		}

		/// <summary>
		/// Apply stays disabled until a client is chosen: SelectedClient null sets CanApply false,
		/// any client sets it true.
		/// </summary>
		private PromptForClientViewModel CreatePromptForClientViewModel(DownloadProgressViewModel downloadProgress)
		{
			var promptViewModel = this.CreateDownloadDictationPromptViewModel<PromptForClientViewModel>(downloadProgress, false);

			// A second source typed to the derived class, separate from the one in the shared
			// factory; both attach to the same view model.
			var source = new Source<PromptForClientViewModel>();

			var clientProperty = source.Property(i => i.SelectedClient);

			// Clearing the selection disables Apply again, so a prompt cannot be applied with no
			// client.
			clientProperty.Attach(client => {
				promptViewModel.CanApply = client != null;
			}, () => { });

			source.Fill(promptViewModel);

			return promptViewModel;
		}

		/// <summary>
		/// Unlike the client and user prompts, this one can be applied immediately, with
		/// UseDefaultValue initially true.
		/// </summary>
		private PromptForDocumentTypeViewModel CreatePromptForDocumentTypeViewModel(DownloadProgressViewModel downloadProgress)
		{
			var promptViewModel = this.CreateDownloadDictationPromptViewModel<PromptForDocumentTypeViewModel>(downloadProgress, true);

			var source = new Source<PromptForDocumentTypeViewModel>();

			var documentTypeProperty = source.Property(i => i.SelectedDocumentType);
			var useDefaultValueProperty = source.Property(i => i.UseDefaultValue);

			documentTypeProperty.Attach(documentType => {

			}, () => { });

			useDefaultValueProperty.Attach(useDefaultValue => {

			}, () => { });

			source.Fill(promptViewModel);

			return promptViewModel;
		}

		/// <summary>
		/// Also applicable immediately with UseDefaultValue initially true, like the document type
		/// prompt.
		/// </summary>
		private PromptForLocationViewModel CreatePromptForLocationViewModel(DownloadProgressViewModel downloadProgress)
		{
			var promptViewModel = this.CreateDownloadDictationPromptViewModel<PromptForLocationViewModel>(downloadProgress, true);

			var source = new Source<PromptForLocationViewModel>();

			var locationProperty = source.Property(i => i.SelectedLocation);
			var useDefaultValueProperty = source.Property(i => i.UseDefaultValue);

			locationProperty.Attach(location => {

			}, () => { });

			useDefaultValueProperty.Attach(useDefaultValue => {

			}, () => { });

			source.Fill(promptViewModel);

			return promptViewModel;
		}

		/// <summary>
		/// Same gating as the client prompt: Apply is enabled only while SelectedUser is not null.
		/// </summary>
		private PromptForUserViewModel CreatePromptForUserViewModel(DownloadProgressViewModel downloadProgress)
		{
			var promptViewModel = this.CreateDownloadDictationPromptViewModel<PromptForUserViewModel>(downloadProgress, false);

			var source = new Source<PromptForUserViewModel>();

			var userProperty = source.Property(i => i.SelectedUser);

			userProperty.Attach(user => {
				promptViewModel.CanApply = user != null;
			}, () => { });

			source.Fill(promptViewModel);

			return promptViewModel;
		}

		/// <summary>
		/// DownloadAction starts as Cancel, so a prompt closed without any of its commands running
		/// still reports Cancel.
		/// </summary>
		private PromptForLargeDictationDownloadViewModel CreatePromptForLargeDictationDownloadViewModel(DeviceDictationViewModel dictation)
		{
			var promptViewModel = new PromptForLargeDictationDownloadViewModel {
				ApplyAll = true,
				DownloadAction = DictationDownloadAction.Cancel,
				CurrentDictation = dictation
			};

			// Each command records its action before setting IsDone, in the same order the other
			// prompts use.
			promptViewModel.Send = new ActionCommand(() => {
				promptViewModel.DownloadAction = DictationDownloadAction.Send;
				promptViewModel.IsDone = true;
			});
			promptViewModel.Ignore = new ActionCommand(() => {
				promptViewModel.DownloadAction = DictationDownloadAction.Ignore;
				promptViewModel.IsDone = true;
			});
			promptViewModel.Delete = new ActionCommand(() => {
				promptViewModel.DownloadAction = DictationDownloadAction.Delete;
				promptViewModel.IsDone = true;
			});
			promptViewModel.Cancel = new ActionCommand(() => {
				promptViewModel.DownloadAction = DictationDownloadAction.Cancel;
				promptViewModel.IsDone = true;
			});

			return promptViewModel;
		}

		/// <summary>
		/// Returns null when the button has no display text, so callers have to allow for null
		/// results.
		/// </summary>
		private MicrophoneButtonCommandViewModel CreateMicrophoneButtonCommandViewModel(MicrophoneButton button)
		{
			var displayName = button.ToDisplayText();

			if (displayName == null)
				return null;

			var buttonConfigurationViewModel = new MicrophoneButtonCommandViewModel {
				DisplayName = displayName,
				Value = button
			};

			return buttonConfigurationViewModel;
		}

		private MicrophoneButtonConfigurationViewModel CreateMicrophoneButtonConfigurationViewModel(ButtonConfiguration buttonConfiguration, MicrophoneButtonCommandViewModel selectedButton, List<MicrophoneButtonCommandViewModel> microphoneButtonCommandViewModels)
		{
			// Returns null when either nullable value is missing; after this check
			// GetValueOrDefault returns the real values.
			if (buttonConfiguration?.Button == null || buttonConfiguration?.ButtonFunction == null)
				return null;

			var deviceButton = buttonConfiguration.Button.GetValueOrDefault();

			var deviceButtonFunction = buttonConfiguration.ButtonFunction.GetValueOrDefault();

			var displayName = deviceButton.ToDisplayText();

			if (displayName == null)
				return null;

			// AvailableButtons is a new collection sorted by DisplayName; the list passed in keeps
			// its original order.
			var buttonConfigurationViewModel = new MicrophoneButtonConfigurationViewModel {
				DisplayName = displayName,
				DeviceButton = deviceButton,
				DeviceButtonFunction = deviceButtonFunction,
				SelectedButton = selectedButton,
				AvailableButtons = new ObservableCollection<MicrophoneButtonCommandViewModel>(microphoneButtonCommandViewModels.OrderBy(i => i.DisplayName)),
			};

			return buttonConfigurationViewModel;
		}

		/// <summary>
		/// Each supported button gets a row only when the device's default configuration has an
		/// entry with a function for it; with SupportedButtons null, Buttons is empty.
		/// </summary>
		private async Task<MicrophoneConfigurationViewModel> CreateMicrophoneConfigurationViewModelAsync(IConfigurableMicrophone microphone, MicrophoneSettingsViewModel microphoneSettingsViewModel)
		{
			var microphoneButtonConfigurationViewModels = new List<MicrophoneButtonConfigurationViewModel>();

			if (microphone.SupportedButtons != null) {

				// The sixteen commands a button can be mapped to; the same list is offered for
				// every button.
				var microphoneButtonCommandViewModels = new List<MicrophoneButtonCommandViewModel> {
					this.CreateMicrophoneButtonCommandViewModel(MicrophoneButton.Complete),
					this.CreateMicrophoneButtonCommandViewModel(MicrophoneButton.FastFoward),
					this.CreateMicrophoneButtonCommandViewModel(MicrophoneButton.Hold),
					this.CreateMicrophoneButtonCommandViewModel(MicrophoneButton.HoldRecord),
					this.CreateMicrophoneButtonCommandViewModel(MicrophoneButton.NewDictation),
					this.CreateMicrophoneButtonCommandViewModel(MicrophoneButton.JumpToEnd),
					this.CreateMicrophoneButtonCommandViewModel(MicrophoneButton.JumpToStart),
					this.CreateMicrophoneButtonCommandViewModel(MicrophoneButton.PlayOnly),
					this.CreateMicrophoneButtonCommandViewModel(MicrophoneButton.TogglePlay),
					this.CreateMicrophoneButtonCommandViewModel(MicrophoneButton.RecordingWindow),
					this.CreateMicrophoneButtonCommandViewModel(MicrophoneButton.RecordMode),
					this.CreateMicrophoneButtonCommandViewModel(MicrophoneButton.RecordOnly),
					this.CreateMicrophoneButtonCommandViewModel(MicrophoneButton.ToggleRecord),
					this.CreateMicrophoneButtonCommandViewModel(MicrophoneButton.Rewind),
					this.CreateMicrophoneButtonCommandViewModel(MicrophoneButton.Stat),
					this.CreateMicrophoneButtonCommandViewModel(MicrophoneButton.Stop),
				};

				var microphoneSettings = this.preferences.MicrophoneSettings;

				microphoneSettings.DeviceButtonMappings.Where(i => i.MicrophoneType == microphone.MicrophoneType).ToList();

				// The default configuration is read once and then searched for each supported
				// button.
				var defaultConfiguration = await microphone.GetDefaultConfigurationAsync();
				
				foreach (var supportedButton in microphone.SupportedButtons) {

					// Only the first entry for a button is used; a button with no entry, or one
					// whose function is null, gets no row.
					var buttonConfiguration = defaultConfiguration.FirstOrDefault(i => i.Button == supportedButton);

					if (buttonConfiguration != null && buttonConfiguration.ButtonFunction != null) {

						var deviceButtonFunction = buttonConfiguration.ButtonFunction.GetValueOrDefault();

						// The device function is translated into an app command using the PowerMic
						// and microphone preferences; a null result leaves the button with no
						// selected command.
						var action = deviceButtonFunction.ToMicrophoneButton(microphone, this.preferences.PowerMicSettings, microphoneSettings);
						// For example, if the function maps to MicrophoneButton.Stop, the Stop
						// entry from the list above becomes the selection; with no match,
						// FirstOrDefault gives null.
						var selectedButton = action == null ? null : microphoneButtonCommandViewModels.FirstOrDefault(i => i.Value == action.Value);

						var microphoneButtonConfigurationViewModel = this.CreateMicrophoneButtonConfigurationViewModel(buttonConfiguration, selectedButton, microphoneButtonCommandViewModels);

						if (microphoneButtonConfigurationViewModel != null) {
							microphoneButtonConfigurationViewModels.Add(microphoneButtonConfigurationViewModel);
						}

					}

				}

			}

			// Identifier, Name and MicrophoneType come straight from the device.
			var microphoneConfigurationViewModel = new MicrophoneConfigurationViewModel() {
				Identifier = microphone.Id,
				Name = microphone.Name,
				MicrophoneType = microphone.MicrophoneType,
				Buttons = new ObservableCollection<MicrophoneButtonConfigurationViewModel>(microphoneButtonConfigurationViewModels)
			};

			// Reset puts the device back to its default configuration, and each button then shows
			// the command that configuration gives it, or none.
			microphoneConfigurationViewModel.Reset = new ActionCommand(async () => await this.OnResetAsync(microphone, microphoneConfigurationViewModel));

			return microphoneConfigurationViewModel;
		}
	}
}
