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
using Solridex.DataAccessObjects.VendorProxy;
using Solridex.DataFlow;
using Solridex.Encryption;
using Solridex.FootPedals;
using Solridex.InSync;
using Solridex.InSync.Clients;
using Solridex.InSync.Common;
using Solridex.InSync.Helpers;
using Solridex.InSync.Helpers.ServiceProxy;
using Solridex.InSync.Microphones;
using Solridex.InSync.Properties;
using Solridex.InSync.Recording;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.ServiceProxy.ASMXService;
using Solridex.InSync.Sessions;
using Solridex.InSync.Sharing;
using Solridex.InSync.Subsystems;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioOutput;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.DeviceManagement;
using Solridex.InSync.Subsystems.Dictation;
using Solridex.InSync.Subsystems.FootPedals;
using Solridex.InSync.Subsystems.Job;
using Solridex.InSync.Subsystems.Logging;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.Subsystems.Network;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.PACS;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.Speech;
using Solridex.InSync.Subsystems.SystemTrayManagement;
using Solridex.InSync.Subsystems.Tickets;
using Solridex.InSync.Subsystems.Tickets.Common;
using Solridex.InSync.Subsystems.UploadManagement;
using Solridex.InSync.Subsystems.Versions;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Authentication.ViewModels;
using Solridex.InSync.Windows.DeviceDictation;
using Solridex.InSync.Windows.DeviceDictation.ViewModels;
using Solridex.InSync.Windows.Home.Models;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.InSync.Windows.Licenses;
using Solridex.InSync.Windows.Shared.ViewModels;
using Solridex.InSync.Windows.Splash.ViewModels;
using Solridex.InSync.Windows.Views;
using HeaderConfig;
using NAudio.CoreAudioApi.Interfaces;
using ShadowSync.Model.DictationModels;
using AppResources = Solridex.InSync.Properties.Resources;
using Application = System.Windows.Application;
using ClientPasswordComplexitySettingsWSChildViewModel = Solridex.InSync.WebServiceModels.ClientPasswordComplexitySettings;
using ClientPasswordComplexitySettingsWSViewModel = Solridex.InSync.WebServiceModels.ClientPasswordComplexitySettings;
using Color = System.Windows.Media.Color;
using Dictations = Solridex.InSync.ServiceProxy.Dictations;
using DrWindowMessageType = Solridex.InSync.Windows.Home.ViewModels.DrWindowMessageType;
using Exception = System.Exception;
using MessageBox = System.Windows.MessageBox;
using WSMicrophoneButtonConfiguration = Solridex.InSync.WebServiceModels.MicrophoneButtonConfiguration;
using WSMicrophoneDeviceButtonMapping = Solridex.InSync.WebServiceModels.MicrophoneDeviceButtonMapping;
using WSMicrophoneSettings = Solridex.InSync.WebServiceModels.MicrophoneSettings;
using WSPowerMicSettings = Solridex.InSync.WebServiceModels.PowerMicSettings;
using WSPreferredDictation = Solridex.InSync.WebServiceModels.PreferredDictation;
using WSRecordingSettings = Solridex.InSync.WebServiceModels.RecordingSettings;
using WSUserSettingsChildViewModel = Solridex.InSync.WebServiceModels.UserSettings;
using WSUserSettingsViewModel = Solridex.InSync.WebServiceModels.UserSettings;
using Window = System.Windows.Window;
using ClientPasswordComplexityWSSettingsViewModel = Solridex.InSync.WebServiceModels.ClientSettings;

namespace Solridex.InSync
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, IArchiveManagementSink, ICacheManagementSink, IDeviceManagementSink, IAudioPlayerSubsystemListenerSink, IFootPedalSubsystemSink, IHomeControllerSink, IJobSubsystemListener, INetworkSubsystemListener, IOperationSubsystemSink, IPACSSubsystemListenerSink, IPreferencesListenerSink, ISessionListenerSink, IUploadListenerSink, IUploadManagementSink, IMicrophoneManagementSubsystemListenerSink, IPreferencesSink, ISystemTrayManagementSink, ITicketSubsystemSink, IVersionSubsystemSink, IWindowsHookSink
	{
		public SaveCredentialsViewModel CreateSaveCredentialsViewModel(UserSettingsViewModel userSettings, ClientSettingsViewModel clientSettings)
		{
			// Saving with a password is offered only when both the user and the client settings
			// allow it; a null settings object counts as not allowed.
			var canSaveCredentialsWithPassword = userSettings?.CanSaveInSyncPassword == true && clientSettings?.CanSaveInSyncPassword == true;

			var saveCredentialsViewModel = new SaveCredentialsViewModel {
				CanSaveCredentialsWithPassword = canSaveCredentialsWithPassword
			};

			saveCredentialsViewModel.SaveCredentialsCommand = new ActionCommand(() => {
				saveCredentialsViewModel.DialogResult = true;
				saveCredentialsViewModel.SaveCredentialsType = SaveCredentialsType.WithoutPassword;
			});

			saveCredentialsViewModel.SaveCredentialsWithPasswordCommand = new ActionCommand(() => {
				saveCredentialsViewModel.DialogResult = true;
				saveCredentialsViewModel.SaveCredentialsType = SaveCredentialsType.WithPassword;
			});

			saveCredentialsViewModel.Cancel = new ActionCommand(() => {
				saveCredentialsViewModel.DialogResult = true;
				// Cancel still closes the dialog with DialogResult true. Callers tell cancel apart
				// from a save by SaveCredentialsType being 0, which is neither WithoutPassword nor
				// WithPassword.
				saveCredentialsViewModel.SaveCredentialsType = 0;
			});

			return saveCredentialsViewModel;
		}

		public RemoveCredentialsViewModel CreateRemoveCredentialsViewModel(bool canRemovePassword)
		{
			var removeCredentialsViewModel = new RemoveCredentialsViewModel {
				CanRemovePassword = canRemovePassword
			};

			removeCredentialsViewModel.RemoveCredentialsCommand = new ActionCommand(() => {
				removeCredentialsViewModel.DialogResult = true;
				removeCredentialsViewModel.RemoveCredentialsType = RemoveCredentialsType.Default;
			});

			removeCredentialsViewModel.RemovePasswordCommand = new ActionCommand(() => {
				removeCredentialsViewModel.DialogResult = true;
				removeCredentialsViewModel.RemoveCredentialsType = RemoveCredentialsType.PasswordOnly;
			});

			removeCredentialsViewModel.Cancel = new ActionCommand(() => {
				removeCredentialsViewModel.DialogResult = true;
				// As in the save dialog, cancel closes with DialogResult true, and
				// RemoveCredentialsType 0 is what marks that nothing should be removed.
				removeCredentialsViewModel.RemoveCredentialsType = 0;
			});

			return removeCredentialsViewModel;
		}

		private ChangePasswordViewModel CreateChangePasswordViewModel(string username, string clientCode, ClientPasswordComplexitySettingsViewModel passwordRequirements, CancellationToken cancellationToken)
		{
			var viewModel = new ChangePasswordViewModel {
				UserName = username,
				Client = clientCode,
				PasswordRequirements = passwordRequirements
			};

			var source = new Source<ChangePasswordViewModel>();

			// The command can run only while CanChangePassword is true.
			var canChangePassword = source.PropertyEquals(i => i.CanChangePassword, true);

			viewModel.ChangePassword = CommandFactory.Create(canChangePassword, i => {
				// The request runs on a worker task, so the view model's ClientTitleMessage is set
				// off the calling thread. Because the token is passed to Task.Run, a token
				// cancelled before the task starts means the delegate never runs and no message is
				// shown.
				Task.Run(async delegate {

					ChangePasswordResults changePasswordResults = null;

					var errorMessageBuilder = new StringBuilder();

					// Every outcome built from this builder starts with the password requirements
					// header, including success. The communication failure path does not use the
					// builder and shows no header.
					errorMessageBuilder.AppendLine(viewModel.PasswordRequirements.InSyncPasswordRequirementsHeaderMessage);

					errorMessageBuilder.AppendLine();

					var client = viewModel.Client;

					// A client code of "*" means no particular client, so the request sends a null
					// client instead of the literal asterisk.
					if (client == "*") {
						client = null;
					}

					var request = new ChangePasswordRequest {
						UserName = viewModel.UserName,
						Client = client,
						OldPassword = viewModel.OldPassword,
						NewPassword = viewModel.NewPassword,
						ConfirmPassword = viewModel.ConfirmNewPassword
					};

					try {

						changePasswordResults = await App.ChangePasswordAsync(request, cancellationToken);

						// Every status except Success is also logged as an error along with the
						// server's description.
						switch (changePasswordResults.ChangePasswordStatus) { 

							case ChangePasswordStatus.Success:

								errorMessageBuilder.AppendLine(@"Your In-Sync password for User """ + changePasswordResults.UserName + @""" was successfully changed.");

								errorMessageBuilder.AppendLine();

								errorMessageBuilder.AppendLine("You may now login.");

								viewModel.ClientTitleMessage = errorMessageBuilder.ToString();

								break;

							case ChangePasswordStatus.InvalidUsernameOrPassword:

								errorMessageBuilder.AppendLine(@"""" + changePasswordResults.UserName + @""" is not correct.");

								errorMessageBuilder.AppendLine();

								errorMessageBuilder.AppendLine("Please type the correct User Name and Old Password.");

								viewModel.ClientTitleMessage = errorMessageBuilder.ToString();

								logger.Enqueue(new LogEntry("Change Password Failed: " + changePasswordResults.Description, LoggingLevel.Error));

								break;

							case ChangePasswordStatus.UnableToChange:

								errorMessageBuilder.AppendLine(@"You may not change your password at this time.");

								viewModel.ClientTitleMessage = errorMessageBuilder.ToString();

								logger.Enqueue(new LogEntry("Change Password Failed: " + changePasswordResults.Description, LoggingLevel.Error));

								break;

							case ChangePasswordStatus.PreviousPasswordReUsed:

								errorMessageBuilder.AppendLine(@"The new password was previously used.");

								errorMessageBuilder.AppendLine();

								errorMessageBuilder.AppendLine("Please type a password you have not used before.");

								viewModel.ClientTitleMessage = errorMessageBuilder.ToString();

								logger.Enqueue(new LogEntry("Change Password Failed: " + changePasswordResults.Description, LoggingLevel.Error));

								break;

							default:

								errorMessageBuilder.AppendLine(@"The password was not changed.");

								viewModel.ClientTitleMessage = errorMessageBuilder.ToString();

								logger.Enqueue(new LogEntry("Change Password Failed: " + changePasswordResults.Description, LoggingLevel.Error));

								break;

						}

					} catch (CommunicationFailureException exception) {

						// Communication failures get their message from the shared handler rather
						// than the generic "not changed" text.
						HandleCommunicationException(exception, (message) => viewModel.ClientTitleMessage = message);

					} catch (Exception exception) {

						errorMessageBuilder.AppendLine(@"The password was not changed.");

						viewModel.ClientTitleMessage = errorMessageBuilder.ToString();

						// changePasswordResults is non-null here only if the exception was thrown
						// after the call returned, for example while building the message;
						// otherwise the exception's own message is logged.
						logger.Enqueue(new LogEntry("Change Password Failed: " + (changePasswordResults?.Description ?? exception.Message), LoggingLevel.Error));

					}

				}, cancellationToken);
			});

			// Unlike the credential dialogs, cancelling here reports DialogResult false.
			viewModel.Cancel = new ActionCommand(() => viewModel.DialogResult = false);

			// The view model is attached to the source only after its commands are assigned, so
			// the canChangePassword condition watches the finished view model.
			source.Fill(viewModel);

			return viewModel;
		}

		private async Task AddDownloadDictationUserAsync(DownloadDictationPromptViewModel downloadDictationPromptViewModel, Operation operation)
		{
			var clientCode = downloadDictationPromptViewModel.DownloadProgress.CurrentClient?.Code;

			// default(LoginOptions) means no options are set.
			var loginOptions = default(LoginOptions);

			if (!string.IsNullOrWhiteSpace(clientCode)) {

				// The client is picked automatically only when the download already has a
				// non-blank client code; otherwise the login asks for one.
				loginOptions |= LoginOptions.AutoSelectClient;

			}

			var credentialsViewModel = new LoginCredentialsViewModel { ClientName = clientCode };

			await this.LoginAsync(credentialsViewModel, loginOptions, operation);
		}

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

			// Apply is enabled or disabled by the prompt's CanApply value, which the derived
			// prompts below update.
			var promptViewModelCanApply = source.PropertyHasValue(i => i.CanApply, true);

			source.Property(i => i.UseDefaultValue).Attach(value => { }, () => { });

			// The bypass argument is ignored; Apply always just closes the prompt with
			// DialogResult true.
			downloadDictationPromptViewModel.Apply = CommandFactory.Create<bool>(promptViewModelCanApply, (bypass) => downloadDictationPromptViewModel.DialogResult = true);

			downloadDictationPromptViewModel.Cancel = new ActionCommand(() => {
				downloadDictationPromptViewModel.DialogResult = false;
			});

			downloadDictationPromptViewModel.AddUser = AsyncCommand.Create(source, async (_promptViewModel, _operation) => {
				await this.AddDownloadDictationUserAsync(_promptViewModel, _operation);
			}, new Operation { Description = "Add User" }, this.operationSubsystem);

			// Attach the view model to the source
			source.Fill(downloadDictationPromptViewModel);

			return downloadDictationPromptViewModel;
		}

		private PromptForClientViewModel CreatePromptForClientViewModel(DownloadProgressViewModel downloadProgress)
		{
			// Apply starts disabled because a client has to be chosen first.
			var promptViewModel = this.CreateDownloadDictationPromptViewModel<PromptForClientViewModel>(downloadProgress, false);

			var source = new Source<PromptForClientViewModel>();

			var clientProperty = source.Property(i => i.SelectedClient);

			clientProperty.Attach(client => {
				// Apply is enabled once a client is selected and disabled again if the selection
				// is cleared.
				promptViewModel.CanApply = client != null;
			}, () => { });

			source.Fill(promptViewModel);

			return promptViewModel;
		}

		private PromptForDocumentTypeViewModel CreatePromptForDocumentTypeViewModel(DownloadProgressViewModel downloadProgress)
		{
			// Apply is enabled from the start because UseDefaultValue starts true, so a document
			// type need not be picked.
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

		private PromptForLocationViewModel CreatePromptForLocationViewModel(DownloadProgressViewModel downloadProgress)
		{
			// As with document type, Apply starts enabled because a default location can be used.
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

		private PromptForUserViewModel CreatePromptForUserViewModel(DownloadProgressViewModel downloadProgress)
		{
			// Apply starts disabled until a user is selected.
			var promptViewModel = this.CreateDownloadDictationPromptViewModel<PromptForUserViewModel>(downloadProgress, false);

			var source = new Source<PromptForUserViewModel>();

			var userProperty = source.Property(i => i.SelectedUser);

			userProperty.Attach(user => {
				// Clearing the user selection disables Apply again.
				promptViewModel.CanApply = user != null;
			}, () => { });

			source.Fill(promptViewModel);

			return promptViewModel;
		}

		private PromptForLargeDictationDownloadViewModel CreatePromptForLargeDictationDownloadViewModel(DeviceDictationViewModel dictation)
		{
			// DownloadAction starts as Cancel, so a prompt closed without pressing any button
			// reads as cancel.
			var promptViewModel = new PromptForLargeDictationDownloadViewModel {
				ApplyAll = true,
				DownloadAction = DictationDownloadAction.Cancel,
				CurrentDictation = dictation
			};

			// Each button records its action and then sets IsDone; the action has to be set first
			// so whatever watches IsDone reads the chosen action.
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

		private MicrophoneButtonCommandViewModel CreateMicrophoneButtonCommandViewModel(MicrophoneButton button)
		{
			// Buttons with no display text are not offered; callers get null for them.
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
			// Both the physical button and its function must be present, or the button is left out
			// of the configuration.
			if (buttonConfiguration?.Button == null || buttonConfiguration?.ButtonFunction == null)
				return null;

			// GetValueOrDefault cannot fall back to the default here, because both values were
			// checked for null above.
			var deviceButton = buttonConfiguration.Button.GetValueOrDefault();

			var deviceButtonFunction = buttonConfiguration.ButtonFunction.GetValueOrDefault();

			var displayName = deviceButton.ToDisplayText();

			if (displayName == null)
				return null;

			var buttonConfigurationViewModel = new MicrophoneButtonConfigurationViewModel {
				DisplayName = displayName,
				DeviceButton = deviceButton,
				DeviceButtonFunction = deviceButtonFunction,
				SelectedButton = selectedButton,
				AvailableButtons = new ObservableCollection<MicrophoneButtonCommandViewModel>(microphoneButtonCommandViewModels.OrderBy(i => i.DisplayName)),
			};

			return buttonConfigurationViewModel;
		}

		private async Task<MicrophoneConfigurationViewModel> CreateMicrophoneConfigurationViewModelAsync(IConfigurableMicrophone microphone, MicrophoneSettingsViewModel microphoneSettingsViewModel)
		{
			var microphoneButtonConfigurationViewModels = new List<MicrophoneButtonConfigurationViewModel>();

			// A microphone that reports no supported buttons ends up with an empty Buttons
			// collection rather than null.
			if (microphone.SupportedButtons != null) {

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

				microphoneSettings.DeviceButtonMappings.Where(i => i.Microphone == microphone.MicrophoneType).ToList();

				var defaultConfiguration = await microphone.GetDefaultConfigurationAsync();
				
				foreach (var supportedButton in microphone.SupportedButtons) {

					// Supported buttons that are missing from the device's default configuration,
					// or have no function there, are left out.
					var buttonConfiguration = defaultConfiguration.FirstOrDefault(i => i.Button == supportedButton);

					if (buttonConfiguration != null && buttonConfiguration.ButtonFunction != null) {

						var deviceButtonFunction = buttonConfiguration.ButtonFunction.GetValueOrDefault();

						// The device function is turned into a command using the PowerMic and
						// microphone settings, so the same function can map to different commands
						// depending on preferences.
						var action = deviceButtonFunction.ToMicrophoneButton(microphone, this.preferences.PowerMicSettings, microphoneSettings);
						// When the function maps to no command, or the command is not in the list
						// above, the button is shown with nothing selected.
						var selectedButton = action == null ? null : microphoneButtonCommandViewModels.FirstOrDefault(i => i.Value == action.Value);

						var microphoneButtonConfigurationViewModel = this.CreateMicrophoneButtonConfigurationViewModel(buttonConfiguration, selectedButton, microphoneButtonCommandViewModels);

						if (microphoneButtonConfigurationViewModel != null) {
							microphoneButtonConfigurationViewModels.Add(microphoneButtonConfigurationViewModel);
						}

					}

				}

			}

			var microphoneConfigurationViewModel = new MicrophoneConfigurationViewModel() {
				Identifier = microphone.Id,
				Name = microphone.Name,
				MicrophoneType = microphone.MicrophoneType,
				Buttons = new ObservableCollection<MicrophoneButtonConfigurationViewModel>(microphoneButtonConfigurationViewModels)
			};

			// Reset closes with DialogResult null, which keeps it apart from both accept (true)
			// and cancel (false).
			microphoneConfigurationViewModel.Reset = new ActionCommand(() => microphoneConfigurationViewModel.DialogResult = null);

			return microphoneConfigurationViewModel;
		}
	}
}
