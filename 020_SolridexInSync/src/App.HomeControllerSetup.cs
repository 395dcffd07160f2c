/*
 * Builds the home window's view model tree at application start and wires its live behaviour
 * through data-flow sources. CreateHomeControllerViewModelAsync creates the home controller and
 * its pages: options with their sub-pages, the dictation log and connected devices. For each page
 * it builds a Source, derives property flows from it, attaches setters, change markers and command
 * guards, and only then calls Fill with the view model. Microphone configuration pages are built
 * by awaiting one configuration view model per connected configurable microphone. Results are
 * shared through App fields such as optionsViewModel, dictationLogViewModel, hotKeyEventDictionary
 * and homeControllerViewModel.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Printing;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using Solridex.ApiService.Models;
using Solridex.ApiService.Models.Interfaces;
using Solridex.ApiService.Models.ShadowSync.Transcripts;
using Solridex.DataFlow;
using Solridex.Encryption;
using Solridex.FootPedals;
using Solridex.InSync.Authentications;
using Solridex.InSync.Common;
using Solridex.InSync.Common.Logging;
using Solridex.InSync.Exceptions;
using Solridex.InSync.Extensions;
using Solridex.InSync.Factories;
using Solridex.InSync.Helpers;
using Solridex.InSync.Localization;
using Solridex.InSync.Microphones;
using Solridex.InSync.Models;
using Solridex.InSync.Packages;
using Solridex.InSync.RecMic.Microphone;
using Solridex.InSync.Recording;
using Solridex.InSync.Resources;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.DeviceManagement;
using Solridex.InSync.Subsystems.DeviceManagement.Services;
using Solridex.InSync.Subsystems.FootPedals;
using Solridex.InSync.Subsystems.FootPedals.Models;
using Solridex.InSync.Subsystems.Home;
using Solridex.InSync.Subsystems.Job;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.Subsystems.Model;
using Solridex.InSync.Subsystems.Network;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.PACS;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.Tickets;
using Solridex.InSync.Subsystems.UploadManagement;
using Solridex.InSync.Subsystems.Versions;
using Solridex.InSync.Subsystems.Versions.Model;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.Users;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Wpf.Assets.Fonts;
using Solridex.InSync.Wpf.Assets.Images;
using Solridex.InSync.Wpf.Controls.Converters;
using Solridex.InSync.Wpf.Controls.Dialogs;
using Solridex.InSync.Wpf.Controls.Enumerations;
using Solridex.InSync.Wpf.Windows.Home.Sinks;
using Solridex.InSync.Wpf.Windows.Home.ViewModels;
using Solridex.InSync.Wpf.Windows.Shared;
using Solridex.InSync.Wpf.ValueConverters;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.ShadowSync.Model;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Solridex.Model.HeaderConfiguration.Response;
using Solridex.Model.HeaderConfiguration;
using System.Windows.Interop;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.TextFormatting;
using Solridex.InSync.Subsystems.MicrophoneManagement.Sinks;
using Solridex.InSync.Subsystems.SystemTrayManagement;
using Solridex.InSync.Windows.Home;
using Solridex.InSync.Wpf.Controls;
using Solridex.Veracode.Cleansers;
using MessageBox = System.Windows.MessageBox;
using Solridex.InSync.Microphones;
using Solridex.InSync.RecMic.Microphone;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.Subsystems.MicrophoneManagement.Sinks;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Wpf.Controls;
using Solridex.InSync.Wpf.Controls.Converters;
using Solridex.InSync.Wpf.Controls.Enumerations;
using Solridex.InSync.Wpf.Controls.Models;
using Solridex.InSync.Wpf.ValueConverters;
using Solridex.InSync.Wpf.Windows.Home.ViewModels;
using Solridex.InSync.Wpf.Windows.Shared;
using Solridex.InSync.Subsystems.Home;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.PACS;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.Session.Models;
using Solridex.InSync.Subsystems.UploadManagement;
using Solridex.InSync.Subsystems.Home.Models;
using Solridex.InSync.Subsystems.Operation.Models;
using Solridex.InSync.Subsystems.PACS.Models;
using Solridex.InSync.Subsystems.Preferences.Models;

namespace Solridex.InSync
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application, IArchiveManagementSink, ICacheManagementSink, IDeviceManagementSink, IAudioPlayerSubsystemListenerSink, IFootPedalSubsystemSink, IHomeControllerSink, IJobSubsystemListener, INetworkSubsystemListener, IOperationSubsystemSink, IPACSSubsystemListenerSink, IPreferencesListenerSink, ISessionListenerSink, IUploadListenerSink, IUploadManagementSink, IMicrophoneManagementSubsystemListenerSink, IPreferencesSink, ISystemTrayManagementSink, ITicketSubsystemSink, IVersionSubsystemSink, IWindowsHookSink
	{
		/// <summary>
		/// Creates the home controller view model and every page under it, then stores it in the
		/// homeControllerViewModel field as the last step. It reads the preferences,
		/// uploadManagement, sessionSubsystem, microphoneManagementSubsystem and homeViewModel
		/// members. It awaits microphone configuration once per connected RecMic or SpeechMike
		/// device, so its run time grows with the number of devices.
		/// </summary>
		private async Task CreateHomeControllerViewModelAsync()
		{
			// Home
			var homeControllerViewModel = new HomeControllerViewModel(this, operationSubsystem);
			// A separate source is used for the record-keyboard command, so that command is
			// guarded by its own flow rather than by the controller flow built further down.
			var homeControllerViewModelCommandFlow = new Source<HomeControllerViewModel>();
			// The command is guarded by CanSendHomeRecordKeyboardCommand. GetValueOrDefault turns
			// a null value into false, so the command stays unavailable until the property holds
			// true.
			homeControllerViewModel.SendHomeRecordKeyboardCommand = CommandFactory.Create(homeControllerViewModelCommandFlow.PropertyHasValue(nameof(HomeControllerViewModel.CanSendHomeRecordKeyboardCommand), i => (bool?)i.CanSendHomeRecordKeyboardCommand.GetValueOrDefault(), true), Execute);
			// Fill comes after the command is created, so the command's guard is attached before
			// the view model is handed to the source.
			homeControllerViewModelCommandFlow.Fill(homeControllerViewModel);
			// Options
			var options = new OptionsViewModel(homeControllerViewModel, cacheManagement);
			// Recording settings are built by a separate helper and attached before the option
			// list is set up.
			options.RecordingSettings = CreateRecordingSettingsViewModel();
			// The order of these entries is the order of the option list. Each entry pairs an
			// OptionTypes value with its ToDisplayText label.
			options.OptionsList = new ObservableCollection<SelectableOptionViewModel<OptionTypes>>()
			{
				new SelectableOptionViewModel<OptionTypes>(OptionTypes.WorkstationSettings, OptionTypes.WorkstationSettings.ToDisplayText()),
				new SelectableOptionViewModel<OptionTypes>(OptionTypes.WorkstationDefaults, OptionTypes.WorkstationDefaults.ToDisplayText()),
				new SelectableOptionViewModel<OptionTypes>(OptionTypes.RecordingSettings, OptionTypes.RecordingSettings.ToDisplayText()),
				new SelectableOptionViewModel<OptionTypes>(OptionTypes.PACS, OptionTypes.PACS.ToDisplayText()),
				new SelectableOptionViewModel<OptionTypes>(OptionTypes.SecuritySettings, OptionTypes.SecuritySettings.ToDisplayText()),
				new SelectableOptionViewModel<OptionTypes>(OptionTypes.MyAccountInformation, OptionTypes.MyAccountInformation.ToDisplayText()),
				new SelectableOptionViewModel<OptionTypes>(OptionTypes.MyFavorites, OptionTypes.MyFavorites.ToDisplayText()),
				new SelectableOptionViewModel<OptionTypes>(OptionTypes.PowerMicSettings, OptionTypes.PowerMicSettings.ToDisplayText()),
				new SelectableOptionViewModel<OptionTypes>(OptionTypes.RecMicSettings, OptionTypes.RecMicSettings.ToDisplayText()),
				new SelectableOptionViewModel<OptionTypes>(OptionTypes.SpeechMikeSettings, OptionTypes.SpeechMikeSettings.ToDisplayText()),
				new SelectableOptionViewModel<OptionTypes>(OptionTypes.FootPedalSettings, OptionTypes.FootPedalSettings.ToDisplayText()),
			};
			// Starts on the workstation settings page. FirstOrDefault would give null if that
			// entry were missing, but the list above includes it.
			options.SelectedOptions = options.OptionsList.Where(i => i.Value == OptionTypes.WorkstationSettings).FirstOrDefault();
			// Workstation Settings
			var workstationSettingsViewModel = options.WorkstationSettings;
			// Each workstation setting gets its own property flow from this source. Every flow
			// writes its value back into options.WorkstationSettings and then marks the
			// workstation settings as changed.
			var workstationSettingsViewModelFlow = new Source<WorkstationSettingsViewModel>();
			var runOnStartup = workstationSettingsViewModelFlow.Property(nameof(WorkstationSettingsViewModel.RunOnStartup), i => i.RunOnStartup);
			var showHomeWindowOnStartup = workstationSettingsViewModelFlow.Property(nameof(WorkstationSettingsViewModel.ShowHomeWindowOnStartup), i => i.ShowHomeWindowOnStartup);
			var noPromptToConfigureWhenConnected = workstationSettingsViewModelFlow.Property(nameof(WorkstationSettingsViewModel.NoPromptToConfigureWhenConnected), i => i.NoPromptToConfigureWhenConnected);
			var retainDays = workstationSettingsViewModelFlow.Property(nameof(WorkstationSettingsViewModel.RetainDays), i => i.RetainDays);
			var retainLogDays = workstationSettingsViewModelFlow.Property(nameof(WorkstationSettingsViewModel.RetainLogDays), i => i.RetainLogDays);
			var uploadLimit = workstationSettingsViewModelFlow.Property(nameof(WorkstationSettingsViewModel.UploadLimit), i => i.UploadLimit);
			var hideAvailableUpgrades = workstationSettingsViewModelFlow.Property(nameof(WorkstationSettingsViewModel.HideAvailableUpgrades), i => i.HideAvailableUpgrades);
			// This single action is shared as the change callback by all seven workstation
			// properties below.
			var setWorkstationSettingsHasChanged = new Action(() => options.WorkstationSettingsHasChanged());
			// The first delegate copies the value into the options' workstation settings. The
			// second reports the change through WorkstationSettingsHasChanged.
			runOnStartup.Attach(i => options.WorkstationSettings.RunOnStartup = i, setWorkstationSettingsHasChanged);
			showHomeWindowOnStartup.Attach(i => options.WorkstationSettings.ShowHomeWindowOnStartup = i, setWorkstationSettingsHasChanged);
			noPromptToConfigureWhenConnected.Attach(i => options.WorkstationSettings.NoPromptToConfigureWhenConnected = i, setWorkstationSettingsHasChanged);
			retainDays.Attach(i => options.WorkstationSettings.RetainDays = i, setWorkstationSettingsHasChanged);
			retainLogDays.Attach(i => options.WorkstationSettings.RetainLogDays = i, setWorkstationSettingsHasChanged);
			uploadLimit.Attach(i => options.WorkstationSettings.UploadLimit = i, setWorkstationSettingsHasChanged);
			hideAvailableUpgrades.Attach(i => options.WorkstationSettings.HideAvailableUpgrades = i, setWorkstationSettingsHasChanged);
			// Fill runs after all seven attachments, so each flow is wired before the source
			// receives the view model.
			workstationSettingsViewModelFlow.Fill(workstationSettingsViewModel);

			// PACS
			var pacsSettingsViewModel = options.PACSSettings;
			// Port-based and XML-based PACS actions come from separate lists, so each picker only
			// offers actions of its own kind. Each action is wrapped with its display text.
			var pacsPortActionList = PACSActionTypesExtensions.GetPortActionTypes().Select(i => new SelectableOptionViewModel<PACSActionTypes>(i, i.ToDisplayText())).ToList();
			var pacsXmlActionList = PACSActionTypesExtensions.GetXmlActionTypes().Select(i => new SelectableOptionViewModel<PACSActionTypes>(i, i.ToDisplayText())).ToList();
			pacsSettingsViewModel.PACSPortActionList = new ObservableCollection<SelectableOptionViewModel<PACSActionTypes>>(pacsPortActionList);
			pacsSettingsViewModel.PACSXmlActionList = new ObservableCollection<SelectableOptionViewModel<PACSActionTypes>>(pacsXmlActionList);
			var pacsSettingsViewModelFlow = new Source<PACSSettingsViewModel>();
			// This flow feeds only the edit and delete commands below and is never attached to a
			// setter.
			var selectedPACSPort = pacsSettingsViewModelFlow.PropertyHasValue(nameof(PACSSettingsViewModel.SelectedPACSField), i => i.SelectedPACSField);
			var pacsPort = pacsSettingsViewModelFlow.PropertyHasValue(nameof(PACSSettingsViewModel.PACSPort), i => i.PACSPort);
			// PACSFolder is a reference value, so it uses PropertyNotNull, while the value-typed
			// properties around it use PropertyHasValue.
			var pacsFolder = pacsSettingsViewModelFlow.PropertyNotNull(nameof(PACSSettingsViewModel.PACSFolder), i => i.PACSFolder);
			var closePACSPort = pacsSettingsViewModelFlow.PropertyHasValue(nameof(PACSSettingsViewModel.ClosePACSPort), i => i.ClosePACSPort);
			var useUserForUndefinedPACSMessage = pacsSettingsViewModelFlow.PropertyHasValue(nameof(PACSSettingsViewModel.UseUserForUndefinedPACSMessage), i => i.UseUserForUndefinedPACSMessage);
			var selectedPACSPortAction = pacsSettingsViewModelFlow.PropertyHasValue(nameof(PACSSettingsViewModel.SelectedPACSPortAction), i => i.SelectedPACSPortAction);
			var selectedPACSXmlAction = pacsSettingsViewModelFlow.PropertyHasValue(nameof(PACSSettingsViewModel.SelectedPACSXmlAction), i => i.SelectedPACSXmlAction);
			var selectedPACSCommunication = pacsSettingsViewModelFlow.PropertyHasValue(nameof(PACSSettingsViewModel.SelectedPACSCommunication), i => i.SelectedPACSCommunication);
			// Shared change callback for every PACS property, the same way the workstation section
			// uses its own.
			var setHasChanged = new Action(() => options.PACSSettingsHasChanged());
			pacsPort.Attach(i => options.PACSSettings.PACSPort = i, setHasChanged);
			pacsFolder.Attach(i => options.PACSSettings.PACSFolder = i, setHasChanged);
			closePACSPort.Attach(i => options.PACSSettings.ClosePACSPort = i, setHasChanged);
			useUserForUndefinedPACSMessage.Attach(i => options.PACSSettings.UseUserForUndefinedPACSMessage = i, setHasChanged);
			selectedPACSPortAction.Attach(i => options.PACSSettings.SelectedPACSPortAction = i, setHasChanged);
			selectedPACSXmlAction.Attach(i => options.PACSSettings.SelectedPACSXmlAction = i, setHasChanged);
			selectedPACSCommunication.Attach(i => options.PACSSettings.SelectedPACSCommunication = i, setHasChanged);
			// Folder selection and adding a field are tied to the whole PACS source.
			pacsSettingsViewModel.SelectPACSFolder = CommandFactory.Create(pacsSettingsViewModelFlow, options.ExecuteSelectPACSFolder);
			pacsSettingsViewModel.AddPACSField = AsyncCommand.Create(pacsSettingsViewModelFlow, options.AddPACSFieldAsync);
			// Edit and delete are tied to the selected-field flow instead, so they act on the
			// field chosen in SelectedPACSField.
			pacsSettingsViewModel.EditPACSField = AsyncCommand.Create(selectedPACSPort, options.EditPACSFieldAsync);
			pacsSettingsViewModel.DeletePACSField = CommandFactory.Create(selectedPACSPort, options.ConfirmDeletePACSField);
			// Fill runs last, after every property flow and command for this source has been
			// attached.
			pacsSettingsViewModelFlow.Fill(pacsSettingsViewModel);

			// My Favorites
			var myFavoritesViewModel = options.MyFavorites;
			var myFavoritesViewModelFlow = new Source<MyFavoritesViewModel>();
			// Both favourites flows use PropertyNotNull. The select-all and deselect-all commands
			// are guarded by whether their collection is present.
			var favoriteDocumentTypesFlow = myFavoritesViewModelFlow.PropertyNotNull(nameof(MyFavoritesViewModel.FavoriteDocumentTypes), i => i.FavoriteDocumentTypes);
			var favoriteLocationsFlow = myFavoritesViewModelFlow.PropertyNotNull(nameof(MyFavoritesViewModel.FavoriteLocations), i => i.FavoriteLocations);
			myFavoritesViewModel.SelectAllFavoriteDocumentTypes = CommandFactory.Create(favoriteDocumentTypesFlow, options.ExecuteSelectAllFavoriteDocumentTypes);
			myFavoritesViewModel.DeselectAllFavoriteDocumentTypes = CommandFactory.Create(favoriteDocumentTypesFlow, options.ExecuteDeselectAllFavoriteDocumentTypes);
			myFavoritesViewModel.SelectAllFavoriteLocations = CommandFactory.Create(favoriteLocationsFlow, options.ExecuteSelectAllFavoriteLocations);
			myFavoritesViewModel.DeselectAllFavoriteLocations = CommandFactory.Create(favoriteLocationsFlow, options.ExecuteDeselectAllFavoriteLocations);
			// Fill comes after the four commands have been created on the two flows.
			myFavoritesViewModelFlow.Fill(myFavoritesViewModel);
			// PowerMic
			Func<ObservableCollection<PowerMicButtonCommandViewModel>> powerMicButtonCommandViewModels = () => new ObservableCollection<PowerMicButtonCommandViewModel>()
			{
				ViewModelFactory.Create(MicrophoneButton.Complete), // Complete
				ViewModelFactory.Create(MicrophoneButton.FastFoward), // FastForward
				ViewModelFactory.Create(MicrophoneButton.Hold), // Hold
				ViewModelFactory.Create(MicrophoneButton.JumpToStart), // JumpToStart
				ViewModelFactory.Create(MicrophoneButton.JumpToEnd), // JumpToEnd
				ViewModelFactory.Create(MicrophoneButton.NewDictation), // NewDictation
				ViewModelFactory.Create(MicrophoneButton.TogglePlay), // PlayPause
				ViewModelFactory.Create(MicrophoneButton.ToggleRecord), // Record
				ViewModelFactory.Create(MicrophoneButton.RecordMode), // RecordMode
				ViewModelFactory.Create(MicrophoneButton.RecordingWindow), // RecordingWindow
				ViewModelFactory.Create(MicrophoneButton.Rewind), // Rewind
				ViewModelFactory.Create(MicrophoneButton.Stat), // Stat
				ViewModelFactory.Create(MicrophoneButton.HoldRecord), // Hold Record
			};
			// Reset builds a new set of defaults from the factory above, so edits made to the
			// previous items do not stay after a reset.
			Action resetPowerMicSettings = () =>
			{
				// Every call of the factory gives a new collection of thirteen button command view
				// models, so the reset drops any changes made to the old items.
				options.PowerMicSettings.PowerMicCommands = powerMicButtonCommandViewModels();
			};
			// The PowerMic settings get the default commands and a reset command that asks for
			// confirmation first.
			options.PowerMicSettings = new PowerMicSettingsViewModel() 
			{
				PowerMicCommands = powerMicButtonCommandViewModels(),
				ResetSettings = new ActionCommand(async () => 
				{
					// OKCancel with OK as the default result; the reset happens only when the user
					// answers OK.
					var result = MessageBox.Show(Resources_AppMessages.ResetRecMicSettings_PromptToConfirm, AppContext.AssemblyName, MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK);
					if (result == MessageBoxResult.OK)
						resetPowerMicSettings();
				})
			};
			// This call replaces the initializer's collection with a fresh default set.
			resetPowerMicSettings();
			// RecMic
			var recMicSettings = new MicrophoneSettingsViewModel();
			// Configuration view models are collected into plain lists first and turned into
			// observable collections once the loop is done.
			var recMicMicrophoneConfigurationViewModels = new List<MicrophoneConfigurationViewModel>();
			// SpeechMike
			var speechMikeSettings = new MicrophoneSettingsViewModel();
			var speechMikeMicrophoneConfigurationViewModels = new List<MicrophoneConfigurationViewModel>();
			// Goes through the connected microphones in order and awaits each configuration one at
			// a time, never in parallel.
			foreach (var microphone in microphoneManagementSubsystem.ConnectedMicrophones)
			{
				// Microphones that do not implement IConfigurableMicrophone are skipped, so they
				// appear on neither settings page.
				if (microphone is IConfigurableMicrophone configurableMicrophone)
				{
					// Each configurable microphone is sorted by type into the RecMic or SpeechMike
					// list. The settings object passed in is the page that the configuration
					// belongs to.
					switch (configurableMicrophone.MicrophoneType)
					{
						// None is skipped explicitly. Any other type not listed falls through the
						// switch and is also left out.
						case MicrophoneType.None:
							continue;
						case MicrophoneType.RecMic:
							// A RecMic device is configured against recMicSettings and added to
							// the RecMic list.
							var recMicMicrophoneConfigurationViewModel = await CreateMicrophoneConfigurationViewModelAsync(configurableMicrophone, recMicSettings);
							recMicMicrophoneConfigurationViewModels.Add(recMicMicrophoneConfigurationViewModel);
							break;
						case MicrophoneType.SpeechMike:
							// A SpeechMike device is configured against speechMikeSettings and
							// added to the SpeechMike list.
							var speechMikeMicrophoneConfigurationViewModel = await CreateMicrophoneConfigurationViewModelAsync(configurableMicrophone, speechMikeSettings);
							speechMikeMicrophoneConfigurationViewModels.Add(speechMikeMicrophoneConfigurationViewModel);
							break;
					}
				}
			}
			// The RecMic page is filled only after the loop, so it shows every RecMic found in a
			// single collection. TabIndex 0 opens its first tab.
			recMicSettings.Caption = "The following RecMic devices are connected to your system.";
			recMicSettings.Microphones = new ObservableCollection<MicrophoneConfigurationViewModel>(recMicMicrophoneConfigurationViewModels);
			recMicSettings.TabIndex = 0;
			options.RecMicSettings = recMicSettings;

			// The RecMic page is wired to its own source and then filled.
			var recMicSettingsViewModel = new Source<MicrophoneSettingsViewModel>();
			// CollectionChanged is derived from the Microphones property, so this flow follows
			// changes to the collection and not just replacement of the property.
			var recMicSettingsViewModelMicrophoneConfigurationViewModels = recMicSettingsViewModel.Property(nameof(MicrophoneSettingsViewModel.Microphones), i => i.Microphones).CollectionChanged();
			recMicSettingsViewModelMicrophoneConfigurationViewModels.Attach(i => { }, () => { });
			recMicSettingsViewModelMicrophoneConfigurationViewModels.ForEachItem(i => { }, i => i.FirstOrDefault());
			recMicSettingsViewModel.Fill(recMicSettings);
			// HasChanged is cleared after Fill, so the RecMic page starts out unmodified whatever
			// its setup did.
			recMicSettings.HasChanged = false;

			// Same steps as the RecMic page, applied to the SpeechMike list.
			speechMikeSettings.Caption = "The following SpeechMike devices are connected to your system.";
			speechMikeSettings.Microphones = new ObservableCollection<MicrophoneConfigurationViewModel>(speechMikeMicrophoneConfigurationViewModels);
			speechMikeSettings.TabIndex = 0;
			options.SpeechMikeSettings = speechMikeSettings;

			// The SpeechMike page is wired to its own source and then filled.
			var speechMikeSettingsViewModel = new Source<MicrophoneSettingsViewModel>();
			var speechMikeSettingsViewModelMicrophoneConfigurationViewModels = speechMikeSettingsViewModel.Property(nameof(MicrophoneSettingsViewModel.Microphones), i => i.Microphones).CollectionChanged();
			speechMikeSettingsViewModelMicrophoneConfigurationViewModels.Attach(i => { }, () => { });
			speechMikeSettingsViewModelMicrophoneConfigurationViewModels.ForEachItem(i => { }, i => i.FirstOrDefault());
			speechMikeSettingsViewModel.Fill(speechMikeSettings);
			// HasChanged is cleared after Fill, so the SpeechMike page also starts out unmodified.
			speechMikeSettings.HasChanged = false;
			// The optionsViewModel field must be set here, because it is read below when the
			// controller's Options is assigned and when the save and cancel commands are created.
			optionsViewModel = options;
			// The dictation log opens on today's date for both the start and end of its range. Its
			// upload flags come from the upload manager's current state.
			dictationLogViewModel = new DictationLogViewModel(homeControllerViewModel)
			{
				StartDate = DateTime.Now,
				EndDate = DateTime.Now,
				EnableSaveDictation = preferences.EnableSaveDictation,
				CanUploadDictations = uploadManagement.FilesWaitingToUpload > 0 && !uploadManagement.IsUploading,
				IsUploading = uploadManagement.IsUploading
			};
			// The connected devices page shares the App's ConnectedDevices collection.
			var connectedDevicesViewModel = new ConnectedDevicesViewModel(homeControllerViewModel)
			{
				ConnectedDevices = ConnectedDevices
			};
			// homeViewModel is an App field set elsewhere and is attached here as it stands.
			homeControllerViewModel.Home = homeViewModel;
			homeControllerViewModel.DictationLog = dictationLogViewModel;
			homeControllerViewModel.ConnectedDevices = connectedDevicesViewModel;
			homeControllerViewModel.Options = optionsViewModel;
			// The user session is taken from the session subsystem when the controller is built.
			homeControllerViewModel.UserSession = sessionSubsystem.GetCurrentSession();
			// The window opens on the Home tab.
			homeControllerViewModel.CurrentTab = HomeTabs.Home;
			// MyAccountInformation
			options.MyAccountInformation.IsEmailNotVerified = false;
			// Email updating, processing and validity all start out false; the flows below
			// recompute them once the source is filled.
			options.MyAccountInformation.CanUpdateEmail = false;
			options.MyAccountInformation.IsProcessing = false;
			options.MyAccountInformation.EmailValid = false;
			var myAccountInformationViewModel = options.MyAccountInformation;
			var myAccountInformationViewModelFlow = new Source<MyAccountInformationViewModel>();
			// HasChanged and IsProcessing are turned into nullable flows with a default of false
			// for the joins below.
			var myAccountInformationViewModelHasChanged = myAccountInformationViewModelFlow.PropertyHasValue(nameof(MyAccountInformationViewModel.HasChanged), i => (bool?)i.HasChanged, false);
			var myAccountInformationViewModelIsProcessing = myAccountInformationViewModelFlow.PropertyHasValue(nameof(MyAccountInformationViewModel.IsProcessing), i => i.IsProcessing, false);
			var myAccountInformationViewModelEmail = myAccountInformationViewModelFlow.Property(nameof(MyAccountInformationViewModel.Email), i => i.Email);
			// This flow reads IsProcessing and supplies the second value of the join that decides
			// CanUpdateEmail.
			var myAccountInformationViewModelCansEditContactInformation = myAccountInformationViewModelFlow.Property(nameof(MyAccountInformationViewModel.IsProcessing), i => i.IsProcessing);
			var myAccountInformationViewModelEmailValid = myAccountInformationViewModelFlow.Property(nameof(MyAccountInformationViewModel.EmailValid), i => i.EmailValid);
			var myAccountInformationViewModelNewEmail = myAccountInformationViewModelFlow.Property(nameof(MyAccountInformationViewModel.NewEmail), i => i.NewEmail);
			var myAccountInformationViewModelVerifyEmail = myAccountInformationViewModelFlow.Property(nameof(MyAccountInformationViewModel.VerifyEmail), i => i.VerifyEmail);
			// This flow reads IsEmailNotVerified and negates it, so its value matches the
			// IsEmailVerified property it is copied into below.
			var myAccountInformationViewModelIsEmailVerified = myAccountInformationViewModelFlow.Property(nameof(MyAccountInformationViewModel.IsEmailNotVerified), i => !i.IsEmailNotVerified);
			// Joins verification status, the change flag and the email into one tuple, so the
			// option caption is worked out from all three together.
			var flowIsEmailVerifiedEmailPromptForUpdate = FlowFactory.Join(myAccountInformationViewModelIsEmailVerified, myAccountInformationViewModelHasChanged, myAccountInformationViewModelEmail);
			// The resend command is guarded by the change flag and the processing flag together.
			var flowIsEmailVerifiedEmailPromptForUpdateIsProcessingHasChanged = FlowFactory.Join(myAccountInformationViewModelHasChanged, myAccountInformationViewModelIsProcessing);
			// The contact option entry is looked up once. If it were missing, the caption updates
			// below would do nothing.
			var contactInfoOptions = options.OptionsList.FirstOrDefault(c => c.Value == OptionTypes.MyAccountInformation);
			flowIsEmailVerifiedEmailPromptForUpdate.AttachAction(t => 
			{
				// The caption is changed only while the account option is checked.
				if (contactInfoOptions != null && contactInfoOptions.IsChecked)
				{
					var isEmailVerified = t.Item1;
					var hasChanged = t.Item2;
					var email = t.Item3;
					// An unverified email shows the warning caption whatever else has changed.
					if (isEmailVerified == false)
					{
						// The caption carries inline Bold markup for its warning text.
						contactInfoOptions.Caption = $@"Contact Info <Bold Foreground=""Red"">Verify Email</Bold>";
					}
					else if (hasChanged == false)
					{
						// A verified email with no pending change shows the email as the caption.
						// A verified email with pending changes leaves the caption as it was.
						contactInfoOptions.Caption = email;
					}
				}
			});
			// Copies the negated IsEmailNotVerified value into IsEmailVerified.
			myAccountInformationViewModelIsEmailVerified.AttachAction(i => myAccountInformationViewModel.IsEmailVerified = i);
			myAccountInformationViewModelEmail.AttachAction(i => myAccountInformationViewModel.Email = i);
			var flowIsProcessingEmailValid = FlowFactory.Join(myAccountInformationViewModelEmailValid, myAccountInformationViewModelCansEditContactInformation);
			// CanUpdateEmail needs EmailValid to be true and IsProcessing to be anything other
			// than true. For example, valid with processing null gives true; valid with processing
			// true gives false.
			flowIsProcessingEmailValid.AttachAction(t => myAccountInformationViewModel.CanUpdateEmail = t.Item1 == true && t.Item2 != true);
			var flowNewEmailCanResend = FlowFactory.Join(myAccountInformationViewModelNewEmail.IsNotNullOrEmpty(), myAccountInformationViewModelVerifyEmail.IsNotNullOrEmpty());
			// Resending is allowed only when a new email is entered and the verify field is empty.
			// For example, NewEmail "x" with an empty VerifyEmail gives true; both filled gives
			// false.
			flowNewEmailCanResend.AttachAction(i => myAccountInformationViewModel.CanResend = !string.IsNullOrEmpty(i.Item1) && string.IsNullOrEmpty(i.Item2));
			// The command's guard comes from the HasChanged and IsProcessing join.
			myAccountInformationViewModel.ResendVerificationEmail = CommandFactory.Create(flowIsEmailVerifiedEmailPromptForUpdateIsProcessingHasChanged, ResendVerificationEmailAsync);
			// The update command shares the same join that sets CanUpdateEmail.
			myAccountInformationViewModel.UpdateEmail = CommandFactory.Create(flowIsProcessingEmailValid, UpdateEmail);
			myAccountInformationViewModel.CancelUpdateEmail = new ActionCommand(CancelUpdateEmail);
			// Fill runs after all account flows, actions and commands are attached.
			myAccountInformationViewModelFlow.Fill(myAccountInformationViewModel);

			// Options
			var optionsViewModelFlow = new Source<OptionsViewModel>();
			// Save and cancel both depend on the options' HasChanged flag.
			var optionsHasChanged = optionsViewModelFlow.PropertyHasValue(nameof(OptionsViewModel.HasChanged), i => i.HasChanged, true);
			// Saving runs as an operation described as "Saving Options" and is passed to the
			// operation subsystem.
			optionsViewModel.SaveOptionsCommand = AsyncCommand.Create(optionsHasChanged, SaveOptionsAsync, new Operation() { Description = "Saving Options" }, operationSubsystem);
			optionsViewModel.CancelOptionsCommand = AsyncCommand.Create(optionsHasChanged, CancelOptionsAsync);
			// This source is filled with the optionsViewModel field assigned above.
			optionsViewModelFlow.Fill(optionsViewModel);

			// HomeControllerViewModel
			var homeControllerViewModelFlow = new Source<HomeControllerViewModel>();
			// A change of CurrentTab goes to CurrentTabChanged, and
			// HomeControllerViewModel_PropertyChanged is passed in as the second callback.
			homeControllerViewModelFlow.Property(nameof(HomeControllerViewModel.CurrentTab), i => i.CurrentTab).Attach(CurrentTabChanged, HomeControllerViewModel_PropertyChanged);
			// The session-related flows below all come from this not-null UserSession flow.
			var userSessionProperty = homeControllerViewModelFlow.PropertyNotNull(nameof(HomeControllerViewModel.UserSession), i => i.UserSession);
			// Reports a user change to App Center Analytics with the client's external id and
			// system name.
			Action<UserSessionViewModel> changeUserSession = i =>
			{
				Analytics.TrackEvent("User Changed", new Dictionary<string, string>()
				{
					{  "External Client Id", i.User.Client.ExternalClientId.ToString() },
					{  "System Name", i.User.Client.ClientSupportInformation.SystemName }
				});
			};
			// For each user session value, the change is reported first. The second callback
			// applies the upload comment and subscribes to the session's PropertyChanged.
			userSessionProperty.Attach(i =>
			{
				changeUserSession(i);
			},
			() =>
			{
				HomeControllerViewModel_UploadChanged(homeControllerViewModel.UserSession.User.UploadComment);
				homeControllerViewModel.UserSession.PropertyChanged += UserSession_PropertyChanged;
			});
			// Walks from the session through User, Client and ClientSupportInformation down to a
			// non-empty SystemName. The hot keys are rebuilt only once that whole path holds a
			// value.
			userSessionProperty.PropertyNotNull(nameof(UserSessionViewModel.User), i => i.User).PropertyNotNull(nameof(UserViewModel.Client), i => i.Client).PropertyNotNull(nameof(ClientViewModel.ClientSupportInformation), i => i.ClientSupportInformation).PropertyNotNull(nameof(ClientSupportInformationViewModel.SystemName), i => i.SystemName).IsNotNullOrEmpty().Attach(i =>
			{
				// Rebuilds the hot key list from the current preferences. All four events share
				// the same Alt, Ctrl and Shift settings and differ only in the key name and its
				// virtual key code.
				hotKeyEventDictionary = new ObservableCollection<HotKeyEvent>()
				{
					new HotKeyEvent()
					{
						// The virtual key code is derived from the key name that is stored in
						// preferences.
						EventName = WindowsHookConstants.EventNameStartRecording,
						SysKeyAltVk = preferences.SysKeyAlt,
						SysKeyCtrlVk = preferences.SysKeyCtrl,
						SysKeyShiftVk = preferences.SysKeyShift,
						KeyName = preferences.StartRecording,
						HotKeyEventVk = WindowsHookKeys.NameToVirtualKeyCode(preferences.StartRecording)
					},
					new HotKeyEvent()
					{
						EventName = WindowsHookConstants.EventNamePauseRecording,
						SysKeyAltVk = preferences.SysKeyAlt,
						SysKeyCtrlVk = preferences.SysKeyCtrl,
						SysKeyShiftVk = preferences.SysKeyShift,
						KeyName = preferences.PauseRecording,
						HotKeyEventVk = WindowsHookKeys.NameToVirtualKeyCode(preferences.PauseRecording)
					},
					new HotKeyEvent()
					{
						EventName = WindowsHookConstants.EventNameStopRecording,
						SysKeyAltVk = preferences.SysKeyAlt,
						SysKeyCtrlVk = preferences.SysKeyCtrl,
						SysKeyShiftVk = preferences.SysKeyShift,
						KeyName = preferences.StopRecording,
						HotKeyEventVk = WindowsHookKeys.NameToVirtualKeyCode(preferences.StopRecording)
					},
					new HotKeyEvent()
					{
						EventName = WindowsHookConstants.EventNameFastForwardPlayback,
						SysKeyAltVk = preferences.SysKeyAlt,
						SysKeyCtrlVk = preferences.SysKeyCtrl,
						SysKeyShiftVk = preferences.SysKeyShift,
						KeyName = preferences.FastForwardPlayback,
						HotKeyEventVk = WindowsHookKeys.NameToVirtualKeyCode(preferences.FastForwardPlayback)
					}
				};
				// The commands are set only after the list has been fully replaced, so they see
				// all four events.
				SetHotKeyCommands();
			},
			() =>
			{
				// Each hot key event is passed to HomeControllerViewModel_PropertyChanged, and
				// then changes to the support information are subscribed.
				foreach (var k in hotKeyEventDictionary)
					HomeControllerViewModel_PropertyChanged(k);

				homeControllerViewModel.UserSession.User.Client.ClientSupportInformation.PropertyChanged += ClientSupportInformation_PropertyChanged;
			});

			// Whether the user can manage the system depends on whether the user's permission list
			// contains the "MS" entry. The second callback subscribes to the user's
			// PropertyChanged.
			userSessionProperty.Attach(i => HomeControllerViewModel_CanManageSystemChanged(homeControllerViewModel.UserSession.User.PermissionList.Contains("MS")), () =>
			{
				homeControllerViewModel.UserSession.User.PropertyChanged += User_PropertyChanged;
			});

			// Fill happens after the tab, session, hot key and permission flows are all attached.
			homeControllerViewModelFlow.Fill(homeControllerViewModel);
			// Initial load
			PopulateOptionsFromPreferences(options);
			// Preferences are copied into the options first; then the controller's flows and the
			// options' flows are started, in that order.
			homeControllerViewModel.InitializeDataFlow();
			options.InitializeDataFlow();
			// HasChanged is cleared after the preferences are loaded, so the save and cancel
			// commands, which depend on it, do not treat the loaded values as unsaved edits.
			options.HasChanged = false;
			// The switch-user view model is attached from an existing App field.
			homeControllerViewModel.SwitchUserViewModel = switchUserViewModel;
			// The finished controller is published to the field only after all of its wiring is
			// complete.
			this.homeControllerViewModel = homeControllerViewModel;
		}
	}
}
