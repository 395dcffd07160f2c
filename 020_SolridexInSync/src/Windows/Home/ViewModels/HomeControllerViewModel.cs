/*
 * Acts as the view model behind the home window. It holds one child view model per area (home,
 * dictation log, connected devices, options, user session, switch user, recording) as notifying
 * properties. Every dictation-log, options and connected-device callback it receives through its
 * three sink interfaces is forwarded to the single IHomeControllerSink given to the constructor.
 * It also derives two pieces of state through a Solridex.DataFlow source over itself: pedal
 * collection changes mark Options as changed, and the current tab sets
 * CanSendHomeRecordKeyboardCommand. The constructor only builds these chains, and this instance is
 * passed into them only when InitializeDataFlow calls Fill.
 */
using Solridex.DataFlow;
using Solridex.InSync.Subsystems.Home;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Authentication.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Recording.ViewModels;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Solridex.InSync.Windows.Home.ViewModels
{
    /// <summary>
    /// The three sink interfaces are implemented explicitly, so their members are reachable only
    /// through an interface reference, and each one hands its arguments on to the member of the
    /// same name on the home controller sink.
    /// </summary>
    public class HomeControllerViewModel : INotifyPropertyChanged, IDictationLogSink, IOptionsSink, IConnectedDevicesSink
    {
        /// <summary>
        /// Must not be null: every forwarding member dereferences it without a check, so a null
        /// sink would throw NullReferenceException on the first callback.
        /// </summary>
        private IHomeControllerSink sink;
        private OperationSubsystem operationSubsystem;

        public HomeControllerViewModel(IHomeControllerSink sink, OperationSubsystem operationSubsystem)
        {
            this.sink = sink;
            this.operationSubsystem = operationSubsystem;

            // Assigning through the setter stores the previous value, null, as the last tab, so a
            // freshly built controller reports no previous tab.
            CurrentTab = HomeTabs.Home;
            HomeTitle = "InSync";
            // The backing field already defaults to false, so this call changes nothing and raises
            // no notification.
            OptionsHasWarning = false;

            // selfSource already exists here because field initializers run before the constructor
            // body, even though the field is declared further down. The chain walks Options, then
            // FootPedalSettings, then Pedals, and listens to that collection. Its first callback
            // flags whatever Options holds at that moment as changed, and its second callback is
            // empty.
            selfSource.PropertyNotNull("Options", i => i.Options)
                .PropertyNotNull("FootPedalSettings", i => i.FootPedalSettings).PropertyNotNull("Pedals", i => i.Pedals).CollectionChanged().Attach(i =>
                {
                    Options.HasChanged = true;
                },
                () => { }
                );

            // Narrows the CurrentTab stream to HomeTabs.Record. The first callback raises the
            // keyboard-command flag and the second lowers it, so the flag follows this filter.
            selfSource.PropertyHasValue("CurrentTab", i => i.CurrentTab).Filter(i => i == HomeTabs.Record).Attach(i =>
                {
                    CanSendHomeRecordKeyboardCommand = true;
                },
                () =>
                {
                    CanSendHomeRecordKeyboardCommand = false;
                }
                );

            // GetValueOrDefault turns an unset flag into false before the cast back to bool?, so
            // this chain sees false rather than null while the Record-tab chain has not yet set
            // the flag.
            selfSource.PropertyHasValue("CanSendHomeRecordKeyboardCommand", i => (bool?)i.CanSendHomeRecordKeyboardCommand.GetValueOrDefault(), true);
        }

        /// <summary>
        /// Source for every chain built in the constructor; InitializeDataFlow is the only place it
        /// is filled.
        /// </summary>
        private Source<HomeControllerViewModel> selfSource = new Source<HomeControllerViewModel>();
        /// <summary>
        /// Call after construction; the constructor wires the chains but never fills the source
        /// itself.
        /// </summary>
        public void InitializeDataFlow()
        {
            selfSource.Fill(this);
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscriber this does nothing. The setters below call it only when a value
        /// actually changes.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Reads Options.MyFavorites, so Options must be assigned first, or this throws
        /// NullReferenceException.
        /// </summary>
        public void DoGetUserFavorites()
        {
            sink.OnGetUserFavorites(Options.MyFavorites);
        }

        /// <summary>
        /// new CancellationToken() equals CancellationToken.None, so the sink's notification can
        /// never be cancelled from this path.
        /// </summary>
        public async Task DoUnverifiedEmailNotificationAsync(MyAccountInformationViewModel myAccountInformationViewModel)
        {
            await sink.OnUnverifiedEmailNotificationAsync(myAccountInformationViewModel, new CancellationToken());
        }

        /// <summary>
        /// Uses the same never-cancelled token as the notification call, and hands the account view
        /// model on unchanged.
        /// </summary>
        public async Task DoUpdateEmailAsync(MyAccountInformationViewModel myAccountInformationViewModel)
        {
            await sink.OnUpdateEmailAsync(myAccountInformationViewModel, new CancellationToken());
        }

        public async Task DoRecordDictationAsync()
        {
            await sink.OnRecordDictationAsync();
        }


        #endregion
        #region IDictationLogSink Members

        void IDictationLogSink.OnLoadDictationUsers(DictationLogViewModel dictationLog)
        {
            sink.OnLoadDictationUsers(dictationLog);
        }

        /// <summary>
        /// Awaiting here means the returned task completes only after the sink's search does, and a
        /// sink exception surfaces through this method.
        /// </summary>
        async Task IDictationLogSink.OnSearchDictationsAsync(DictationLogViewModel dictationLog)
        {
            await sink.OnSearchDictationsAsync(dictationLog);
        }

        void IDictationLogSink.OnPrintDictations(DictationLogViewModel dictationLog)
        {
            sink.OnPrintDictations(dictationLog);
        }

        void IDictationLogSink.OnUploadDictations(DictationLogViewModel dictationLog)
        {
            sink.OnUploadDictations(dictationLog);
        }

        void IDictationLogSink.OnSendDictationToSupport(DictationLogViewModel dictationLog)
        {
            sink.OnSendDictationToSupport(dictationLog);
        }

        async Task IDictationLogSink.OnSaveDictationAsync(DictationLogViewModel dictationLog)
        {
            await sink.OnSaveDictationAsync(dictationLog);
        }

        /// <summary>
        /// The exception reaches the sink as-is, with no wrapping or handling here.
        /// </summary>
        void IDictationLogSink.OnUpdateDictationLogFailed(Exception e)
        {
            sink.OnUpdateDictationLogFailed(e);
        }

        #endregion
        #region IOptionsSink Members

        async Task IOptionsSink.OnSaveOptionsAsync(OptionsViewModel options, Operation operation)
        {
            await sink.OnSaveOptionsAsync(options, operation);
        }

        /// <summary>
        /// Unlike the other options callbacks, this passes the whole controller to the sink rather
        /// than an options view model.
        /// </summary>
        async Task IOptionsSink.OnDeleteDictationsAsync()
        {
            await sink.OnDeleteDictationsAsync(this);
        }

        void IOptionsSink.OnOptionsChangeFailed(Exception e)
        {
            sink.OnOptionsChangeFailed(e);
        }

        void IOptionsSink.OnResetHotKeys(RecordingPreferencesViewModel recordingPreferences)
        {
            sink.OnResetHotKeys(recordingPreferences);
        }

        /// <summary>
        /// The only forwarding member with a result, and the sink's answer is returned unchanged.
        /// </summary>
        bool IOptionsSink.OnValidateAudioCue(string filename)
        {
            return sink.OnValidateAudioCue(filename);
        }

        async Task IOptionsSink.OnSelectedOptionsTypeChangedAsync(OptionsViewModel options)
        {
            await sink.OnSelectedOptionsTypeChangedAsync(options);
        }

        void IOptionsSink.OnGetCustomFileNameOptionText(SecuritySettingsViewModel securitySettings)
        {
            sink.OnGetCustomFileNameOptionText(securitySettings);
        }

        #endregion
        #region IConnectedDevicesSink Members

        async Task IConnectedDevicesSink.OnConfigureDeviceAsync(DeviceViewModel device)
        {
            await sink.OnConfigureDeviceAsync(device);
        }

        void IConnectedDevicesSink.OnIgnoreDevice(DeviceViewModel device)
        {
            sink.OnIgnoreDevice(device);
        }

        void IConnectedDevicesSink.OnUnignoreDevice(DeviceViewModel device)
        {
            sink.OnUnignoreDevice(device);
        }

        /// <summary>
        /// Takes no device, so the upload request is not tied to one device at this level.
        /// </summary>
        async Task IConnectedDevicesSink.OnUploadFilesAsync()
        {
            await sink.OnUploadFilesAsync();
        }

        void IConnectedDevicesSink.OnExploreDevice(DeviceViewModel device)
        {
            sink.OnExploreDevice(device);
        }

        #endregion

        /// <summary>
        /// Each property below stores the value and raises PropertyChanged with its own name only
        /// when the new value differs under !=, so assigning the current value again raises
        /// nothing.
        /// </summary>
        private HomeViewModel _Home;
        public HomeViewModel Home
        {
            get { return _Home; }
            set
            {
                if (_Home != value)
                {
                    _Home = value;
                    OnPropertyChanged("Home");
                }
            }
        }

        private DictationLogViewModel _DictationLog;
        public DictationLogViewModel DictationLog
        {
            get { return _DictationLog; }
            set
            {
                if (_DictationLog != value)
                {
                    _DictationLog = value;
                    OnPropertyChanged("DictationLog");
                }
            }
        }

        private ConnectedDevicesViewModel _ConnectedDevices;
        public ConnectedDevicesViewModel ConnectedDevices
        {
            get { return _ConnectedDevices; }
            set
            {
                if (_ConnectedDevices != value)
                {
                    _ConnectedDevices = value;
                    OnPropertyChanged("ConnectedDevices");
                }
            }
        }

        /// <summary>
        /// The pedal chain starts from this property, and its callback writes HasChanged on
        /// whatever Options holds when it runs.
        /// </summary>
        private OptionsViewModel _Options;
        public OptionsViewModel Options
        {
            get { return _Options; }
            set
            {
                if (_Options != value)
                {
                    _Options = value;
                    OnPropertyChanged("Options");
                }
            }
        }

        private UserSessionViewModel _UserSession;
        public UserSessionViewModel UserSession
        {
            get { return _UserSession; }
            set
            {
                if (_UserSession != value)
                {
                    _UserSession = value;
                    OnPropertyChanged("UserSession");
                }
            }
        }

        private bool _OptionsHasWarning;
        public bool OptionsHasWarning
        {
            get { return _OptionsHasWarning; }
            set
            {
                if (_OptionsHasWarning != value)
                {
                    _OptionsHasWarning = value;
                    OnPropertyChanged("OptionsHasWarning");
                }
            }
        }

        private SwitchUserViewModel _SwitchUserViewModel;
        public SwitchUserViewModel SwitchUserViewModel
        {
            get { return _SwitchUserViewModel; }
            set
            {
                if (_SwitchUserViewModel != value)
                {
                    _SwitchUserViewModel = value;
                    OnPropertyChanged("SwitchUserViewModel");
                }
            }
        }

        /// <summary>
        /// Nullable, so "no tab" is a possible state; the constructor sets Home.
        /// </summary>
        private HomeTabs? _CurrentTab;
        public HomeTabs? CurrentTab
        {
            get { return _CurrentTab; }
            set
            {
                // Only a real change moves the old value into the last tab. For example, Home then
                // Record leaves LastCurrentTab at Home, and setting Record again leaves it
                // untouched.
                if (_CurrentTab != value)
                {
                    // Writes the backing field directly, so no LastCurrentTab notification is
                    // raised when the tab changes.
                    _lastCurrentTab = _CurrentTab;
                    _CurrentTab = value;
                    OnPropertyChanged("CurrentTab");
                }
            }
        }

        /// <summary>
        /// When set from outside, unlike the update made by CurrentTab, this setter raises its own
        /// notification.
        /// </summary>
        private HomeTabs? _lastCurrentTab;
        public HomeTabs? LastCurrentTab
        {
            get { return _lastCurrentTab; }
            set
            {
                if (_lastCurrentTab != value)
                {
                    _lastCurrentTab = value;
                    OnPropertyChanged("LastCurrentTab");
                }
            }
        }

        private string _HomeTitle;
        public string HomeTitle
        {
            get { return _HomeTitle; }
            set
            {
                if (_HomeTitle != value)
                {
                    _HomeTitle = value;
                    OnPropertyChanged("HomeTitle");
                }
            }
        }

        private RecordingControllerViewModel _RecordingController;
        public RecordingControllerViewModel RecordingController
        {
            get { return _RecordingController; }
            set
            {
                if (_RecordingController != value)
                {
                    _RecordingController = value;
                    OnPropertyChanged("RecordingController");
                }
            }
        }

        /// <summary>
        /// Three-state: it stays null until the Record-tab chain first assigns it.
        /// </summary>
        private bool? _CanSendHomeRecordKeyboardCommand;
        public bool? CanSendHomeRecordKeyboardCommand
        {
            get { return _CanSendHomeRecordKeyboardCommand; }
            set
            {
                if (_CanSendHomeRecordKeyboardCommand != value)
                {
                    _CanSendHomeRecordKeyboardCommand = value;
                    OnPropertyChanged("CanSendHomeRecordKeyboardCommand");
                }
            }
        }

        /// <summary>
        /// This class never creates or runs the command; it only stores whatever is assigned and
        /// announces replacement.
        /// </summary>
        private ICommand _SendHomeRecordKeyboardCommand;
        public ICommand SendHomeRecordKeyboardCommand
        {
            get { return _SendHomeRecordKeyboardCommand; }
            set
            {
                if (_SendHomeRecordKeyboardCommand != value)
                {
                    _SendHomeRecordKeyboardCommand = value;
                    OnPropertyChanged("SendHomeRecordKeyboardCommand");
                }
            }
        }
    }

}
