/*
 * Builds two pieces of the application's view state: the switch-user view model and the options
 * view model. CreateSwitchUserControllerViewModel wraps a new SwitchUserViewModel in a DataFlow
 * source. It attaches flows so that a non-null UserSession enables logout and change password and
 * disables login, and a null session does the reverse. It then creates async commands gated by
 * those flags, fills the source, and stores the result in switchUserViewModel.
 * PopulateOptionsFromPreferences calls PopulateMyFavoritesFromPreferences first, then copies
 * stored preferences into each options section, substituting fixed defaults where a stored value
 * is null and clearing each section's HasChanged flag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using Solridex.DataFlow;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.DeviceManagement;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.FootPedals;
using Solridex.InSync.Subsystems.Job;
using Solridex.InSync.Subsystems.Network;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.PACS;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.UploadManagement;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Thread = System.Threading.Thread;
using Timer = System.Timers.Timer;
using Solridex.InSync.Subsystems.SystemTrayManagement;
using Solridex.InSync.Subsystems.Tickets;
using Solridex.InSync.Subsystems.Versions;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Authentication.ViewModels;
using Solridex.InSync.Windows.Home;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;
using Microsoft.AppCenter;
using Brush = System.Drawing.Brush;
using Solridex.InSync.Devices;
using Microsoft.AppCenter.Crashes;
using NAudio.CoreAudioApi;

namespace Solridex.InSync
{
    // ReSharper disable once RedundantExtendsListEntry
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
        // ReSharper disable once InconsistentNaming
        public void CreateSwitchUserControllerViewModel()
        {
            // Trace the start of this method.
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Start, 0, nameof(CreateSwitchUserControllerViewModel));

            // The try/finally writes the Stop trace event even if building the view model throws;
            // switchUserViewModel is only assigned at the end of the try, so after an exception
            // the field keeps its previous value.
            try
            {
                // create a source
                var sourceViewModel = new DataFlow.Source<SwitchUserViewModel>();

                // create the view model instance
                var theSwitchUserViewModel = new SwitchUserViewModel
                {
                    CanLogout = false,
                    CanChangePassword = false,
                    CanLogin = true,
                    UserSession = sessionSubsystem.GetCurrentSession()
                };

                // When user session changes, determine which actions are available and refresh the list of remembered users.
                sourceViewModel
                    .PropertyNotNull(
                        nameof(SwitchUserViewModel.UserSession),
                        i => i.UserSession)
                    .Attach(
                        i =>
                        {
                            // Each session handler catches its own exceptions and passes them to
                            // OnUserSessionAttachFailed, so a failure while reading remembered
                            // logins is reported there instead of propagating out of the data-flow
                            // notification.
                            try
                            {
                                // A session is present, so logout and change password are switched
                                // on and login off; these flags are what the PropertyHasValue
                                // flows below watch to enable or disable the matching commands.
                                theSwitchUserViewModel.CanLogout = true;
                                theSwitchUserViewModel.CanChangePassword = true;
                                theSwitchUserViewModel.CanLogin = false;
                                // Remembered logins are re-read on every session change, and
                                // replacing the whole collection changes the RememberedUsers
                                // property that rememberedUsersFlow observes for the count.
                                theSwitchUserViewModel.RememberedUsers = new ObservableCollection<LoginCredentialsViewModel>(OnGetRememberedLogins());
                            }
                            catch (Exception ex)
                            {
                                OnUserSessionAttachFailed(ex);
                            }
                        },
                        () =>
                        {
                            // The second handler covers the case where UserSession has no value
                            // and mirrors the first: only login is enabled.
                            try
                            {
                                theSwitchUserViewModel.CanLogout = false;
                                theSwitchUserViewModel.CanChangePassword = false;
                                theSwitchUserViewModel.CanLogin = true;
                                // Reloaded here too, so after logout the list matches what
                                // OnGetRememberedLogins returns at that moment rather than the
                                // list read at login.
                                theSwitchUserViewModel.RememberedUsers = new ObservableCollection<LoginCredentialsViewModel>(OnGetRememberedLogins());
                            }
                            catch (Exception ex)
                            {
                                OnUserSessionAttachFailed(ex);
                            }
                        });
                // Capture the remembered users
                var rememberedUsersFlow =
                    sourceViewModel
                        .Property(nameof(SwitchUserViewModel.RememberedUsers), i => i.RememberedUsers);

                // Handle values of specific properties
                var canLoginHasValue = sourceViewModel.PropertyHasValue(nameof(SwitchUserViewModel.CanLogin), i => i.CanLogin, true);
                // Like canLoginHasValue, each flow is built with true as its third argument, tying
                // it to its flag being true; the commands below take these flows as their enabling
                // condition.
                var canLogoutHasValue = sourceViewModel.PropertyHasValue(nameof(SwitchUserViewModel.CanLogout), i => i.CanLogout, true);
                // The SwitchUser command further down is built from sourceViewModel itself rather
                // than from one of these flag flows, so it is not gated by any of the three flags.
                var canChangePasswordHasValue = sourceViewModel.PropertyHasValue(nameof(SwitchUserViewModel.CanChangePassword), i => i.CanChangePassword, true);

                // Set an initial list of remembered users
                theSwitchUserViewModel.RememberedUsers = new ObservableCollection<LoginCredentialsViewModel>(OnGetRememberedLogins());

                // Login command
                theSwitchUserViewModel.LoginCommand = AsyncCommand.Create(
                    canLoginHasValue,
                    async (bool i, Operation op) => { await OnLoginAsync(op); },
                    new Operation { Description = "Login" },
                    operationSubsystem);

                // Logout command
                theSwitchUserViewModel.LogoutCommand = AsyncCommand.Create(
                    canLogoutHasValue,
                    async (bool i, Operation op) => { await OnLogoutAsync(op); },
                    new Operation { Description = "Logout" },
                    operationSubsystem);

                // Change password command
                theSwitchUserViewModel.ChangePassword = AsyncCommand.Create(
                    canChangePasswordHasValue,
                    async (bool i, Operation op) => { await OnChangePasswordAsync(op); },
                    new Operation { Description = "Change Password" },
                    operationSubsystem);

                // Switch user command
                theSwitchUserViewModel.SwitchUser = AsyncCommand.Create(
                    sourceViewModel,
                    async (parameter, i, op) => { await OnSwitchUserAsync((LoginCredentialsViewModel)parameter, op); },
                    new Operation { Description = "Switch User" },
                    operationSubsystem);

                // configure the total remembered users
                rememberedUsersFlow
                    .NotNull()
                    .Select(i => i.Count)
                    .Attach(
                        i => theSwitchUserViewModel.TotalRememberedUsers = i,
                        () => theSwitchUserViewModel.TotalRememberedUsers = 0);
                
                // fill the source view model to start things off.
                sourceViewModel.Fill(theSwitchUserViewModel);

                // Assign view model
                switchUserViewModel = theSwitchUserViewModel;
            }
            finally
            {
                // Trace the end of this method.
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Stop, 0);
            }
        }

        // ReSharper disable once InconsistentNaming
        private void PopulateOptionsFromPreferences(OptionsViewModel options)
        {
            // Favourites are loaded first; each block below copies one section and then sets that
            // section's HasChanged to false, so the loaded values start as unchanged.
            PopulateMyFavoritesFromPreferences(options.MyFavorites);

            // Configure recording settings
            {
                // Capture current recording options
                options.RecordingSettings.RecordingPreferences = preferences.GetRecordingPreferences();
            }

            // Configure default client and location
            {
                // When no default id is stored, Common.Uris.None is looked up instead of passing
                // null, so the client and location always come from a cache lookup.
                options.WorkstationDefaults.DefaultClient = null == preferences.DefaultWorkstationClientId ? cacheManagement.GetClient(Common.Uris.None) : cacheManagement.GetClient(preferences.DefaultWorkstationClientId);
                options.WorkstationDefaults.DefaultLocation = null == preferences.DefaultWorkstationLocationId ? cacheManagement.GetLocation(Common.Uris.None) : cacheManagement.GetLocation(preferences.DefaultWorkstationLocationId);
                // Cleared after both assignments so loading the defaults does not leave the
                // section marked as changed.
                options.WorkstationDefaults.HasChanged = false;
            }

            // Configure security settings 
            {
                options.SecuritySettings.UseCustomFileName = preferences.UseCustomUploadFileName;
                options.SecuritySettings.EnableEncryption = preferences.UseEncryption;
                options.SecuritySettings.EnableSaveDictation = preferences.EnableSaveDictation;
                options.SecuritySettings.CustomFileNameTextOptionText = preferences.CustomUploadFileNameTextOptionText;
                // The stored list of file-name parts is handed to the view model's own loader
                // rather than assigned directly.
                options.SecuritySettings.LoadCustomFileNameFormatFromList(preferences.CustomUploadFileNameList);
                // Reset last, after every security field has been copied.
                options.SecuritySettings.HasChanged = false;
            }

            // Configure workstation settings
            {
                options.WorkstationSettings.RunOnStartup = preferences.RunOnStartup;
                options.WorkstationSettings.ShowHomeWindowOnStartup = preferences.ShowHomeWindowOnStartup;
                options.WorkstationSettings.NoPromptToConfigureWhenConnected = preferences.SuppressPromptToConfigure;
                options.WorkstationSettings.HideAvailableUpgrades = preferences.HideAvailableUpgrades;
                options.WorkstationSettings.RetainDays = preferences.DaysToRetainDictations;
                options.WorkstationSettings.RetainLogDays = preferences.DaysToRetainDictationLog;
                options.WorkstationSettings.UploadLimit = preferences.UploadLimit;
                // Reset last, after every workstation field has been copied.
                options.WorkstationSettings.HasChanged = false;
            }

            // Configure microphone settings
            {
                // Read once into a local so every button below comes from the same settings
                // object.
                var powerMicSettings = preferences.PowerMicSettings;

                // Each unset button falls back to a fixed action; for example, a null
                // DictateButton becomes ToggleRecord. AutoSearchOnScan is copied with no fallback.
                options.PowerMicSettings.DictateButton    = powerMicSettings.DictateButton        ?? MicrophoneButton.ToggleRecord;
                options.PowerMicSettings.TabBackwardButton= powerMicSettings.TabBackwardButton    ?? MicrophoneButton.JumpToStart;
                options.PowerMicSettings.TabForwardButton = powerMicSettings.TabForwardButton     ?? MicrophoneButton.JumpToEnd;
                options.PowerMicSettings.RewindButton     = powerMicSettings.RewindButton         ?? MicrophoneButton.Rewind;
                options.PowerMicSettings.FastForwardButton= powerMicSettings.FastForwardButton    ?? MicrophoneButton.FastFoward;
                options.PowerMicSettings.PlayButton       = powerMicSettings.PlayButton           ?? MicrophoneButton.TogglePlay; 
                options.PowerMicSettings.CustomLeftButton = powerMicSettings.CustomLeftButton     ?? MicrophoneButton.RecordingWindow;
                options.PowerMicSettings.CustomRightButton= powerMicSettings.CustomRightButton    ?? MicrophoneButton.RecordMode;
                options.PowerMicSettings.TranscribeButton = powerMicSettings.TranscribeButton     ?? MicrophoneButton.Complete;
                options.PowerMicSettings.SelectButton     = powerMicSettings.SelectButton         ?? MicrophoneButton.Stat;
                options.PowerMicSettings.AutoSearchOnScan = powerMicSettings.AutoSearchOnScan;
                // Cleared here for PowerMic only; the RecMic and SpeechMike sections are set up by
                // ConfigureMicrophoneSettings.
                options.PowerMicSettings.HasChanged       = false;

                // Shortcut to the connected microphones
                var connectedMicrophones = microphoneManagementSubsystem.ConnectedMicrophones; 

                // Configure recmic and speechmike microphones
                ConfigureMicrophoneSettings(options.RecMicSettings, connectedMicrophones);
                // Both microphone sections are given the same connectedMicrophones value read
                // above.
                ConfigureMicrophoneSettings(options.SpeechMikeSettings, connectedMicrophones);
            }

            // Configure pac subsystem settings
            {
                // Local shortcut to the PACS section of the options.
                var theOptions = options.PACSSettings;

                // If the options have no PACS section, or preferences have no PACS settings, this
                // block is skipped and the section keeps its previous values and HasChanged state.
                if (null != theOptions)
                {
                    // The empty property pattern matches any non-null value and binds it to prefs.
                    if (preferences.PACSSettings is { } prefs)
                    {
                        // Configure port actions. These properties should never fail. If they fail, it is because of an upgrade from a previous client version and a decision was made to replace any null or blank values with existing client defaults.
                        theOptions.SelectedPACSPortAction = prefs.DefaultPACSPortAction ?? PACSActionTypes.Prompt;

                        // Configure xml actions. These properties should never fail. If they fail, it is because of an upgrade from a previous client version and a decision was made to replace any null or blank values with existing client defaults.
                        theOptions.SelectedPACSXmlAction = prefs.DefaultPACSXmlAction ?? PACSActionTypes.Queue;

                        // These values rely on each other. If either communication type, port or folder fails, the values should default. 
                        theOptions.SelectedPACSCommunication = prefs.PACSCommunicationType ?? PACSCommunicationTypes.Port;
                        // Port, close flag and folder are copied as stored with no default; among
                        // these linked values only the communication type above falls back, to
                        // Port.
                        theOptions.PACSPort = prefs.PACSPort;
                        theOptions.ClosePACSPort = prefs.ClosePACSPort;
                        theOptions.PACSFolder = prefs.PACSFolder;

                        // Configure if unknown message use user speech recognition
                        theOptions.UseUserForUndefinedPACSMessage = prefs.UseUserForUndefinedPACSMessage;

                        // Configure field mappings, skipping mappings without a field or a value.
                        var fields = new ObservableCollection<PACSFieldMappingViewModel>();
                        // Invalid entries are dropped silently: a null list adds nothing, and a
                        // null mapping or one with a null Field or Value is skipped. For example,
                        // three stored mappings where the second has no Value give a list of two.
                        if (prefs.FieldMappings != null)
                        {
                            // Order of the stored mappings is kept in the resulting list.
                            foreach (var mapping in prefs.FieldMappings)
                            {
                                if (mapping != null)
                                {
                                    // Field and Value are read into locals so the null check and
                                    // the view model use the same values.
                                    var field = mapping.Field;
                                    var value = mapping.Value;

                                    if (field != null && value != null)
                                    {
                                        // Field and DisplayName both come from field.Value, so the
                                        // label shown always matches the mapped field.
                                        var fieldMappingViewModel = new PACSFieldMappingViewModel
                                        {
                                            Field = field.Value,
                                            DisplayName = field.Value.ToDisplayText(),
                                            FieldMapping = value
                                        };

                                        // Only mappings that passed both null checks reach this
                                        // point.
                                        fields.Add(fieldMappingViewModel);
                                    }
                                }
                            }
                        }
                        // A new collection is always assigned, so with no stored mappings
                        // PACSFields becomes empty instead of keeping earlier entries.
                        theOptions.PACSFields = fields;

                        // Reset Has Changed on PACS settings
                        theOptions.HasChanged = false;
                    }
                }
            }

            // Configure foot pedal settings
            {
                // Pedals are rebuilt only when foot-pedal preferences exist; otherwise the
                // existing Pedals collection is left untouched.
                if (preferences.FootPedalSettings is { } settings)
                {
                    // Remove all pedals from the collection
                    options.FootPedalSettings.Pedals.Clear();

                    // Add pedals based on preferences
                    var index = 1;
                    // One row per stored mapping, in stored order; Label numbers rows from 1, so
                    // the third mapping is labelled 3.
                    foreach (var fpa in settings.DeviceButtonMappings)
                    {
                        // Device and button ids identify the physical pedal; action is the stored
                        // operation to preselect.
                        var deviceId = fpa.DeviceId;
                        var buttonId = fpa.ButtonId;
                        var action = fpa.Action;

                        // Every row shares options.FootPedalChoices as its choice list, starts
                        // with the button indicator hidden, and reports edits through
                        // OnFootPedalOperationChanged.
                        var vm = new FootPedalOperationViewModel
                        {
                            DeviceId = deviceId,
                            ButtonId =buttonId,
                            ButtonIndicatorVisibility = false,
                            Label = (index).ToString(),
                            Choices = options.FootPedalChoices,
                            SelectedChoice = action,
                            SetChanged = new ActionCommand(OnFootPedalOperationChanged)
                        };

                        // Assigned after construction because the lambda captures vm, which cannot
                        // be used inside its own object initializer; clearing sets SelectedChoice
                        // to null.
                        vm.ClearOperation = new ActionCommand(() => vm.SelectedChoice = null);

                        // Each pedal gets its own source, so a change on one row only notifies for
                        // that row.
                        var source = new DataFlow.Source<FootPedalOperationViewModel>();

                        // The same handler is attached for both the has-value and no-value cases,
                        // so choosing an action and clearing it are both reported.
                        source
                            .PropertyHasValue(nameof(FootPedalOperationViewModel.SelectedChoice), i => i.SelectedChoice)
                            .Attach(OnFootPedalOperationChanged, OnFootPedalOperationChanged);

                        // Filled after the flow is attached, the same order used for the
                        // switch-user source above.
                        source.Fill(vm);

                        // Added after its source is wired, so every listed pedal already reports
                        // changes.
                        options.FootPedalSettings.Pedals.Add(vm);

                        // Advances the label number for the next row.
                        index++;
                    }
                }
            }
        }

        // ReSharper disable once InconsistentNaming
        private void PopulateMyFavoritesFromPreferences(MyFavoritesViewModel myFavorites )
        {
            // Configure document types - only if user session is not null
            if (myFavorites.UserSession != null)
            {
                // Favourites, defaults and document types are all looked up by the session's user
                // id, so each user gets their own selections.
                var userFavoriteDocumentTypes = preferences.GetFavoriteDocumentTypes(myFavorites.UserSession.UserId);
                // Built unsorted first; the sorted copy is made after the loop.
                var favoriteDocumentTypes = new ObservableCollection<SelectableOptionViewModel<DocumentTypeViewModel>>();

                // The user's available document types drive the list; stored favourites for types
                // no longer available are ignored.
                foreach (var documentType in myFavorites.UserSession.User.AvailableDocumentTypes)
                {
                    // Finds the stored entry with this document type's id; if nothing is stored,
                    // favorite stays null.
                    var favorite =
                        userFavoriteDocumentTypes != null && userFavoriteDocumentTypes.Count() > 0 ?
                        userFavoriteDocumentTypes
                            .Where(i => i.FavoriteId != null && i.FavoriteId == documentType.Id)
                            .FirstOrDefault() :
                        null;

                    // Favourite by default: no stored entry, or an IsFavorite that is anything but
                    // false (null included), gives a ticked item. Only an explicit false unticks
                    // it, so a type with no saved choice appears ticked.
                    var isFavorite = favorite == null || favorite.IsFavorite != false;
                    // The document type's name is the item text that the list is sorted by.
                    favoriteDocumentTypes.Add(new SelectableOptionViewModel<DocumentTypeViewModel>(documentType, documentType.Name, isFavorite));
                }

                // The sorted copy replaces the property as one new collection.
                myFavorites.FavoriteDocumentTypes = new ObservableCollection<SelectableOptionViewModel<DocumentTypeViewModel>>(favoriteDocumentTypes.OrderBy(i => i.Text));

                // Configure locations - only if user session is not null
                var userFavoriteLocations = preferences.GetFavoriteLocations(myFavorites.UserSession.UserId);
                // Locations follow the same rules as document types above.
                var favoriteLocations = new ObservableCollection<SelectableOptionViewModel<LocationViewModel>>();

                // Only the user's available locations are listed; stored entries for others are
                // ignored.
                foreach (var location in myFavorites.UserSession.User.AvailableLocations)
                {
                    // Finds the stored entry with this location's id; if nothing is stored,
                    // favorite stays null.
                    var favorite =
                        userFavoriteLocations != null && userFavoriteLocations.Count() > 0 ?
                        userFavoriteLocations
                            .Where(i => i.FavoriteId != null && i.FavoriteId == location.Id)
                            .FirstOrDefault() :
                        null;

                    // As for document types, only an explicit false leaves a location unticked.
                    var isFavorite = favorite == null || favorite.IsFavorite != false;
                    // The location name is the item text used for sorting.
                    favoriteLocations.Add(new SelectableOptionViewModel<LocationViewModel>(location, location.Name, isFavorite));
                }

                // Sorted by name and assigned as one new collection.
                myFavorites.FavoriteLocations = new ObservableCollection<SelectableOptionViewModel<LocationViewModel>>(favoriteLocations.OrderBy(i => i.Text));

                // Configure default location -  only if user session is not null
                var defaultLocationId = preferences.GetDefaultLocation(myFavorites.UserSession.UserId);
                // Resolves to null when no default is stored or the stored id is not among the
                // user's available locations.
                var defaultLocation = myFavorites.UserSession.User.AvailableLocations
                    .Where(i => i.Id != null && defaultLocationId != null && i.Id == defaultLocationId)
                    .FirstOrDefault();

                // Configure default document type -  only if user session is not null
                var defaultDocumentTypeId = preferences.GetDefaultDocumentType(myFavorites.UserSession.UserId);
                // Same lookup for the document type; a stored id that matches no available type
                // gives null.
                var defaultDocumentType = myFavorites.UserSession.User.AvailableDocumentTypes
                    .Where(i => i.Id != null && defaultDocumentTypeId != null && i.Id == defaultDocumentTypeId)
                    .FirstOrDefault();

                // Assign the defaults
                myFavorites.DefaultDocumentType = defaultDocumentType;
                // Assigned together after both lookups; either may be null.
                myFavorites.DefaultLocation = defaultLocation;
            }

            // Reset outside the session check, so the page starts unchanged even when there is no
            // session and nothing was loaded.
            myFavorites.HasChanged = false;
        }

        /// <summary>
        /// Ticks or clears every favourite of the list, and the favourites page is then changed.
        /// </summary>
        private void SelectAllFavorites<T>(MyFavoritesViewModel myFavorites, ObservableCollection<SelectableOptionViewModel<T>> favorites, bool isSelected)
        {
            // Sets every item to the same value without checking its current state.
            foreach (var favorite in favorites)
            {
                // Each item's own IsSelected setter handles any per-item notification.
                favorite.IsSelected = isSelected;
            }

            // Set unconditionally, so an empty list or items already in that state still mark the
            // favourites page as changed.
            myFavorites.HasChanged = true;
        }
    }
}
