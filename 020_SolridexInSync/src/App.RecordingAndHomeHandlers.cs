/*
 * Handles callbacks from the recording controller and home controller view models for the
 * application object. Most handlers copy their argument into the shared viewModel or
 * homeControllerViewModel fields, or forward it to a delegate field that is then awaited. Viewing
 * the schedule first picks a default date from cached dictations and then loads the schedule.
 * Viewing a template does its cache lookup inside an operation run by operationSubsystem on a
 * background task. Home handlers either route tab changes to OnCurrentTabChangedAsync or reset the
 * options warning and favorites, and they report failures through OnUserSessionAttachFailed.
 */
using Solridex.InSync.Common;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.Archive;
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
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Recording.ViewModels;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Solridex.InSync
{
	#region App Definition

	/// <summary>
	/// Provides Application level events.
	/// </summary>
	public partial class App : Application, IArchiveManagementSink, ICacheManagementSink, IDeviceManagementSink,
		IAudioPlayerSubsystemListenerSink, IFootPedalSubsystemSink, IHomeControllerSink, IJobSubsystemListener,
		INetworkSubsystemListener, IOperationSubsystemSink, IPACSSubsystemListenerSink, IPreferencesListenerSink,
		ISessionListenerSink, IUploadListenerSink, IUploadManagementSink, IMicrophoneManagementSubsystemListenerSink, IPreferencesSink,
		ISystemTrayManagementSink, ITicketSubsystemSink, IVersionSubsystemSink, IWindowsHookSink
	{

        #region Controller View.Model Event Handlers

		private async Task RecordingControllerViewModel_OnViewScheduleSettingsAsync(RecordingControllerViewModel vm, UserSessionViewModel session, bool iii, Operation op)
		{
			try
			{
				// Collects recording dictations from the cache for the current session's user,
				// which feed the choice of default schedule date.
				var dictations = cacheManagement.FindRecordingDictations(viewModel.CurrentSession.User, true);
				// Each dictation's own AppointmentDate wins, and the cached appointment's date is
				// only a fallback. Dictations with neither date are dropped, and the rest are
				// sorted ascending. For example, dictation A dated the 10th and dictation B with
				// no date but an appointment on the 8th give the 8th as the first value.
				var dates = dictations
					.Select(dictation => new { dictation, appointment = dictation.Appointment == null ? null : cacheManagement.GetAppointment(dictation.Appointment) })
					.Select(a => new { a.dictation, appointmentDate = a.dictation.AppointmentDate ?? a.appointment?.AppointmentDate })
					.Where(a => a.appointmentDate != null)
					.OrderBy(a => a.appointmentDate)
					.Select(a => a.appointmentDate.Value);

				// If there are dictations with appointment dates, default the schedule date to the earliest one.  Otherwise, default the schedule date to Today
				if (dates.Count() > 0)
				{
					// Uses the DateTime property of the earliest appointment date found.
					viewModel.CurrentScheduleDate = dates.First().DateTime;
				}
				else
				{
					viewModel.CurrentScheduleDate = DateTime.Today;
				}

				// Loading runs only after CurrentScheduleDate is set, so the load sees the chosen
				// default date.
				await LoadScheduleAsync(vm, session, op);
			}
			catch (Exception ex)
			{
				// Any exception from the date lookup or from LoadScheduleAsync is logged and
				// swallowed, so the caller never sees the failure.
				traceSource.TraceEvent(TraceEventType.Error, 0, $"An error occurred while viewing the schedule settings: {ex}");
			}
		}

		private async Task RecordingControllerViewModel_OnViewTemplateFunctionAsync(RecordingControllerViewModel vm, TemplateViewModel template)
		{
			var session = vm.CurrentSession;

			// Casting both sides to object forces a reference comparison. Choosing the template
			// that is already current does nothing and starts no operation.
			if (session == null || template == null || (object)viewModel.CurrentTemplate == (object)template)
			{
				return;
			}

			var op = new Operation
			{
				Description = "Viewing Template",
			};

			try
			{
				// The work runs on the thread pool inside the operation. The lambda reports
				// DeviceManagementTransitions.Completed as an int back to the operation subsystem.
				await operationSubsystem.ExecuteAsync(op, innerOp =>
				{
					return Task.Run(() =>
					{
						// Try to find the template based on its ID.
						var instance = cacheManagement.GetTemplate(template.Id);

						// CurrentTemplate is set before the lookup result is checked. When the
						// cache has no match, the template still counts as current, but
						// RequestedTemplate keeps its previous value.
						viewModel.CurrentTemplate = template;

						// Otherwise, present its content in the viewer.
						if (instance == null)
						{
							Log.Debug("Cannot show template from appointment listing because it cannot be found.");
							return ((int)DeviceManagementTransitions.Completed);
						}

						viewModel.RequestedTemplate = instance;

						return ((int)DeviceManagementTransitions.Completed);
					});
				});
			}
			catch (OperationTransitionException ex)
			{
				// A transition failure sets SelectedTemplate back to whatever CurrentTemplate
				// holds at this point, so the selection matches the current template again.
				traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(viewTemplateFunctionAsync)}: {ex}");
				viewModel.SelectedTemplate = viewModel.CurrentTemplate;
			}
			catch (Exception ex)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(viewTemplateFunctionAsync)}: {ex}");
			}
		}

		private async Task RecordingControllerViewModel_OnRequestScheduleDateChangeFunction(RecordingControllerViewModel vm, DateTime i)
		{
			// Only the date part is kept. For example, 14:30 on a given day becomes midnight of
			// that day.
			viewModel.RequestedScheduleDate = i.Date;
			await Task.CompletedTask;
		}

		private async Task RecordingControllerViewModel_OnViewTranscriptionFunctionAsync()
		{
			await Task.CompletedTask;
		}

		#endregion

		#region Controller ViewModel listeners and handlers

		/// <summary>
		/// Our listener to sense setting the UpdatingDictation on the CurrentSession Dicatation
		/// so that we can update IsUpdating appropriately. Includes selection of User, Location, Document Type,
		/// Templates, Pallete settings.
		/// </summary>
		/// <param name="i">Whether the dictation is being updated.</param>
		/// <remarks>
		/// This module does NOT update UI. That logic is in the GUI View code that then watches IsUpdated for changes.
		/// </remarks>
		void ViewModelUpdatingStateChangedDelegate(bool i)
        {
            // Only copies the flag into the view model; watching it is left to whatever observes
            // IsUpdatingDictation.
            viewModel.IsUpdatingDictation = i;
        }

        void ViewModelOnSetSelectionInactiveAsync()
        {
            viewModel.IsUpdatingDictation = false;
        }

        /// <summary>
        /// These three async void handlers await the matching delegate fields, passing the shared
        /// viewModel rather than any sender.
        /// </summary>
        async void ViewModelSelectedLocationChangedAsyncDelegate(LocationViewModel i)
		{
			await selectedLocationChangedAsync.Invoke(viewModel, i);
		}

		async void ViewModelSelectedUserChangedAsyncDelegate(UserViewModel i)
		{
			await selectedUserChangedAsync.Invoke(viewModel, i);
		}

		async void ViewModelSelectedDocumentTypeChangedAsyncDelegate(DocumentTypeViewModel i)
		{
			await selectedDocumentTypeChangedAsync.Invoke(viewModel, i);
		}

		/// <summary>
		/// These set and clear handlers write straight to the selection properties, and a clear
		/// stores null.
		/// </summary>
		void ViewModelOnSetUserAsyncAsyncDelegate(UserViewModel i)
		{
			viewModel.SelectedUser = i;
		}

		void ViewModelOnClearUserAsyncAsyncDelegate()
		{
			viewModel.SelectedUser = null;
		}

		void ViewModelOnSetDocumentTypeAsyncAsyncDelegate(DocumentTypeViewModel i)
		{
			viewModel.SelectedDocumentType = i;
		}

		void ViewModelOnClearDocumentTypeAsyncAsyncDelegate()
		{
			viewModel.SelectedDocumentType = null;
		}

		void ViewModelOnSetLocationAsyncAsyncDelegate(LocationViewModel i)
		{
			viewModel.SelectedLocation = i;
		}

		void ViewModelOnClearLocationAsyncAsyncDelegate()
		{
			viewModel.SelectedLocation = null;
		}

		/// <summary>
		/// Play shows stop on the playback button and leaves the record icon unchanged. Record
		/// shows stop on the record button and play on the playback button. Any other mode shows
		/// play, and the record icon then follows the recording mode: Insert, Overwrite, or a
		/// generic record icon. The paths are WPF pack URIs into the InSync assembly's resources.
		/// </summary>
		private void ViewModelOnSetPaletteAllAsync()
		{
			switch (viewModel.CurrentPlaybackMode)
			{
				case PlaybackMode.Play:
					viewModel.TogglePlaybackImageSource = "/InSync;component/Resources/ic_media_stop.png";
					break;
				case PlaybackMode.Record:
					viewModel.ToggleRecordImageSource = "/InSync;component/Resources/ic_media_stop.png";
					viewModel.TogglePlaybackImageSource = "/InSync;component/Resources/ic_media_play.png";
					break;
				default:
					viewModel.TogglePlaybackImageSource = "/InSync;component/Resources/ic_media_play.png";
					switch(viewModel.CurrentRecordingMode)
					{
						case RecordingMode.Insert:
							viewModel.ToggleRecordImageSource = "/InSync;component/Resources/ic_media_record_insert.png";
							break;
						case RecordingMode.Overwrite:
							viewModel.ToggleRecordImageSource = "/InSync;component/Resources/ic_media_record_overwrite.png";
							break;
						default:
							viewModel.ToggleRecordImageSource = "/InSync;component/Resources/ic_media_record.png";
							break;
					}
					break;
			}
		}

		void ViewModelOnPlaybackModeChanged(PlaybackMode i)
		{
			updateButtonImages();
		}

		protected void ViewModelOnRecordingModeChanged(RecordingMode i)
		{
			// Refreshes the button images first, then stores the chosen mode in preferences.
			updateButtonImages();

			// When the user explicitly requests a new recording mode, maintain state so that this utilization
			// of that mode serves as the default behavior on the next recording.
			this.preferences.LastRecordingMode = i;
		}

		/// <summary>
		/// IsUpdating is true when any one of the template, appointment or transcription updating
		/// flags is true. For example, templates false, appointments true and transcriptions false
		/// give true.
		/// </summary>
		protected void ViewModelOnIsUpdatingChanged()
		{
			// combine template and appointments updates statuses.
			viewModel.IsUpdating = viewModel.IsUpdatingTemplates || viewModel.IsUpdatingAppointment || viewModel.IsUpdatingTranscriptions;
		}

		private async void RecordingControllerViewModel_OnViewTemplateAsync(
			Tuple<bool, TemplateViewModel> i)
		{
			// Only Item2, the template, is forwarded; the Boolean in Item1 is not read.
			await viewTemplateFunctionAsync.Invoke(viewModel, i.Item2);
		}

		void RecordingControllerViewModel_OnClearTemplateAsyncAsync()
		{
			viewModel.SelectedTemplate = null;
		}

		void RecordingControllerViewModel_OnSetTemplateAsyncAsync(
			TemplateViewModel i)
		{
			viewModel.SelectedTemplate = i;
		}

		async void RecordingControllerViewModel_OnRequestScheduleDateChangeAsync(DateTime i)
		{
			await requestScheduleDateChangeFunction.Invoke(viewModel, i);
		}

		void RecordingControllerViewModel_OnSetRequestedDateAsyncAsync(
			DateTime i)
		{
			viewModel.RequestedScheduleDate = i;
		}

		/// <summary>
		/// This and the following loading and selection callbacks ignore their argument and all
		/// call SetIsUpdating.
		/// </summary>
		void RecordingControllerViewModel_OnOnSetTemplateLoadingAsync(bool i)
		{
			SetIsUpdating();
		}

		void RecordingControllerViewModel_OnSetTemplateNewAsync()
		{
			SetIsUpdating();
		}

		void RecordingControllerViewModel_OnSetTranscriptionListLoadingAsync(bool i)
		{
			SetIsUpdating();
		}

		void RecordingControllerViewModel_OnSetSelectedTranscriptionAsync()
		{
			SetIsUpdating();
		}

		void RecordingControllerViewModel_OnSetAppointmentListLoadingAsync(bool i)
		{
			SetIsUpdating();
		}

		void RecordingControllerViewModel_OnSetSelectedAppointmentAsync()
		{
			SetIsUpdating();
		}

		async void RecordingControllerViewModel_OnDragStoppedAsync(RecordedDictationViewModel i)
		{
			await RecordingControllerViewModel_OnViewTranscriptionFunctionAsync();
		}

		void RecordingControllerViewModel_OnStopAsync(bool i)
		{
			// Sends the current dictation to the onDragStoppedAsync delegate and does not wait for
			// it to finish.
			onDragStoppedAsync.Invoke(viewModel, viewModel.CurrentDictation);
		}

		#endregion

		#region HomeController Event Handlers

		/// <summary>
		/// Handles the activity changed event for the top level navigation tabs view model.
		/// </summary>
		/// <param name="sender">The object that raised this event.</param>
		/// <param name="e">The arguments used by the event handler.</param>
		private async void OnCurrentTabChanged(object sender, EventArgs e)
		{
			// Passes both the new tab and the previously current tab, together with the home state
			// objects and the operation subsystem.
			await OnCurrentTabChangedAsync(homeControllerViewModel, myAccountInformationViewModel, operationSubsystem,
                                           homeControllerViewModel.CurrentTab, homeControllerViewModel.LastCurrentTab);
		}

		/// <summary>
		/// Processes a tab change without any home controller state.
		/// </summary>
		private async void OnCurrentTabReset()
		{
			// Every argument is null, so the shared tab-change logic runs with no home controller,
			// account view model, operation subsystem or tab values.
			await OnCurrentTabChangedAsync(null, null, null, default(HomeTabs?), default(HomeTabs?));
		}

		async void HomeController_OnPopulateMyAccountInformationAsync()
		{
			try
			{
				// The warning flag is cleared and favorites are requested before the account
				// information is populated. A failure in any step goes to
				// OnUserSessionAttachFailed.
				homeControllerViewModel.OptionsHasWarning = false;
				homeControllerViewModel.DoGetUserFavorites();

				await PopulateMyAccountInformationAsync(myAccountInformationViewModel);
				await ViewUplinkDetailsAsync();
			}
			catch (Exception ex)
			{
				OnUserSessionAttachFailed(ex);
			}
		}

		private async void HomeController_OnCancelOptionsAsync()
		{
			try
			{
				// If the user modified options while the home screen was active, then abandon those changes.
				if (homeControllerViewModel.CurrentTab == HomeTabs.Options)
				{
					// Options edits are cancelled before the tab switches to Home, so the cancel
					// step still sees the options that were being edited.
					await OnCancelOptionsAsync(homeControllerViewModel.Options);
					homeControllerViewModel.CurrentTab = HomeTabs.Home;
				}
				// If the user is currently recording, return to the home tab.
				else if (homeControllerViewModel.CurrentTab == HomeTabs.Record)
				{
					// From the Record tab the view simply returns to Home; any other tab is left
					// unchanged.
					homeControllerViewModel.CurrentTab = HomeTabs.Home;
				}

                // Reset the flag for the dot and the favorites
                homeControllerViewModel.OptionsHasWarning = false;
				// This runs for every tab once the tab handling above has finished without an
				// exception.
				homeControllerViewModel.DoGetUserFavorites();
			}
			catch (Exception ex)
			{
				OnUserSessionAttachFailed(ex);
			}
		}

		#endregion
	}
    #endregion
}
