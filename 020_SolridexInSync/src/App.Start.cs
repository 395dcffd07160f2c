/*
 * Sets up the running program in stages: the folder native libraries load from, the server
 * (region) it talks to, and the view models behind the home window, the options pages and the
 * recording screen. InitializeRegionAsync keeps a saved server or asks the user for one, and
 * UpdateRegionAsync saves a new server, starts a fresh process and exits this one.
 * InitializeViewModelsAsync builds the home controller first, because the dictation log, the
 * options and the switch-user logic take it, then links the pages to it and registers property
 * handlers. The recording screen's commands run their work through the operation subsystem, and
 * its property handlers (schedule entry, date, template, user, document type, location) call the
 * other App methods shown here. OnHomeUserSessionChanged passes a changed session on to the pages
 * that show it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Solridex.DataFlow;
using Solridex.InSync.Common;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.Home;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.InSync.Windows.Recording;
using Solridex.InSync.Windows.Recording.ViewModels;
using Solridex.InSync.Windows.Regions.ViewModels;

namespace Solridex.InSync
{
    /// <summary>
    /// The start of the application: native libraries, the region, and the view models the windows
    /// bind to.
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Win32 SetDllDirectory puts one folder into the process's DLL search path, ahead of the
        /// current directory, and returns false on failure. A later call replaces the folder set by
        /// an earlier one. CharSet.Unicode binds the wide-character entry point, so paths with
        /// non-ASCII characters pass through unchanged.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetDllDirectory(string lpPathName);

        /// <summary>
        /// Native libraries the program loads (the recorder's DSSFormat.dll) are looked up in the
        /// program's folder first, whatever folder the program was started from.
        /// </summary>
        private void AddNativeDllRoutines(StartupEventArgs e)
        {
            // Has to run before the first native call, because the search path only matters for
            // DLLs that are not loaded yet. The StartupEventArgs parameter is not read.
            SetDllDirectory(this.ApplicationPath);
        }

        /// <summary>
        /// A server chosen in an earlier run stays current. Otherwise the user picks one; false
        /// means none was picked.
        /// </summary>
        private async Task<bool> InitializeRegionAsync(CancellationToken cancellationToken)
        {
            // The Start and Stop events bracket the method in the trace. The finally block writes
            // Stop on every way out, including both early returns and a thrown exception.
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(InitializeRegionAsync));
            try
            {
                // A non-null CurrentServer means the settings already hold a server, so no dialog
                // is shown and true is returned at once.
                if (this.connectionSettingsSubsystem.CurrentServer != null)
                {
                    return true;
                }

                // The same token goes both to the view model and to the prompt.
                var selectRegionViewModel = this.CreateSelectRegionViewModel(cancellationToken);
                // The hidden main window can't own the dialog, so it has no owner.
                var server = await this.AskForRegionAsync(selectRegionViewModel, null, cancellationToken);
                // A null result means no server was chosen, so nothing is saved and false goes
                // back to the caller.
                if (server == null)
                {
                    return false;
                }

                // Only the Id of the picked server is handed to the subsystem, which sets the
                // current server from it.
                await this.connectionSettingsSubsystem.InitializeCurrentServerAsync(server.Id);
                // CurrentServer is read again rather than assumed set, so an Id that did not lead
                // to a current server still yields false.
                return this.connectionSettingsSubsystem.CurrentServer != null;
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The running program keeps its server. The new one is saved as current, and a new copy
        /// started with CHANGE_SERVER waits until this one has exited before it starts on it.
        /// </summary>
        private async Task UpdateRegionAsync(ServerViewModel newServer, CancellationToken cancellationToken)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(UpdateRegionAsync));
            try
            {
                // The save is awaited before the new process starts, so the settings are written
                // before the new copy can read them.
                await this.connectionSettingsSubsystem.SaveSettingsForServerChangeAsync(newServer.Id);
                // The new process runs the same executable, located through the running assembly,
                // with CHANGE_SERVER as its argument.
                this.StartProcess(Assembly.GetExecutingAssembly().Location, StartupArguments.CHANGE_SERVER.ToString(), false);
                // Exiting is the last step. If the save or the launch throws, this line is skipped
                // and the program keeps running on its current server.
                await this.ExitAppAsync();
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Builds the view models of the home window, the options and the recording screen, and
        /// fills the options from the preferences.
        /// </summary>
        private async Task InitializeViewModelsAsync()
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(InitializeViewModelsAsync));
            try
            {
                // The session is read once and handed to the home, log, recording and controller
                // view models, so they all start out with the same object. Later changes arrive
                // through OnHomeUserSessionChanged.
                var session = this.sessionSubsystem.GetCurrentSession();

                // Created first, because the dictation log, the options and the connected-devices
                // view model all take this controller in their constructors.
                this.homeControllerViewModel = new HomeControllerViewModel(this, this.operationSubsystem);

                // UncompletedDictations starts at 0 and is set again from the recording controller
                // each time OnHomeUserSessionChanged runs.
                this.homeViewModel = new HomeViewModel
                {
                    VersionNumber = this.Version,
                    UncompletedDictations = 0,
                    UserSession = session,
                    ConnectionStatus = this.networkSubsystem.NetworkStatus,
                };
                // The record button always asks StartDictationAsync for a new dictation
                // (createNew: true).
                this.homeViewModel.RecordDictationCommand = new ActionCommand(async () => await this.StartDictationAsync(createNew: true));
                // A region change from the home window cannot be cancelled, hence
                // CancellationToken.None.
                this.homeViewModel.ChangeRegionCommand = new ActionCommand(async () => await this.ChangeRegionAsync(CancellationToken.None));
                // Both the URL and the session are read when the command runs, not when it is
                // built, so the link opens for whoever is signed in at that moment.
                this.homeViewModel.OpenInQuiry = new ActionCommand(() => this.OnOpenInQuiry(this.homeViewModel.InQuiryURL, this.sessionSubsystem.GetCurrentSession()));
                // Same as OpenInQuiry, except that the URL arrives as the command parameter.
                this.homeViewModel.OpenWeb = new ActionCommand<string>(url => this.OnOpenInQuiry(url, this.sessionSubsystem.GetCurrentSession()));

                // EnableSaveDictation is copied from the preferences once, here at start.
                this.dictationLogViewModel = new DictationLogViewModel(this.homeControllerViewModel)
                {
                    EnableSaveDictation = this.preferences.EnableSaveDictation,
                    UserSession = session,
                };

                // Needs homeControllerViewModel, which is assigned above. Moving this call earlier
                // would pass null to the OptionsViewModel constructor.
                this.optionsViewModel = this.CreateOptionsViewModel();

                // Stays ahead of CreateRecordingControllerViewModel and the SwitchUserViewModel
                // assignment below, because both of them read switchUserViewModel.
                this.CreateSwitchUserControllerViewModel();

                this.recordingControllerViewModel = this.CreateRecordingControllerViewModel(session);

                // Links the controller to each page view model built above. ConnectedDevices gets
                // a new view model over the App's ConnectedDevices list.
                var homeController = this.homeControllerViewModel;
                homeController.Home = this.homeViewModel;
                homeController.DictationLog = this.dictationLogViewModel;
                homeController.ConnectedDevices = new ConnectedDevicesViewModel(homeController) { ConnectedDevices = this.ConnectedDevices };
                homeController.Options = this.optionsViewModel;
                homeController.SwitchUserViewModel = this.switchUserViewModel;
                homeController.RecordingController = this.recordingControllerViewModel;
                homeController.UserSession = session;

                // A new user session reaches every page that shows it.
                var homeControllerSource = new Source<HomeControllerViewModel>();
                // When UserSession has a value, the first handler passes it on. The second handler
                // passes null, so the pages are cleared when the controller has no session.
                homeControllerSource.Property(nameof(HomeControllerViewModel.UserSession), i => i.UserSession).Attach(
                    userSession => this.OnHomeUserSessionChanged(userSession),
                    () => this.OnHomeUserSessionChanged(null));
                // The handler is attached before Fill, so it is in place by the time the source
                // has a controller to watch.
                homeControllerSource.Fill(homeController);

                // A changed tab runs the prompts and loads of the tab left and the tab shown.
                homeController.PropertyChanged += async (sender, e) =>
                {
                    // Other property names are ignored. LastCurrentTab is passed along with
                    // CurrentTab, so the handler knows both the tab left and the tab shown.
                    if (e.PropertyName == nameof(HomeControllerViewModel.CurrentTab))
                    {
                        await this.OnCurrentTabChangedAsync(homeController, homeController.Options.MyAccountInformation, this.operationSubsystem, homeController.CurrentTab, homeController.LastCurrentTab);
                    }
                };

                // "Show details" shows or hides the log's patient columns at once.
                this.dictationLogViewModel.PropertyChanged += (sender, e) =>
                {
                    // Only this property rebuilds the grid; other changes on the log leave the
                    // columns as they are.
                    if (e.PropertyName == nameof(DictationLogViewModel.DisplayDetailedInformation))
                    {
                        this.BuildDictationLogGrid();
                    }
                };

                // Started only now, after all the pages are attached to the controller and the
                // handlers above are registered. The options flow starts before the controller's.
                this.optionsViewModel.InitializeDataFlow();
                homeController.InitializeDataFlow();

                this.PopulateOptionsFromPreferences(this.optionsViewModel);
                // Cleared after the fill, so the values loaded from the preferences count as the
                // starting point and not as user edits.
                this.optionsViewModel.HasChanged = false;

                await Task.CompletedTask;
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The pages of the options, each with its commands. The lists of options and pedals are
        /// filled from the preferences later.
        /// </summary>
        private OptionsViewModel CreateOptionsViewModel()
        {
            // homeControllerViewModel must already be set; InitializeViewModelsAsync creates it
            // before calling this.
            var options = new OptionsViewModel(this.homeControllerViewModel, this.cacheManagement);

            // One unselected entry for each OptionTypes value, in the order Enum.GetValues returns
            // them (sorted by underlying value). The first entry becomes the page shown, or null
            // if there are none.
            options.OptionsList = new ObservableCollection<SelectableOptionViewModel<OptionTypes>>(
                Enum.GetValues(typeof(OptionTypes)).Cast<OptionTypes>().Select(i => new SelectableOptionViewModel<OptionTypes>(i, i.ToDisplayText(), false)));
            options.SelectedOptions = options.OptionsList.FirstOrDefault();

            // Save goes through the operation subsystem with ShouldWaitWhenBusy set to true.
            // Cancel below calls DoCancelOptionsAsync directly, outside that subsystem.
            options.SaveOptionsCommand = new ActionCommand(async () =>
            {
                var operation = new Operation { Description = "Save Options", ShouldWaitWhenBusy = true };
                await this.operationSubsystem.ExecuteAsync(operation, op => this.DoSaveOptionsAsync(options, op));
            });
            options.CancelOptionsCommand = new ActionCommand(async () => await this.DoCancelOptionsAsync(options));

            options.RecordingSettings = new RecordingSettingsViewModel
            {
                RecordingPreferences = this.preferences.GetRecordingPreferences()
            };
            // The reset commands read this page's RecordingPreferences at the moment they run, so
            // they act on whatever object the page then holds.
            options.RecordingSettings.DisplaySoundSettings = new ActionCommand(this.OnDisplaySoundSettings);
            options.RecordingSettings.ResetAudioCues = new ActionCommand(() => this.OnResetAudioCues(options.RecordingSettings.RecordingPreferences));
            options.RecordingSettings.ResetHotKeys = new ActionCommand(() => this.OnResetHotKeys(options.RecordingSettings.RecordingPreferences));

            // Each PowerMic button offers every command. Reset puts back the same list after asking.
            var powerMicCommands = new ObservableCollection<PowerMicButtonCommandViewModel>
            {
                ViewModelFactory.Create(MicrophoneButton.Complete),
                ViewModelFactory.Create(MicrophoneButton.FastFoward),
                ViewModelFactory.Create(MicrophoneButton.Hold),
                ViewModelFactory.Create(MicrophoneButton.JumpToStart),
                ViewModelFactory.Create(MicrophoneButton.JumpToEnd),
                ViewModelFactory.Create(MicrophoneButton.NewDictation),
                ViewModelFactory.Create(MicrophoneButton.TogglePlay),
                ViewModelFactory.Create(MicrophoneButton.ToggleRecord),
                ViewModelFactory.Create(MicrophoneButton.RecordMode),
                ViewModelFactory.Create(MicrophoneButton.RecordingWindow),
                ViewModelFactory.Create(MicrophoneButton.Rewind),
                ViewModelFactory.Create(MicrophoneButton.Stat),
                ViewModelFactory.Create(MicrophoneButton.HoldRecord),
            };
            options.PowerMicSettings = new PowerMicSettingsViewModel { PowerMicCommands = powerMicCommands };
            options.PowerMicSettings.ResetSettings = new ActionCommand(() =>
            {
                // OK is the default button. Any other result, such as Cancel or closing the box,
                // leaves the command list as it is. The box is owned by the active window.
                if (MessageBox.Show(this.GetActiveWindow(), "The PowerMic settings will be reset. Are you sure you want to do this?", "Reset PowerMic Settings", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK)
                    options.PowerMicSettings.PowerMicCommands = powerMicCommands;
            });
            // The RecMic and SpeechMike pages start as empty view models, with no commands
            // attached here.
            options.RecMicSettings = new MicrophoneSettingsViewModel();
            options.SpeechMikeSettings = new MicrophoneSettingsViewModel();

            // PACSSettings is read from the options, not built here, so it must already be
            // non-null when the options are constructed.
            var pacsSettings = options.PACSSettings;
            // The port list and the XML list are each built from their own extension method over
            // PACSActionTypes, using the display text of each value.
            pacsSettings.PACSPortActionList = new ObservableCollection<SelectableOptionViewModel<PACSActionTypes>>(
                PACSActionTypesExtensions.GetPortActionTypes().Select(i => new SelectableOptionViewModel<PACSActionTypes>(i, i.ToDisplayText())));
            pacsSettings.PACSXmlActionList = new ObservableCollection<SelectableOptionViewModel<PACSActionTypes>>(
                PACSActionTypesExtensions.GetXmlActionTypes().Select(i => new SelectableOptionViewModel<PACSActionTypes>(i, i.ToDisplayText())));
            pacsSettings.SelectPACSFolder = new ActionCommand(() => this.DoSelectPACSFolder(pacsSettings));
            pacsSettings.AddPACSField = new ActionCommand(async () => await this.AddPACSFieldMappingAsync(pacsSettings));
            // SelectedPACSField is read when the command runs, so Edit acts on the row selected at
            // that moment.
            pacsSettings.EditPACSField = new ActionCommand(async () => await this.EditPACSFieldMappingAsync(pacsSettings, pacsSettings.SelectedPACSField));
            pacsSettings.DeletePACSField = new ActionCommand(() =>
            {
                // Delete does nothing when no row is selected or the selected row is not a
                // PACSMessageField.
                if (pacsSettings.SelectedPACSField is Subsystems.Preferences.PACSMessageField field)
                {
                    this.DeletePACSField(pacsSettings, field);
                }
            });

            // Select All and Deselect All tick or clear every favourite of their list, once it is loaded.
            var myFavorites = options.MyFavorites;
            // Each of the two lists gets one flow, shared by its Select and Deselect commands.
            // Each command receives its list as the argument.
            var myFavoritesSource = new Source<MyFavoritesViewModel>();
            var favoriteDocumentTypes = myFavoritesSource.PropertyNotNull(nameof(MyFavoritesViewModel.FavoriteDocumentTypes), i => i.FavoriteDocumentTypes);
            var favoriteLocations = myFavoritesSource.PropertyNotNull(nameof(MyFavoritesViewModel.FavoriteLocations), i => i.FavoriteLocations);
            myFavorites.SelectAllFavoriteDocumentTypes = CommandFactory.Create(favoriteDocumentTypes, list => this.SelectAllFavorites(myFavorites, list, true));
            myFavorites.DeselectAllFavoriteDocumentTypes = CommandFactory.Create(favoriteDocumentTypes, list => this.SelectAllFavorites(myFavorites, list, false));
            myFavorites.SelectAllFavoriteLocations = CommandFactory.Create(favoriteLocations, list => this.SelectAllFavorites(myFavorites, list, true));
            myFavorites.DeselectAllFavoriteLocations = CommandFactory.Create(favoriteLocations, list => this.SelectAllFavorites(myFavorites, list, false));
            // Fill comes after all four commands are built on the source.
            myFavoritesSource.Fill(myFavorites);

            var myAccountInformation = options.MyAccountInformation;
            // Updating the e-mail runs on the home controller, while resending the verification
            // runs on App.
            myAccountInformation.UpdateEmail = new ActionCommand(async () => await this.homeControllerViewModel.DoUpdateEmailAsync(myAccountInformation));
            myAccountInformation.ResendVerificationEmail = new ActionCommand(async () => await this.SendVerificationEmailAsync(myAccountInformation));
            // Cancel clears only NewEmail, VerifyEmail and ErrorMessage; nothing else on the
            // account view model is touched.
            myAccountInformation.CancelUpdateEmail = new ActionCommand(() =>
            {
                myAccountInformation.NewEmail = null;
                myAccountInformation.VerifyEmail = null;
                myAccountInformation.ErrorMessage = null;
            });

            return options;
        }

        /// <summary>
        /// The recording screen and its commands. Each command runs its work as an operation, so
        /// two never overlap.
        /// </summary>
        private RecordingControllerViewModel CreateRecordingControllerViewModel(UserSessionViewModel session)
        {
            // PromptLabel and PromptTextLength start out set for the PatientID prompt, with no
            // second argument given to GetPromptTypeLabel.
            var recordingController = new RecordingControllerViewModel(this, session)
            {
                RecordingPreferences = this.preferences.GetRecordingPreferences(),
                SelectedScheduleSort = this.preferences.CurrentScheduleSort,
                SwitchUserViewModel = this.switchUserViewModel,
                PromptLabel = this.GetPromptTypeLabel(DocumentTypePromptType.PatientID, null),
                PromptTextLength = this.GetPromptTextLength(DocumentTypePromptType.PatientID),
            };

            var source = new Source<RecordingControllerViewModel>();
            // dictationLoaded watches IsDictationLoaded, cast to bool?, with true passed as the
            // value it checks for. hasSession watches CurrentSession for non-null. Both feed the
            // commands built below.
            var dictationLoaded = source.PropertyHasValue(nameof(RecordingControllerViewModel.IsDictationLoaded), i => (bool?)i.IsDictationLoaded, true);
            var hasSession = source.PropertyNotNull(nameof(RecordingControllerViewModel.CurrentSession), i => i.CurrentSession);

            // Three helpers. OnController hands the work the controller, OnDictation the loaded
            // flag (which the work ignores), and OnSession the current session. Each builds a new
            // Operation with the given description and runs through the operation subsystem.
            ICommand OnController(string description, Func<RecordingControllerViewModel, Operation, Task> func) =>
                AsyncCommand.Create(source, func, new Operation { Description = description }, this.operationSubsystem);
            ICommand OnDictation(string description, Func<Operation, Task> func) =>
                AsyncCommand.Create(dictationLoaded, (bool loaded, Operation op) => func(op), new Operation { Description = description }, this.operationSubsystem);
            ICommand OnSession(string description, Func<UserSessionViewModel, Operation, Task> func) =>
                AsyncCommand.Create(hasSession, func, new Operation { Description = description }, this.operationSubsystem);

            // Playback and recording
            recordingController.Play = OnDictation("Play", op => { this.audioPlayerSubsystem.Play(); return Task.CompletedTask; });
            // In Record mode, Pause ends the recording with StopRecordingAsync; in any other mode
            // it pauses playback.
            recordingController.Pause = OnDictation("Pause", async op =>
            {
                if (this.audioPlayerSubsystem.CurrentPlaybackMode == PlaybackMode.Record)
                    await this.audioPlayerSubsystem.StopRecordingAsync(op);
                else
                    this.audioPlayerSubsystem.PausePlayback();
            });
            recordingController.Stop = OnDictation("Stop", op => this.audioPlayerSubsystem.StopAudioAsync(op));
            recordingController.Rewind = OnDictation("Rewind", op => { this.audioPlayerSubsystem.Rewind(); return Task.CompletedTask; });
            recordingController.FastForward = OnDictation("Fast Forward", op => { this.audioPlayerSubsystem.FastForward(); return Task.CompletedTask; });
            recordingController.JumpToStart = OnDictation("Jump To Start", op => { this.audioPlayerSubsystem.JumpToStart(); return Task.CompletedTask; });
            recordingController.JumpToEnd = OnDictation("Jump To End", op => { this.audioPlayerSubsystem.JumpToEnd(); return Task.CompletedTask; });
            // When a drag of the position slider ends, playback moves to where it was dragged.
            var jumpToPosition = OnDictation("Jump To", op => { this.audioPlayerSubsystem.JumpTo(recordingController.RecordingPosition ?? TimeSpan.Zero); return Task.CompletedTask; });
            // Only a change of DragStarted to false runs the jump; true, the start of a drag, does
            // nothing. The position is read at that moment, and a null position jumps to
            // TimeSpan.Zero.
            source.Property(nameof(RecordingControllerViewModel.DragStarted), i => i.DragStarted).Attach(
                dragStarted => { if (dragStarted == false) jumpToPosition.Execute(null); },
                () => { });
            // Record uses the recording mode that is current when the command runs.
            recordingController.Record = OnDictation("Record", op => this.audioPlayerSubsystem.RecordAsync(recordingController.CurrentRecordingMode, op));
            // In Record mode this toggle does nothing; only Play and PauseOrStop are switched.
            recordingController.TogglePlayback = OnDictation("Toggle Playback", op =>
            {
                if (this.audioPlayerSubsystem.CurrentPlaybackMode == PlaybackMode.Play)
                    this.audioPlayerSubsystem.PausePlayback();
                else if (this.audioPlayerSubsystem.CurrentPlaybackMode == PlaybackMode.PauseOrStop)
                    this.audioPlayerSubsystem.Play();
                return Task.CompletedTask;
            });
            // Outside Record mode, playback is stopped and awaited before recording starts, so the
            // two never run at the same time.
            recordingController.ToggleRecording = OnDictation("Toggle Recording", async op =>
            {
                if (this.audioPlayerSubsystem.CurrentPlaybackMode == PlaybackMode.Record)
                {
                    await this.audioPlayerSubsystem.StopRecordingAsync(op);
                }
                else
                {
                    await this.audioPlayerSubsystem.StopAudioAsync(op);
                    await this.audioPlayerSubsystem.RecordAsync(recordingController.CurrentRecordingMode, op);
                }
            });
            // While playing, play shows stop; while recording, record shows stop; otherwise record
            // shows the recording mode.
            FlowFactory.Join(
                source.Property(nameof(RecordingControllerViewModel.CurrentPlaybackMode), i => i.CurrentPlaybackMode),
                source.Property(nameof(RecordingControllerViewModel.CurrentRecordingMode), i => i.CurrentRecordingMode)).Attach(
                modes =>
                {
                    // Worked example: Play with Insert shows Stop on the play button and leaves
                    // the record image as it was. PauseOrStop with Overwrite shows Play and
                    // RecordOverwrite. A recording mode other than Insert or Overwrite shows
                    // RecordAppend.
                    recordingController.TogglePlaybackImageSource = modes.Item1 == PlaybackMode.Play ? ImagePaths.Stop : ImagePaths.Play;
                    if (modes.Item1 == PlaybackMode.Record)
                        recordingController.ToggleRecordImageSource = ImagePaths.Stop;
                    else if (modes.Item1 != PlaybackMode.Play)
                        recordingController.ToggleRecordImageSource = modes.Item2 == RecordingMode.Insert ? ImagePaths.RecordInsert
                            : modes.Item2 == RecordingMode.Overwrite ? ImagePaths.RecordOverwrite : ImagePaths.RecordAppend;
                },
                () => { });
            // Append, then insert, then overwrite, then append again.
            recordingController.ToggleRecordMode = new ActionCommand(() =>
                recordingController.CurrentRecordingMode = (RecordingMode)(((int)recordingController.CurrentRecordingMode + 1) % 3));
            // Flips Stat on the current dictation and reports the change through
            // OnRecordingDataChanged inside the same operation.
            recordingController.ToggleStat = OnDictation("Toggle Stat", op =>
            {
                var dictation = recordingController.CurrentDictation;
                dictation.IsStat = !dictation.IsStat;
                this.OnRecordingDataChanged(recordingController, dictation, op);
                return Task.CompletedTask;
            });

            // Dictation
            recordingController.Complete = OnDictation("Complete Dictation", op => this.CompleteRecordedDictationAsync(recordingController, recordingController.CurrentDictation, op));
            // Each dictation command passes its Operation on, so the called method does its work
            // inside that operation.
            recordingController.PlaceOnHold = OnDictation("Hold Dictation", op => this.PlaceDictationOnHoldAsync(recordingController, op));
            recordingController.DeleteRequestCommand = OnDictation("Delete Dictation", op => this.DeleteDictationRequestAsync(recordingController, op));
            recordingController.CancelRecordingCommand = OnDictation("Cancel Dictation", op => this.UnfinishedDictationRequestAsync(recordingController, "This dictation has not been uploaded.", true, false, null, null, op));
            // The new dictation is created for the session's user, not for SelectedUser.
            recordingController.AddNewDictation = OnSession("Add New Dictation", (userSession, op) => this.AddNewDictationAsync(recordingController, userSession.User, op));
            // With a recording the dictation is completed; without one a new dictation is added.
            recordingController.CompleteOrNewDictation = OnSession("Complete Or New Dictation", async (userSession, op) =>
            {
                var dictation = recordingController.CurrentDictation;
                // A null CurrentDictation takes the add branch, so CompleteRecordedDictationAsync
                // is never handed null here.
                if (dictation != null && recordingController.HasData)
                    await this.CompleteRecordedDictationAsync(recordingController, dictation, op);
                else
                    await this.AddNewDictationAsync(recordingController, userSession.User, op);
            });
            recordingController.ChangeAppointmentHiddenStatus = OnDictation("Hide Appointment", op => this.ToggleAppointmentHiddenStatusAsync(recordingController, op));
            recordingController.ArtifactSearch = OnDictation("Search", async op =>
            {
                var dictation = recordingController.CurrentDictation;
                // A dictation with no document type, or a type with no prompt type, searches by
                // PatientID. Patient data is updated only after the search has been awaited, in
                // the same operation.
                var promptType = dictation.DocumentType?.PromptType ?? DocumentTypePromptType.PatientID;
                await this.OnDisplayArtifactSearchAsync(recordingController, dictation, promptType, recordingController.PromptText, op);
                await this.OnPatientDataChangedAsync(recordingController, dictation, op);
            });
            // CurrentTranscription is read when the command runs.
            recordingController.ViewTranscription = OnSession("View Transcription", (userSession, op) => this.OnViewTranscriptionAsync(recordingController.CurrentTranscription, userSession, op));
            // Switches between the favourite and the available document types by swapping the
            // bound list, not by filtering it. Locations below work the same way.
            recordingController.ToggleFavoriteDocumentTypes = new ActionCommand(() =>
            {
                recordingController.DisplayFavoriteDocumentTypes = !recordingController.DisplayFavoriteDocumentTypes;
                recordingController.DocumentTypeList = recordingController.DisplayFavoriteDocumentTypes ? recordingController.FavoriteDocumentTypes : recordingController.AvailableDocumentTypes;
            });
            recordingController.ToggleFavoriteLocations = new ActionCommand(() =>
            {
                recordingController.DisplayFavoriteLocations = !recordingController.DisplayFavoriteLocations;
                recordingController.LocationsList = recordingController.DisplayFavoriteLocations ? recordingController.FavoriteLocations : recordingController.AvailableLocations;
            });

            // Views and windows
            recordingController.ChangeRecordingView = OnController("Switch View", (controller, op) => this.SwitchViewAsync(controller, op));
            // Both view buttons share one command object, so both run SwitchViewAsync under the
            // description Switch View.
            recordingController.ChangeScheduleRecordingView = recordingController.ChangeRecordingView;
            // The settings window opens as a plain action, outside the operation subsystem.
            recordingController.DisplayRecordingSettings = new ActionCommand(() => this.OnDisplayRecordingSettings());
            recordingController.ViewScheduleSettings = OnSession("Schedule Settings", (userSession, op) => this.OnViewScheduleSettingsAsync(recordingController, userSession, op));

            // Schedule
            recordingController.RefreshSchedule = OnSession("Refresh Schedule", (userSession, op) => this.LoadScheduleAsync(recordingController, userSession, op));
            // Prior and next day step from CurrentScheduleDate; Today uses the local date.
            // MoveToScheduleDateAsync also leaves the on-hold view before loading.
            recordingController.MoveToPriorDay = OnSession("Move to Date", (userSession, op) => this.MoveToScheduleDateAsync(recordingController, recordingController.CurrentScheduleDate.AddDays(-1), userSession, op));
            recordingController.MoveToNextDay = OnSession("Move to Date", (userSession, op) => this.MoveToScheduleDateAsync(recordingController, recordingController.CurrentScheduleDate.AddDays(1), userSession, op));
            recordingController.MoveToToday = OnSession("Move to Date", (userSession, op) => this.MoveToScheduleDateAsync(recordingController, DateTime.Today, userSession, op));
            // Flips between the on-hold list and the day schedule, then reloads within the same
            // operation.
            recordingController.ToggleScheduleView = OnSession("Toggle Schedule View", async (userSession, op) =>
            {
                recordingController.IsOnHoldScheduleView = !recordingController.IsOnHoldScheduleView;
                await this.LoadScheduleAsync(recordingController, userSession, op);
            });
            // A null or empty FilteredScheduleDictations sets the selection to null.
            recordingController.MoveToFirstDictation = new ActionCommand(() =>
                recordingController.SelectedScheduleDictation = recordingController.FilteredScheduleDictations?.FirstOrDefault());

            // A selected schedule entry becomes the current dictation, a requested date loads that
            // day, and a selected template is shown.
            source.Property(nameof(RecordingControllerViewModel.SelectedScheduleDictation), i => i.SelectedScheduleDictation).Attach(
                async dictation => await this.SelectDictationAsync(recordingController),
                () => { });
            // Every change of RequestedScheduleDate comes here, including the reset made in
            // OnRequestScheduleDateAsync after a failed move.
            source.Property(nameof(RecordingControllerViewModel.RequestedScheduleDate), i => i.RequestedScheduleDate).Attach(
                async date => await this.OnRequestScheduleDateAsync(recordingController, date),
                () => { });
            source.Property(nameof(RecordingControllerViewModel.SelectedTemplate), i => i.SelectedTemplate).Attach(
                template =>
                {
                    // A cleared template, or a template picked with no session, changes nothing,
                    // and CurrentTemplate keeps its value.
                    if (template != null && recordingController.CurrentSession != null)
                    {
                        recordingController.CurrentTemplate = template;
                        this.ViewTemplate(recordingController, template, recordingController.CurrentSession, null);
                    }
                },
                () => { });

            // A user, document type or location picked on the screen goes onto the current
            // dictation, and its fields, prompt and templates follow.
            source.Property(nameof(RecordingControllerViewModel.SelectedUser), i => i.SelectedUser).Attach(
                async user => await this.OnSelectedDictationFieldsChangedAsync(recordingController),
                () => { });
            // User, document type and location all call the same method, which compares all three
            // against the dictation at once.
            source.Property(nameof(RecordingControllerViewModel.SelectedDocumentType), i => i.SelectedDocumentType).Attach(
                async documentType => await this.OnSelectedDictationFieldsChangedAsync(recordingController),
                () => { });
            source.Property(nameof(RecordingControllerViewModel.SelectedLocation), i => i.SelectedLocation).Attach(
                async location => await this.OnSelectedDictationFieldsChangedAsync(recordingController),
                () => { });

            // Fill comes after every flow and command above has been built on this source.
            source.Fill(recordingController);
            return recordingController;
        }

        /// <summary>
        /// The first check is a quick exit outside the operation. The same check is made again
        /// inside, because the dictation or session can change while the operation waits to run.
        /// </summary>
        private async Task OnSelectedDictationFieldsChangedAsync(RecordingControllerViewModel recordingController)
        {
            if (recordingController.CurrentDictation == null || recordingController.CurrentSession == null)
            {
                return;
            }

            var operation = new Operation { Description = "Update Dictation", ShouldWaitWhenBusy = true };
            try
            {
                // Compared once the running operation is done, as a dictation being loaded sets
                // its fields and then the selections from them.
                await this.operationSubsystem.ExecuteAsync(operation, async op =>
                {
                    var dictation = recordingController.CurrentDictation;
                    // When all three selections already match the dictation, as right after
                    // ShowDictationSelections writes them back, nothing is done. This is what
                    // stops the write-back from starting another update.
                    if (dictation == null || recordingController.CurrentSession == null ||
                        (recordingController.SelectedUser == dictation.User &&
                         recordingController.SelectedDocumentType == dictation.DocumentType &&
                         recordingController.SelectedLocation == dictation.Location))
                    {
                        return;
                    }

                    // The values before the change, so the header configuration they had can be compared.
                    var priorDictationValues = new RecordedDictationViewModel
                    {
                        User = dictation.User,
                        DocumentType = dictation.DocumentType,
                        Location = dictation.Location,
                        Appointment = dictation.Appointment,
                    };

                    // All three fields are copied, even when only one selection changed.
                    dictation.User = recordingController.SelectedUser;
                    dictation.DocumentType = recordingController.SelectedDocumentType;
                    dictation.Location = recordingController.SelectedLocation;
                    this.OnRecordingDataChanged(recordingController, dictation, op);
                    // The session change runs after the data-change notice, and the selections are
                    // then refreshed from the dictation it may have changed.
                    await this.OnSessionChangeAsync(recordingController, dictation, priorDictationValues, op);
                    App.ShowDictationSelections(recordingController, dictation);
                });
            }
            catch (Exception e)
            {
                // Any failure, including one raised by the operation subsystem, is traced, sent to
                // analytics and shown to the user. It is not rethrown, because the callers here
                // are property handlers.
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(OnSelectedDictationFieldsChangedAsync)}: {e}");
                this.analyticsSubsystem.TrackException(e);
                this.DisplayMessage("An error occurred while updating the dictation.", "Update Error", MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Called after OnSessionChangeAsync, which may replace the document type or location with a default.
        /// </summary>
        private static void ShowDictationSelections(RecordingControllerViewModel recordingController, RecordedDictationViewModel dictation)
        {
            // Writing these raises their property handlers, which call
            // OnSelectedDictationFieldsChangedAsync again. Its equality check then ends that call
            // without a change.
            recordingController.SelectedUser = dictation.User;
            recordingController.SelectedDocumentType = dictation.DocumentType;
            recordingController.SelectedLocation = dictation.Location;
        }

        /// <summary>
        /// A date picked on the schedule loads that day, unless it is the day already shown.
        /// </summary>
        private async Task OnRequestScheduleDateAsync(RecordingControllerViewModel recordingController, DateTime date)
        {
            var session = recordingController.CurrentSession;
            // DateTime.MinValue is ignored. The comparison uses .Date, so a request for 14:00 on
            // the day already shown counts as the same day and causes no reload.
            if (session == null || date == DateTime.MinValue || date.Date == recordingController.CurrentScheduleDate.Date)
            {
                return;
            }

            // Unlike the updates above, this operation does not set ShouldWaitWhenBusy.
            var operation = new Operation { Description = "Move to Date" };
            try
            {
                // date.Date drops the time, so CurrentScheduleDate ends up holding a midnight
                // value.
                await this.operationSubsystem.ExecuteAsync(operation, op => this.MoveToScheduleDateAsync(recordingController, date.Date, session, op));
            }
            catch (OperationTransitionException e)
            {
                // Writing RequestedScheduleDate below calls this method again through its handler,
                // where the equal date returns at once.
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(OnRequestScheduleDateAsync)}: {e}");
                // The picker goes back to the day that is loaded.
                recordingController.RequestedScheduleDate = recordingController.CurrentScheduleDate;
            }
            catch (Exception e)
            {
                // Other failures are only traced, and the picker keeps the requested day.
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(OnRequestScheduleDateAsync)}: {e}");
            }
        }

        private async Task MoveToScheduleDateAsync(RecordingControllerViewModel recordingController, DateTime date, UserSessionViewModel session, Operation operation)
        {
            // The on-hold view is left first, so the load shows the chosen day.
            recordingController.IsOnHoldScheduleView = false;
            recordingController.CurrentScheduleDate = date;
            await this.LoadScheduleAsync(recordingController, session, operation);
        }

        /// <summary>
        /// Shows the recording settings window; a second request brings the open one forward.
        /// </summary>
        private void OnDisplayRecordingSettings()
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(OnDisplayRecordingSettings));
            try
            {
                // A non-null field means a window is open; the Closed handler below clears it
                // again.
                if (this.recordingSettingsWindow != null)
                {
                    this.recordingSettingsWindow.Restore();
                    return;
                }

                this.recordingSettingsWindow = new RecordingSettingsWindow
                {
                    RecordingSettingsViewModel = this.CreateRecordingSettingsViewModel(),
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Owner = this.GetRecordingWindowOwner()
                };
                // Clearing the field on close lets the next request build a new window.
                this.recordingSettingsWindow.Closed += (sender, e) => this.recordingSettingsWindow = null;
                this.analyticsSubsystem.TrackWindow(Subsystems.Analytics.AnalyticsPages.RecordingSettings, this.recordingSettingsWindow);
                // ShowDialog blocks until the window closes, so the Stop trace is written only
                // after that.
                this.recordingSettingsWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while displaying recording settings: {0}", ex);
                this.analyticsSubsystem.TrackException(ex);
                this.DisplayMessage("An error occurred while displaying recording settings.", "Display Error", MessageBoxImage.Error);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The pages that show the user session follow the session of the home window.
        /// </summary>
        private void OnHomeUserSessionChanged(UserSessionViewModel userSession)
        {
            // Every page is given the same session object, or null.
            this.homeViewModel.UserSession = userSession;
            this.dictationLogViewModel.UserSession = userSession;
            this.optionsViewModel.WorkstationDefaults.UserSession = userSession;
            this.optionsViewModel.SecuritySettings.UserSession = userSession;
            this.optionsViewModel.MyFavorites.UserSession = userSession;
            this.optionsViewModel.MyAccountInformation.UserSession = userSession;
            // My Account is filled for the new user, which checks the e-mail after a sign-in.
            if (userSession != null)
            {
                // Not awaited, so it runs alongside the rest of this method. A fault is only
                // traced, through a continuation that runs only when the task faults.
                this.PopulateMyAccountInformationAsync(this.optionsViewModel.MyAccountInformation).ContinueWith(
                    t => this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while checking the e-mail: {0}", t.Exception),
                    TaskContinuationOptions.OnlyOnFaulted);
            }
            // The favourites and both defaults of the new user are loaded from the preferences.
            this.PopulateMyFavoritesFromPreferences(this.optionsViewModel.MyFavorites);

            // Through the null-conditional chain, a missing session, user, client or support
            // information turns each support field below into null.
            var supportInformation = userSession?.User?.Client?.ClientSupportInformation;
            this.homeViewModel.SystemName = supportInformation?.SystemName;
            this.homeViewModel.InQuiryURL = supportInformation?.InQuiryURL;
            this.homeViewModel.HelpDeskPhone = supportInformation?.HelpDeskPhone;
            this.homeViewModel.HelpDeskURL = supportInformation?.HelpDeskURL;
            this.homeViewModel.InSyncHelpURL = supportInformation?.InSyncHelpURL;
            // With no recording controller, the home count shows 0.
            this.homeViewModel.UncompletedDictations = this.recordingControllerViewModel?.UncompletedDictations ?? 0;
        }
    }
}
