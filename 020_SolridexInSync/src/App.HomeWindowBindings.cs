/*
 * Connects home window view models to data-flow pipelines and handles the values those pipelines
 * emit. Microphone button collections fan out so that each button gets its own binding, and a
 * button selection marks the owning settings as changed. Account e-mail handlers turn tuple states
 * into visibility and enable flags and pass updates and verification to the app.
 * CheckForEmailAsync reads contact and login records, asks the service proxy for verification
 * status and prompts under the "Prompt" policy. Option and session handlers forward to app methods
 * or push one session into several view models.
 */
using Solridex.DataFlow;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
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
using Solridex.InSync.Subsystems.SystemTrayManagement;
using Solridex.InSync.Subsystems.Tickets;
using Solridex.InSync.Subsystems.UploadManagement;
using Solridex.InSync.Subsystems.Versions;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Home.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Solridex.InSync
{
	public partial class App
		: Application
		, IArchiveManagementSink
		, ICacheManagementSink
		, IDeviceManagementSink
		, IAudioPlayerSubsystemListenerSink
		, IFootPedalSubsystemSink
		, IHomeControllerSink
		, IJobSubsystemListener
		, INetworkSubsystemListener
		, IOperationSubsystemSink
		, IPACSSubsystemListenerSink
		, IPreferencesListenerSink
		, ISessionListenerSink
		, IUploadListenerSink
		, IUploadManagementSink
		, IMicrophoneManagementSubsystemListenerSink
		, IPreferencesSink
		, ISystemTrayManagementSink
		, ITicketSubsystemSink
		, IVersionSubsystemSink
		, IWindowsHookSink
	{
		private sealed partial class HomeWindowBindings
		{
			#region Microphone buttons
			/// <summary>
			/// Follows each microphone's Buttons collection through its changes and runs
			/// BindRecMicButton for each button item. The delegate is built on the first call and
			/// kept in bwt, so later calls pass the same instance.
			/// </summary>
			internal void BindRecMicMicrophone(IFlow<MicrophoneConfigurationViewModel> dfMic)
			{
				dfMic.Property<MicrophoneConfigurationViewModel, ObservableCollection<MicrophoneButtonConfigurationViewModel>>("Buttons", mic => mic.Buttons)
					.CollectionChanged<ObservableCollection<MicrophoneButtonConfigurationViewModel>>()
					.ForEachItem<ObservableCollection<MicrophoneButtonConfigurationViewModel>, MicrophoneButtonConfigurationViewModel>(
						bwt ?? (bwt = new Action<IFlow<MicrophoneButtonConfigurationViewModel>>(BindRecMicButton)),
						App.GetRecMicButton);
			}

			/// <summary>
			/// Follows SelectedButton and hands each selected command to OnRecMicButtonSelected,
			/// giving App.OnRecMicButtonDetached as the second handler; the delegate is cached in
			/// bws.
			/// </summary>
			internal void BindRecMicButton(IFlow<MicrophoneButtonConfigurationViewModel> dfButton)
			{
				dfButton.Property<MicrophoneButtonConfigurationViewModel, MicrophoneButtonCommandViewModel>("SelectedButton", button => button.SelectedButton)
					.Attach<MicrophoneButtonCommandViewModel>(
						bws ?? (bws = new Action<MicrophoneButtonCommandViewModel>(OnRecMicButtonSelected)),
						App.OnRecMicButtonDetached);
			}

			/// <summary>
			/// The selected value is not inspected; any emitted selection marks the
			/// record-microphone settings as changed.
			/// </summary>
			internal void OnRecMicButtonSelected(MicrophoneButtonCommandViewModel selectedButton)
			{
				recMicSettings.HasChanged = true;
			}

			/// <summary>
			/// The collection argument is ignored, and speechMikeSettings is refreshed as a whole.
			/// </summary>
			internal void OnSpeechMikeMicrophonesChanged(ObservableCollection<MicrophoneConfigurationViewModel> microphones)
			{
				App.RefreshMicrophoneSettings(speechMikeSettings);
			}

			/// <summary>
			/// Same per-item pattern as BindRecMicMicrophone, with its delegate cached in bwv.
			/// </summary>
			internal void BindSpeechMikeMicrophone(IFlow<MicrophoneConfigurationViewModel> dfMic)
			{
				dfMic.Property<MicrophoneConfigurationViewModel, ObservableCollection<MicrophoneButtonConfigurationViewModel>>("Buttons", mic => mic.Buttons)
					.CollectionChanged<ObservableCollection<MicrophoneButtonConfigurationViewModel>>()
					.ForEachItem<ObservableCollection<MicrophoneButtonConfigurationViewModel>, MicrophoneButtonConfigurationViewModel>(
						bwv ?? (bwv = new Action<IFlow<MicrophoneButtonConfigurationViewModel>>(BindSpeechMikeButton)),
						App.GetSpeechMikeButton);
			}

			/// <summary>
			/// Mirrors BindRecMicButton for the speech microphone settings, with the delegate
			/// cached in bwu.
			/// </summary>
			internal void BindSpeechMikeButton(IFlow<MicrophoneButtonConfigurationViewModel> dfButton)
			{
				dfButton.Property<MicrophoneButtonConfigurationViewModel, MicrophoneButtonCommandViewModel>("SelectedButton", button => button.SelectedButton)
					.Attach<MicrophoneButtonCommandViewModel>(
						bwu ?? (bwu = new Action<MicrophoneButtonCommandViewModel>(OnSpeechMikeButtonSelected)),
						App.OnSpeechMikeButtonDetached);
			}

			internal void OnSpeechMikeButtonSelected(MicrophoneButtonCommandViewModel selectedButton)
			{
				speechMikeSettings.HasChanged = true;
			}
			#endregion

			#region Account e-mail
			/// <summary>
			/// A null state hides the link. Otherwise, for (null, false, "a@x") a null Item1 counts
			/// as not verified, so the link shows. With (false, false, "a@x"), or with Item2 true,
			/// it stays hidden.
			/// </summary>
			internal void UpdateShowResendVerification(Tuple<bool?, bool, string> state)
			{
				if (state == null)
				{
					myAccountInformationViewModel.ShowResendVerification = false;
					return;
				}

				bool notVerified = state.Item1.GetValueOrDefault(true);
				bool notEditing = !state.Item2;
				bool hasEmail = !string.IsNullOrWhiteSpace(state.Item3);
				myAccountInformationViewModel.ShowResendVerification = notVerified && notEditing && hasEmail;
			}

			/// <summary>
			/// A null value counts as unverified, so the warning flag and warning icon appear. An
			/// explicit false clears the icon to an empty string.
			/// </summary>
			internal void UpdateContactInfoWarning(bool? isEmailNotVerified)
			{
				homeControllerViewModel.OptionsHasWarning = isEmailNotVerified.GetValueOrDefault(true);
				contactInfoOptions.IconString = isEmailNotVerified.GetValueOrDefault(true) ? "/InSync;component/Resources/Warning.png" : string.Empty;
			}

			/// <summary>
			/// Any edit marks the account dirty and treats the address as unverified.
			/// </summary>
			internal void OnEmailEdited(string email)
			{
				myAccountInformationViewModel.HasChanged = true;
				myAccountInformationViewModel.IsEmailNotVerified = true;
			}

			/// <summary>
			/// Enabled only when Item1 is true and Item2 is not true. A null Item2 counts as false,
			/// so (true, null) enables and (null, false) does not.
			/// </summary>
			internal void UpdateCanUpdateEmail(Tuple<bool?, bool?> state)
			{
				myAccountInformationViewModel.CanUpdateEmail = state != null && state.Item1.GetValueOrDefault(false) && !state.Item2.GetValueOrDefault(false);
			}

			internal void UpdateEmailValid(Tuple<string, string> emails)
			{
				// Uses exact, case-sensitive string equality, so "A@x" and "a@x" do not match.
				myAccountInformationViewModel.EmailValid = emails != null && emails.Item1 == emails.Item2;
			}

			/// <summary>
			/// The tuple is not read; only the account view model is passed on.
			/// </summary>
			internal async void SendVerificationEmail(Tuple<bool, bool> state)
			{
				await app.SendVerificationEmailAsync(myAccountInformationViewModel);
			}

			internal async void UpdateEmail(Tuple<bool?, bool?> state)
			{
				await app.UpdateEmailAsync(myAccountInformationViewModel);
			}

			/// <summary>
			/// Marks the update as failed but finished, so IsDone is set even without success.
			/// </summary>
			internal void OnEmailUpdateAborted()
			{
				myAccountInformationViewModel.EmailUpdateSucceeded = false;
				myAccountInformationViewModel.IsDone = true;
			}

			/// <summary>
			/// Resets IsDone, then branches on the stored e-mail. A failed record lookup throws,
			/// and the general handler logs it and calls OnUpdateWindowFailed. The outer finally
			/// pairs every Start trace with a Stop.
			/// </summary>
			internal async Task CheckForEmailAsync()
			{
				app.traceSource.TraceEvent(TraceEventType.Start, 0, "checkForEmailFunction");
				try
				{
					try
					{
						myAccountInformationViewModel.IsDone = false;
						UserSessionViewModel userSession = myAccountInformationViewModel.UserSession;

						ContactInfo contactInfo;
						// A false return, unlike a null record, counts as a failure. A null
						// contactInfo skips all checks.
						if (!app.databaseSubsystem.TryGetContactInfoForUser(userSession.UserId, out contactInfo))
						{
							throw new InvalidOperationException("Failed to check for email address.");
						}

						if (contactInfo != null)
						{
							// Compared case-sensitively against "Prompt"; any other value
							// suppresses both prompts.
							bool promptForVerification = userSession.User.UserSettings.EmailVerificationPolicy == "Prompt";

							// A missing address under the prompt policy opens the update flow. A
							// missing address under any other policy does nothing.
							if (string.IsNullOrEmpty(contactInfo.Email) && promptForVerification)
							{
								await app.homeControllerViewModel.DoUpdateEmailAsync(myAccountInformationViewModel);
							}
							else if (!string.IsNullOrEmpty(contactInfo.Email))
							{
								Login login;
								if (!app.databaseSubsystem.TryGetLogin(userSession.UserId, out login))
								{
									throw new InvalidOperationException("Failed to check for email address.");
								}

								// Only the exact string "Unverified" triggers the notification.
								// The flag is set after the notification has been awaited.
								string verification = await app.serviceProxy.GetEmailVerificationAsync(userSession.SessionToken, login.EmailVerificationURL, CancellationToken.None);
								if (verification == "Unverified" && promptForVerification)
								{
									await app.homeControllerViewModel.DoUnverifiedEmailNotificationAsync(myAccountInformationViewModel);
									myAccountInformationViewModel.IsEmailNotVerified = true;
								}
							}
						}
					}
					catch (OperationCanceledException)
					{
						app.traceSource.TraceEvent(TraceEventType.Warning, 0, "checkForEmailFunction was cancelled.");
					}
					catch (Exception ex)
					{
						app.traceSource.TraceEvent(TraceEventType.Error, 0, $"checkForEmailFunction: {ex}");
						app.OnUpdateWindowFailed();
					}
				}
				finally
				{
					app.traceSource.TraceEvent(TraceEventType.Stop, 0);
				}
			}
			#endregion

			#region Options
			internal async Task AddPACSFieldMapping()
			{
				await app.AddPACSFieldMappingAsync(pacsSettingsViewModel);
			}

			internal async Task EditPACSFieldMapping(PACSMessageField field)
			{
				await app.EditPACSFieldMappingAsync(pacsSettingsViewModel, field);
			}

			/// <summary>
			/// The confirmed flag is not read, and the options come from app.optionsViewModel
			/// rather than a parameter.
			/// </summary>
			internal async Task SaveOptionsAsync(bool confirmed, Operation op)
			{
				await app.DoSaveOptionsAsync(app.optionsViewModel, op);
			}

			/// <summary>
			/// The confirmed flag is likewise unused.
			/// </summary>
			internal async Task CancelOptionsAsync(bool confirmed)
			{
				await app.DoCancelOptionsAsync(app.optionsViewModel);
			}
			#endregion

			#region User session
			/// <summary>
			/// The same session instance is assigned to six view models in turn.
			/// </summary>
			internal void ApplyUserSession(UserSessionViewModel newUserSession)
			{
				homeControllerViewModel.DictationLog.UserSession = newUserSession;
				homeControllerViewModel.Home.UserSession = newUserSession;
				homeControllerViewModel.Options.WorkstationDefaults.UserSession = newUserSession;
				homeControllerViewModel.Options.SecuritySettings.UserSession = newUserSession;
				homeControllerViewModel.Options.MyFavorites.UserSession = newUserSession;
				homeControllerViewModel.Options.MyAccountInformation.UserSession = newUserSession;
			}

			internal void OnUserSessionChanged(UserSessionViewModel userSession)
			{
				changeUserSession(userSession);
			}

			/// <summary>
			/// Clearing is expressed as a change to null.
			/// </summary>
			internal void OnUserSessionCleared()
			{
				changeUserSession(null);
			}

			/// <summary>
			/// Trim strips the leading space when name is null or empty, giving "InSync"; "Ward 3"
			/// gives "Ward 3 InSync".
			/// </summary>
			internal void UpdateHomeTitle(string name)
			{
				homeControllerViewModel.HomeTitle = (name + " InSync").Trim();
			}

			internal void ResetHomeTitle()
			{
				homeControllerViewModel.HomeTitle = "InSync";
			}
			#endregion
		}
	}
}
