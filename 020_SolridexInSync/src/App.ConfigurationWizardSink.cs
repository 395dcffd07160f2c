/*
 * Prepares the pages of a device configuration wizard, runs the final configuration with retry and
 * completion handling, and reports the wizard's outcome and session changes to the device
 * management subsystem. Each page gets a view model that shares configureDeviceViewModel, and each
 * page's preparation resets the selected folder to the device's first top-level folder. Finishing
 * first shows a progress page, then copies the folder tree into the progress view model, then
 * awaits the configuration update. Errors go through wizard.Failed, and a session change to no
 * user cancels the wizard. The file also holds the settings for one foot pedal action and a set of
 * flows for recording controller properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Solridex.DataFlow;
using Solridex.Encryption;
using Solridex.InSync.Common;
using Solridex.InSync.Properties;
using Solridex.InSync.Recording;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.Subsystems;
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
using Solridex.InSync.ViewModels;
using Solridex.InSync.Wpf.Controls;
using Solridex.InSync.Sinks;
using Solridex.InSync.Windows;
using Solridex.InSync.Windows.DeviceConfiguration;
using Solridex.InSync.Windows.DeviceConfiguration.ViewModels;
using Solridex.InSync.Windows.Home;
using Solridex.InSync.Windows.Home.Sinks;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using System.Configuration.Internal;

namespace Solridex.InSync
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application, IArchiveManagementSink, ICacheManagementSink, IDeviceManagementSink, IAudioPlayerSubsystemListenerSink, IFootPedalSubsystemSink, IHomeControllerSink, IJobSubsystemListener, INetworkSubsystemListener, IOperationSubsystemSink, IPACSSubsystemListenerSink, IPreferencesListenerSink, ISessionListenerSink, IUploadListenerSink, IUploadManagementSink, IMicrophoneManagementSubsystemListenerSink, IPreferencesSink, ISystemTrayManagementSink, ITicketSubsystemSink, IVersionSubsystemSink, IWindowsHookSink
	{
		private partial class ConfigurationWizardSink : IWizardSink, ISelectDeviceConfigurationSink, ISessionListenerSink
		{
			/// <summary>
			/// Finds the folder with the most subfolders anywhere in the device tree and clears the
			/// document types of every folder that is not its direct child. Example: top-level A
			/// with 2 subfolders and B with 5 gives B. A nested folder that also has 5 does not
			/// replace B, because only a strictly larger count wins.
			/// </summary>
			private void PrepareDocumentTypesPage(SelectDocumentTypesPage page, Wizard wizard)
			{
				app.traceSource.TraceEvent(TraceEventType.Start, 0, "PrepareDocumentTypesPage");
				try
				{
					var viewModel = new SelectDocumentTypesPageViewModel(this, wizard) { ConfigureDeviceViewModel = this.configureDeviceViewModel };
					page.SelectDocumentTypesPageViewModel = viewModel;

					// An empty folder list leaves SelectedFolder null, and the check below then
					// throws.
					configureDeviceViewModel.SelectedFolder = configureDeviceViewModel.Device.Folders.FirstOrDefault();

					DeviceFolderViewModel parentFolder = configureDeviceViewModel.Device.Folders.FirstOrDefault();

					if (parentFolder == null)
					{
						throw new InvalidOperationException("There are no folders on the device");
					}

					// The variable is declared null first so that the lambda can call itself.
					Action<IEnumerable<DeviceFolderViewModel>> recurseMaxFolders = null;
					recurseMaxFolders = folderList =>
					{
						// The first pass compares one level at a time. A folder with null
						// SubFolders never replaces the candidate, except as the first folder used
						// to seed it.
						foreach (var deviceFolder in folderList)
						{
							if (deviceFolder.SubFolders != null)
							{
								if (parentFolder.SubFolders != null && (parentFolder.SubFolders.Count() < deviceFolder.SubFolders.Count()))
								{
									parentFolder = deviceFolder;
								}

								else if (parentFolder.SubFolders == null)
								{
									parentFolder = deviceFolder;
								}
							}
						}

						// The second pass runs after the whole level has been compared, so the
						// search is level by level while still reaching every depth.
						foreach (var deviceFolder in folderList)
						{
							if (deviceFolder.SubFolders != null)
							{
								recurseMaxFolders(deviceFolder.SubFolders);
							}
						}
					};

					recurseMaxFolders(configureDeviceViewModel.Device.Folders);
					viewModel.ParentFolder = parentFolder;

					Action<IEnumerable<DeviceFolderViewModel>> recurseDocTypes = null;
					// Compares Parent with the chosen folder, so top-level folders and the chosen
					// folder itself also lose their DocumentType unless their Parent is that
					// folder.
					recurseDocTypes = folderList =>
					{
						foreach (var deviceFolder in folderList)
						{
							if (deviceFolder.Parent != parentFolder)
							{
								foreach (var option in deviceFolder.ConfigurationOptions)
								{
									option.DocumentType = null;
								}
							}
						}

						foreach (var deviceFolder in folderList)
						{
							if (deviceFolder.SubFolders != null)
							{
								recurseDocTypes(deviceFolder.SubFolders);
							}
						}
					};

					recurseDocTypes(configureDeviceViewModel.Device.Folders);
					// Runs only after the document types are cleared, so the view model rebuilds
					// from the reduced set.
					viewModel.UpdateFolderConfiguration();
				}
				finally
				{
					app.traceSource.TraceEvent(TraceEventType.Stop, 0);
				}
			}

			/// <summary>
			/// Does the same page setup as the document types page, without any folder search or
			/// reset of document types.
			/// </summary>
			private void PrepareOptionsPage(SelectOptionsPage page, Wizard wizard)
			{
				app.traceSource.TraceEvent(TraceEventType.Start, 0, "PrepareOptionsPage");
				try
				{
					var viewModel = new SelectOptionsPageViewModel(this, wizard) { ConfigureDeviceViewModel = this.configureDeviceViewModel };
					page.SelectOptionsPageViewModel = viewModel;
					configureDeviceViewModel.SelectedFolder = configureDeviceViewModel.Device.Folders.FirstOrDefault();
				}
				finally
				{
					app.traceSource.TraceEvent(TraceEventType.Stop, 0);
				}
			}

			/// <summary>
			/// Navigates to the progress page before any work starts, so the progress view model is
			/// on screen while the update runs.
			/// </summary>
			async Task IWizardSink.OnFinishAsync(Wizard wizard)
			{
				app.traceSource.TraceEvent(TraceEventType.Start, 0, "OnFinishAsync");
				try
				{
					var progressViewModel = new ConfigureDeviceProgressViewModel(this) { ConfigureDeviceViewModel = configureDeviceViewModel, Caption = "Configuring", UserSessions = configureDeviceViewModel.UserSessions };
					var progressPage = new ProgressPage() { ConfigureDeviceProgressViewModel = progressViewModel };
					app.analyticsSubsystem.TrackWindow(AnalyticsPages.ConfigureProgress, wizard);
					wizard.Navigate(progressPage);

					// An exception thrown by an async event handler cannot reach the code that
					// raised the event. The outer catch therefore logs anything that
					// OnWizardFailed or the analytics call throws after the first failure.
					progressViewModel.Retry += async (a, b) =>
					{
						try
						{
							try
							{
								// OnRetry is called before the update, so the same progress view
								// model is reused for the new attempt.
								progressViewModel.OnRetry();

								await app.deviceManagement.UpdateConfigurationAsync(this.configureDeviceViewModel, progressViewModel);
							}
							catch (Exception e)
							{
								app.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while updating device configuration: {0}", e);

								app.analyticsSubsystem.TrackException(e);
								OnWizardFailed(wizard);
							}
						}
						catch (Exception ex)
						{
							app.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while updating device configuration: {0}", ex);
						}
					};

					// Closes the wizard first, then tells device management that configuration is
					// complete.
					progressViewModel.Finished += (a, b) =>
					{
						wizard.Close();

						app.deviceManagement.OnDeviceConfigurationComplete();
					};

					Action<IEnumerable<DeviceFolderViewModel>> recurse = null;

					// Walks the tree depth first, with each folder's own options before its
					// subfolders. Example: A with options a1 and a2 and subfolder A1 adds folders
					// A, A1 and options a1, a2, then A1's options.
					recurse = (list) =>
					{
						foreach (var folder in list)
						{
							progressViewModel.ServerFolders.Add(folder);
							foreach (var option in folder.ConfigurationOptions)
							{
								progressViewModel.ServerFolderOptions.Add(option);
							}

							if (folder.SubFolders != null)
							{
								recurse(folder.SubFolders);
							}
						}
					};

					recurse(configureDeviceViewModel.Device.Folders);

					// Only this first attempt is awaited here. Later attempts come from the Retry
					// handler above.
					await app.deviceManagement.UpdateConfigurationAsync(this.configureDeviceViewModel, progressViewModel);
				}
				catch (Exception e)
				{
					// Covers errors in setting up the progress page as well as in the first
					// update. Both lead to wizard.Failed.
					app.traceSource.TraceEvent(TraceEventType.Error, 0, "Error finishing configuration: {0}", e);

					app.analyticsSubsystem.TrackException(e);
					this.OnWizardFailed(wizard);
				}
				finally
				{
					app.traceSource.TraceEvent(TraceEventType.Stop, 0);
				}
			}

			/// <summary>
			/// Only notifies device management and returns a task that is already complete.
			/// </summary>
			Task IWizardSink.OnCancelledAsync(Wizard wizard)
			{
				this.app.deviceManagement.OnDeviceConfigurationCancelled();
				return Task.FromResult(0);
			}

			/// <summary>
			/// Only notifies device management and returns a task that is already complete.
			/// </summary>
			Task IWizardSink.OnFailedAsync(Wizard wizard)
			{
				this.app.deviceManagement.OnDeviceConfigurationFailed();
				return Task.FromResult(0);
			}

			/// <summary>
			/// All failure paths in this class reach wizard.Failed through this method.
			/// </summary>
			private void OnWizardFailed(Wizard wizard)
			{
				wizard.Failed();
			}

			void ISelectDeviceConfigurationSink.OnFailed(Wizard wizard, Exception e)
			{
				app.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while navigating the wizard: {0}", e);

				app.analyticsSubsystem.TrackException(e);
				OnWizardFailed(wizard);
			}

			/// <summary>
			/// Does nothing here. Retries during configuration go through the progress view model's
			/// Retry event.
			/// </summary>
			void ISelectDeviceConfigurationSink.OnRetry()
			{
			}

			/// <summary>
			/// A null user means no one is signed in, so the wizard is cancelled. Otherwise the new
			/// session becomes the current one for the configuration.
			/// </summary>
			Task ISessionListenerSink.OnSessionChangedAsync(UserSessionViewModel authenticatedUser, Operation operation)
			{
				if (authenticatedUser == null)
				{
					wizard.Cancel();
				}
				else
				{
					configureDeviceViewModel.CurrentSession = authenticatedUser;
				}
				return Task.FromResult(0);
			}

			/// <summary>
			/// Always reports success without checking the token.
			/// </summary>
			Task<bool> ISessionListenerSink.OnRenewSessionTokenAsync(UserSessionViewModel session, OAuthSessionToken sessionToken, Login login, CancellationToken cancellationToken)
			{
				return Task.FromResult(true);
			}

			/// <summary>
			/// Always reports success without checking the token.
			/// </summary>
			Task<bool> ISessionListenerSink.OnVerifyServerSessionAsync(OAuthSessionToken sessionToken, CancellationToken cancellationToken)
			{
				return Task.FromResult(true);
			}
		}

		/// <summary>
		/// Holds the recording functions for one foot pedal action: the one run on press, the one
		/// run while held, and the one run on release. Null means that phase does nothing.
		/// RepeatCancelsRelease is a flag stored with them.
		/// </summary>
		private class FootPedalProcedure
		{
			public readonly RecordingFunction? Press;
			public readonly RecordingFunction? Repeat;
			public readonly RecordingFunction? Release;
			public readonly bool RepeatCancelsRelease;

			public FootPedalProcedure(RecordingFunction? press, RecordingFunction? repeat, RecordingFunction? release, bool repeatCancelsRelease)
			{
				Press = press;
				Repeat = repeat;
				Release = release;
				RepeatCancelsRelease = repeatCancelsRelease;
			}
		}

		private partial class RecordingControllerViewModelPropertyFlows
		{
			/// <summary>
			/// Each readonly field is a flow for one recording controller property, and the type
			/// parameter gives the property's type. The bool? and TimeSpan? flows can also carry
			/// null.
			/// </summary>
			public readonly IFlow<bool> HasData;
			public readonly IFlow<bool?> IsCompact;
			public readonly IFlow<RecordedDictationViewModel> CurrentDictation;
			public readonly IFlow<PlaybackMode> CurrentPlaybackMode;
			public readonly IFlow<RecordingMode> CurrentRecordingMode;
			public readonly IFlow<UserSessionViewModel> CurrentSession;
			public readonly IFlow<TemplateViewModel> CurrentTemplate;
			public readonly IFlow<TemplateViewModel> SelectedTemplate;
			public readonly IFlow<TranscriptionViewModel> CurrentTranscription;
			public readonly IFlow<bool?> DragStarted;
			public readonly IFlow<bool> FieldsEntered;
			public readonly IFlow<bool> HasAudioError;
			public readonly IFlow<bool> HasChanged;
			public readonly IFlow<bool> IsDictationLoaded;
			public readonly IFlow<bool> IsSwitchingDictation;
			public readonly IFlow<bool> IsOnHoldScheduleView;
			public readonly IFlow<bool> IsUpdating;
			public readonly IFlow<bool> IsUpdatingAppointment;
			public readonly IFlow<bool> IsUpdatingDictation;
			public readonly IFlow<bool> IsUpdatingSchedule;
			public readonly IFlow<bool> IsUpdatingTemplates;
			public readonly IFlow<bool> IsUpdatingTranscriptions;
			public readonly IFlow<TimeSpan?> RecordingPosition;
			public readonly IFlow<DateTime> RequestedScheduleDate;
			public readonly IFlow<DateTime> CurrentScheduleDate;
			public readonly IFlow<RecordedDictationViewModel> SelectedScheduleDictation;
			public readonly IFlow<string> PromptText;
			public readonly IFlow<UserViewModel> SelectedUser;
			public readonly IFlow<DocumentTypeViewModel> SelectedDocumentType;
			public readonly IFlow<LocationViewModel> SelectedLocation;
		}
	}
}
