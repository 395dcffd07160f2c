/*
 * Handles several home-window and login requests for the App: moving the schedule to another date,
 * selecting a dictation, showing a template, syncing microphone button choices, foot pedal option
 * helpers, the region (server) selection and add-region dialogs, and cancelling a web login.
 * CreateSelectRegionViewModel builds a view model whose commands change it in place and set
 * IsDone. One of those commands runs AddRegionAsync, which opens the add-region dialog; AddRegion
 * or CancelAddRegion fill that dialog's view model. Most failures are written to traceSource, and
 * the user sees a message box through DisplayMessage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Solridex.InSync
{
    using Solridex.InSync.Microphones;
    using Solridex.InSync.Subsystems.Archive;
    using Solridex.InSync.Subsystems.AudioPlayer;
    using Solridex.InSync.Subsystems.CacheManagement;
    using Solridex.InSync.Subsystems.Connections.Entities;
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
    using Solridex.InSync.Windows.Home.Sinks;
    using Solridex.InSync.Windows.Home.ViewModels;
    using Solridex.InSync.Windows.Regions.ViewModels;

    public partial class App : Application,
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
        /// Does nothing when there is no current session or when i equals the date already shown.
        /// Otherwise, inside an operation, it assigns the new date and then reloads the schedule
        /// for the same session.
        /// </summary>
        private async Task RequestScheduleDateChangeFunctionAsync(DateTime i)
        {
            // The session is read once, so the operation delegate uses this same instance even if
            // CurrentSession changes while awaiting.
            var session = this.viewModel.CurrentSession;
            if (session != null && i != this.viewModel.CurrentScheduleDate)
            {
                var op = new Operation() { Description = "Move to Date" };
                try
                {
                    await this.operationSubsystem.ExecuteAsync(op, async (operation) =>
                    {
                        // The date is assigned before LoadScheduleAsync runs, so the view model
                        // passed to the load already holds the new date.
                        this.viewModel.CurrentScheduleDate = i;
                        await this.LoadScheduleAsync(this.viewModel, session, operation);
                    });
                }
                catch (OperationTransitionException e)
                {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in requestScheduleDateChangeFunction: {e}");
                    // Sets the requested date back to whatever CurrentScheduleDate holds now, so
                    // the two match again after a failed transition.
                    this.viewModel.RequestedScheduleDate = this.viewModel.CurrentScheduleDate;
                }
                catch (Exception e)
                {
                    // Any other failure is only logged, and RequestedScheduleDate keeps the value
                    // that was asked for.
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in requestScheduleDateChangeFunction: {e}");
                }
            }
        }

        /// <summary>
        /// Wraps SelectDictationAsync so no exception escapes to the caller. A failure is logged
        /// and reported to the user.
        /// </summary>
        private async Task SelectScheduleDictationAsync()
        {
            try
            {
                await this.SelectDictationAsync(this.viewModel);
            }
            catch (Exception exception)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(this.SelectScheduleDictationAsync)}: {exception}");
                this.DisplayMessage("Unable to load dictation.", "Load Failed", MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task with 0. The recording
        /// controller's template is set before ViewTemplate is called.
        /// </summary>
        private Task<int> ViewTemplateFunctionAsync(TemplateViewModel template, UserSessionViewModel session, Operation op)
        {
            this.recordingControllerViewModel.CurrentTemplate = template;

            this.ViewTemplate(this.viewModel, template, session, op);
            return Task.FromResult(0);
        }

        /// <summary>
        /// For each microphone view model, looks up the connected microphone with the same type and
        /// Id and recomputes the selected button for each of its buttons. It returns early when the
        /// settings or their Microphones list are null. It skips microphones that are not
        /// configurable and those whose Buttons list is null.
        /// </summary>
        void UpdateMicrophoneButtonSelections(List<IMicrophone> connectedMicrophones, MicrophoneSettingsViewModel microphoneSettingsViewModel)
        {
            var microphones = microphoneSettingsViewModel?.Microphones;
            if (microphones == null)
            {
                return;
            }

            foreach (var microphoneViewModel in microphones)
            {
                // When no connected microphone matches, this yields null, and the type test below
                // then fails, so the entry is skipped.
                var microphone = connectedMicrophones.FirstOrDefault(i => i.MicrophoneType == microphoneViewModel.MicrophoneType && i.Id == microphoneViewModel.Identifier);
                if (!(microphone is IConfigurableMicrophone))
                {
                    continue;
                }

                var buttons = microphoneViewModel.Buttons;
                if (buttons == null)
                {
                    continue;
                }

                foreach (var button in buttons)
                {
                    // Maps the button's function to a device button using the PowerMic and
                    // microphone preferences. SelectedButton becomes null when there is no mapping
                    // or when the mapped value is not among AvailableButtons.
                    var action = MicrophoneExtensions.ToMicrophoneButton(button.DeviceButtonFunction, microphone, this.preferences.PowerMicSettings, this.preferences.MicrophoneSettings);
                    button.SelectedButton = action.HasValue
                        ? button.AvailableButtons.FirstOrDefault(i => i.Value == action.Value)
                        : null;
                }
            }
        }

        void MarkOptionsChanged(OptionsViewModel options)
        {
            options.HasChanged = true;
        }

        /// <summary>
        /// Has the same effect as the single-argument overload; the action argument is not read.
        /// </summary>
        void MarkOptionsChanged(OptionsViewModel options, FootPedalAction action)
        {
            options.HasChanged = true;
        }

        /// <summary>
        /// Returns a closure over options and vm, so ClearFootPedalOperation runs only when the
        /// action is invoked.
        /// </summary>
        Action CreateClearFootPedalOperationAction(OptionsViewModel options, FootPedalOperationViewModel vm)
        {
            return () => this.ClearFootPedalOperation(options, vm);
        }

        SelectRegionViewModel CreateSelectRegionViewModel()
        {
            // Lists a server if it is not hidden, if hidden servers are requested, or if its Id is
            // currentServerId. A null IsHidden counts as hidden. For example, a server with
            // IsHidden null and a different Id is left out unless showHiddenServers is true.
            Func<string, bool, ObservableCollection<ServerViewModel>> createServerViewModel = (currentServerId, showHiddenServers) => new ObservableCollection<ServerViewModel>(ViewModelFactory
                .Create<Server, ServerViewModel>(this.connectionSettingsSubsystem.Servers.Where(i => !(i.IsHidden ?? true) || showHiddenServers || i.Id == currentServerId), i => ViewModelFactory.Create(i)));

            var initialServer = this.connectionSettingsSubsystem.CurrentServer;
            // Hidden servers are excluded at first, except for the current server, which stays
            // visible so it can still be seen.
            var servers = createServerViewModel(initialServer?.Id, false);

            // The predicate marks the current server and is false for every server when there is
            // no current server Id.
            var selectRegionViewModel = new SelectRegionViewModel(servers, i => initialServer?.Id != null && i.Id == initialServer.Id);

            selectRegionViewModel.CancelCommand = new RelayCommand(parameter =>
            {
                try
                {
                    // Clearing Server before setting IsDone lets the caller tell a cancel (null)
                    // from a confirmed choice.
                    selectRegionViewModel.Server = null;
                    selectRegionViewModel.IsDone = true;
                }
                catch (Exception exception)
                {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in Cancel: {exception}");
                    this.DisplayMessage("Unable to cancel region selection.", "Error", MessageBoxImage.Error);
                }
            });
            
            selectRegionViewModel.ConfirmCommand = new RelayCommand(parameter =>
            {
                try
                {
                    // Confirm leaves Server set to whatever the user selected.
                    selectRegionViewModel.IsDone = true;
                }
                catch (Exception exception)
                {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in SelectRegion: {exception}");
                    this.DisplayMessage("Unable to select region.", "Error", MessageBoxImage.Error);
                }
            });

            // The token is taken once when the view model is built and is reused by every later
            // add-region request.
            var cancellationToken = this.cancellationTokenSource.Token;
           
            selectRegionViewModel.ShowHiddenCommand = new RelayCommand(parameter =>
            {
                try
                {
                    // Rebuilds the list with hidden servers included and keeps the selection by
                    // Id. If that Id is no longer listed, it falls back to the first server, or to
                    // null when the list is empty. Adding regions is then allowed.
                    var currentServerId = selectRegionViewModel.Server?.Id;

                    selectRegionViewModel.Servers = createServerViewModel(currentServerId, true);
                    selectRegionViewModel.Server = selectRegionViewModel.Servers.FirstOrDefault(i => i.Id == currentServerId) ?? selectRegionViewModel.Servers.FirstOrDefault();
                    selectRegionViewModel.IsAddAllowed = true;
                }
                catch (Exception exception)
                {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in ShowHiddenOptions: {exception}");
                    this.DisplayMessage("Unable to show hidden options.", "Error", MessageBoxImage.Error);
                }
            });
            // The async lambda relies on AddRegionAsync handling its own exceptions.
            selectRegionViewModel.AddRegionCommand = new RelayCommand(async parameter => await AddRegionAsync());

            // A null result means nothing was added. A server whose Id is already listed has its
            // name and address updated in place; otherwise it is appended. Either way it becomes
            // the selected server and is then saved through UpdateServerAsync.
            async Task AddRegionAsync()
            {
                try
                {
                    var addRegionViewModel = this.CreateAddRegionViewModel();
                    var addedServerViewModel = await this.AskToAddRegionAsync(addRegionViewModel, cancellationToken);

                    if (addedServerViewModel != null)
                    {
                        var currentServers = selectRegionViewModel.Servers;

                        var matchingServer = currentServers.FirstOrDefault(i => i.Id == addedServerViewModel.Id);
                        if (matchingServer != null)
                        {
                            // Update Values
                            matchingServer.Name = addedServerViewModel.Name;
                            matchingServer.Address = addedServerViewModel.Address;

                            // Update ViewModel
                            selectRegionViewModel.Server = matchingServer;
                        }
                        else
                        {
                            // Update List
                            currentServers.Add(addedServerViewModel);

                            // Update ViewModel
                            selectRegionViewModel.Server = addedServerViewModel;
                        }

                        // Saves a model built from the view model only after the list and the
                        // selection have been updated.
                        await this.connectionSettingsSubsystem.UpdateServerAsync(ModelFactory.Create(addedServerViewModel));
                    }
                }
                catch (Exception exception)
                {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(AddRegionAsync)}: {exception}");
                    this.DisplayMessage("Unable to add region.", "Error", MessageBoxImage.Error);
                }
            }

            return selectRegionViewModel;
        }

        /// <summary>
        /// Clears Server before setting IsDone, so the dialog ends with no server.
        /// </summary>
        void CancelAddRegion(AddRegionViewModel addRegionViewModel)
        {
            try
            {
                addRegionViewModel.Server = null;
                addRegionViewModel.IsDone = true;
            }
            catch (Exception exception)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in Cancel: {exception}");
                this.DisplayMessage("Unable to cancel add region.", "Error", MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// A new server gets the largest SortPriority and IsHidden true. With the filter in
        /// CreateSelectRegionViewModel, it appears only when hidden servers are shown or when it is
        /// the current server.
        /// </summary>
        void AddRegion(AddRegionViewModel addRegionViewModel, string id, string name, Uri address)
        {
            try
            {
                addRegionViewModel.Server = new ServerViewModel()
                {
                    Id = id,
                    Name = name,
                    Address = address,
                    SortPriority = int.MaxValue,
                    IsHidden = true
                };
                addRegionViewModel.IsDone = true;
            }
            catch (Exception exception)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in Add: {exception}");
                this.DisplayMessage("Unable to add region.", "Error", MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// DidCancel is set before the token is cancelled, so callbacks registered on the token
        /// already see the flag. The Start and Stop trace events surround the attempt, and Stop is
        /// written even when it fails.
        /// </summary>
        void CancelWebLogin(WebLoginViewModel webLoginViewModel, CancellationTokenSource loginCancellationTokenSource)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "Cancel");
            try
            {
                webLoginViewModel.DidCancel = true;
                loginCancellationTokenSource.Cancel();
            }
            catch (Exception exception)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in Cancel: {exception}");
                this.DisplayMessage("Unable to cancel login.", "Cancel Failed", MessageBoxImage.Error);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
    }
}
