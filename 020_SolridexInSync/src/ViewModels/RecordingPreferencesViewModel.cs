/*
 * Carries the recording settings as bindable properties: nullable flags and second counts, a dock
 * position, thirteen hot key slots with the hot keys offered for them, the dock positions offered,
 * and file paths for the audio cues. Value-typed and string properties notify only when the value
 * changes. Hot keys and the offered lists notify only when a different instance is assigned.
 * CurrentHotKeys reads the thirteen slots into a new array on every call, so callers get a
 * snapshot of the chosen keys, not a live view of them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Wpf.Configuration.ViewModels;

namespace Solridex.InSync.ViewModels
{
  /// <summary>
  /// The recording preferences as the settings screen edits them: upload validation, global hot
  /// keys, the compact screen, skip lengths, searching and the audio cues. PreferencesSubsystem
  /// builds it and stores it back.
  /// </summary>
  public class RecordingPreferencesViewModel : INotifyPropertyChanged
  {
    /// <summary>
    /// Like the other bool? settings here, this starts as null. The != check treats null as
    /// different from both true and false, so the first assignment of either value notifies. A
    /// check box bound to a null value shows its indeterminate state.
    /// </summary>
    private bool? _EnableUploadValidation;
    public bool? EnableUploadValidation { get { return _EnableUploadValidation; } set { if (_EnableUploadValidation != value) { _EnableUploadValidation = value; OnPropertyChanged("EnableUploadValidation"); } } }

    private bool? _UseGlobalRecordingKeys;
    public bool? UseGlobalRecordingKeys { get { return _UseGlobalRecordingKeys; } set { if (_UseGlobalRecordingKeys != value) { _UseGlobalRecordingKeys = value; OnPropertyChanged("UseGlobalRecordingKeys"); } } }

    private bool? _RecordScreenAlwaysOnTop;
    public bool? RecordScreenAlwaysOnTop { get { return _RecordScreenAlwaysOnTop; } set { if (_RecordScreenAlwaysOnTop != value) { _RecordScreenAlwaysOnTop = value; OnPropertyChanged("RecordScreenAlwaysOnTop"); } } }

    /// <summary>
    /// Starts at the enum's zero value until assigned. The choices for it are listed in
    /// ScreenDockPositions.
    /// </summary>
    private ScreenDockPosition _CompactRecordingScreenDockPosition;
    public ScreenDockPosition CompactRecordingScreenDockPosition { get { return _CompactRecordingScreenDockPosition; } set { if (_CompactRecordingScreenDockPosition != value) { _CompactRecordingScreenDockPosition = value; OnPropertyChanged("CompactRecordingScreenDockPosition"); } } }

    /// <summary>
    /// The second counts take any int, including zero and negative numbers, and null when unset. No
    /// range is enforced here, so any limits must be kept by whoever sets or reads them.
    /// </summary>
    private int? _SecondsToFastForward;
    public int? SecondsToFastForward { get { return _SecondsToFastForward; } set { if (_SecondsToFastForward != value) { _SecondsToFastForward = value; OnPropertyChanged("SecondsToFastForward"); } } }

    private int? _SecondsToRewind;
    public int? SecondsToRewind { get { return _SecondsToRewind; } set { if (_SecondsToRewind != value) { _SecondsToRewind = value; OnPropertyChanged("SecondsToRewind"); } } }

    private int? _SecondsToRewindOnPlayback;
    public int? SecondsToRewindOnPlayback { get { return _SecondsToRewindOnPlayback; } set { if (_SecondsToRewindOnPlayback != value) { _SecondsToRewindOnPlayback = value; OnPropertyChanged("SecondsToRewindOnPlayback"); } } }

    /// <summary>
    /// A count of days, held like the second counts above: nullable and unchecked.
    /// </summary>
    private int? _OnHoldNotificationDays;
    public int? OnHoldNotificationDays { get { return _OnHoldNotificationDays; } set { if (_OnHoldNotificationDays != value) { _OnHoldNotificationDays = value; OnPropertyChanged("OnHoldNotificationDays"); } } }

    /// <summary>
    /// A plain bool, unlike most flags here, so it starts as false and has no unset state.
    /// </summary>
    private bool _IsSearchDisabled;
    public bool IsSearchDisabled { get { return _IsSearchDisabled; } set { if (_IsSearchDisabled != value) { _IsSearchDisabled = value; OnPropertyChanged("IsSearchDisabled"); } } }

    private bool? _AutoSearchOnNewDictation;
    public bool? AutoSearchOnNewDictation { get { return _AutoSearchOnNewDictation; } set { if (_AutoSearchOnNewDictation != value) { _AutoSearchOnNewDictation = value; OnPropertyChanged("AutoSearchOnNewDictation"); } } }

    private bool? _PlayAfterRewind;
    public bool? PlayAfterRewind { get { return _PlayAfterRewind; } set { if (_PlayAfterRewind != value) { _PlayAfterRewind = value; OnPropertyChanged("PlayAfterRewind"); } } }

    /// <summary>
    /// Each hot key slot is compared by reference. Assigning a different HotKeyViewModel notifies
    /// even if it describes the same key, while changes made inside the current object are not
    /// reported by this class.
    /// </summary>
    private HotKeyViewModel _RecordHotKey;
    public HotKeyViewModel RecordHotKey { get { return _RecordHotKey; } set { if (!ReferenceEquals(_RecordHotKey, value)) { _RecordHotKey = value; OnPropertyChanged("RecordHotKey"); } } }

    private HotKeyViewModel _PlayHotKey;
    public HotKeyViewModel PlayHotKey { get { return _PlayHotKey; } set { if (!ReferenceEquals(_PlayHotKey, value)) { _PlayHotKey = value; OnPropertyChanged("PlayHotKey"); } } }

    private HotKeyViewModel _RewindHotKey;
    public HotKeyViewModel RewindHotKey { get { return _RewindHotKey; } set { if (!ReferenceEquals(_RewindHotKey, value)) { _RewindHotKey = value; OnPropertyChanged("RewindHotKey"); } } }

    private HotKeyViewModel _FastForwardHotKey;
    public HotKeyViewModel FastForwardHotKey { get { return _FastForwardHotKey; } set { if (!ReferenceEquals(_FastForwardHotKey, value)) { _FastForwardHotKey = value; OnPropertyChanged("FastForwardHotKey"); } } }

    private HotKeyViewModel _PauseHotKey;
    public HotKeyViewModel PauseHotKey { get { return _PauseHotKey; } set { if (!ReferenceEquals(_PauseHotKey, value)) { _PauseHotKey = value; OnPropertyChanged("PauseHotKey"); } } }

    private HotKeyViewModel _RecordingModeHotKey;
    public HotKeyViewModel RecordingModeHotKey { get { return _RecordingModeHotKey; } set { if (!ReferenceEquals(_RecordingModeHotKey, value)) { _RecordingModeHotKey = value; OnPropertyChanged("RecordingModeHotKey"); } } }

    private HotKeyViewModel _CompleteHotKey;
    public HotKeyViewModel CompleteHotKey { get { return _CompleteHotKey; } set { if (!ReferenceEquals(_CompleteHotKey, value)) { _CompleteHotKey = value; OnPropertyChanged("CompleteHotKey"); } } }

    private HotKeyViewModel _RecordingWindowHotKey;
    public HotKeyViewModel RecordingWindowHotKey { get { return _RecordingWindowHotKey; } set { if (!ReferenceEquals(_RecordingWindowHotKey, value)) { _RecordingWindowHotKey = value; OnPropertyChanged("RecordingWindowHotKey"); } } }

    private HotKeyViewModel _NewDictationHotKey;
    public HotKeyViewModel NewDictationHotKey { get { return _NewDictationHotKey; } set { if (!ReferenceEquals(_NewDictationHotKey, value)) { _NewDictationHotKey = value; OnPropertyChanged("NewDictationHotKey"); } } }

    private HotKeyViewModel _PlaceOnHoldHotKey;
    public HotKeyViewModel PlaceOnHoldHotKey { get { return _PlaceOnHoldHotKey; } set { if (!ReferenceEquals(_PlaceOnHoldHotKey, value)) { _PlaceOnHoldHotKey = value; OnPropertyChanged("PlaceOnHoldHotKey"); } } }

    private HotKeyViewModel _StatHotKey;
    public HotKeyViewModel StatHotKey { get { return _StatHotKey; } set { if (!ReferenceEquals(_StatHotKey, value)) { _StatHotKey = value; OnPropertyChanged("StatHotKey"); } } }

    private HotKeyViewModel _ToEndHotKey;
    public HotKeyViewModel ToEndHotKey { get { return _ToEndHotKey; } set { if (!ReferenceEquals(_ToEndHotKey, value)) { _ToEndHotKey = value; OnPropertyChanged("ToEndHotKey"); } } }

    private HotKeyViewModel _ToStartHotKey;
    public HotKeyViewModel ToStartHotKey { get { return _ToStartHotKey; } set { if (!ReferenceEquals(_ToStartHotKey, value)) { _ToStartHotKey = value; OnPropertyChanged("ToStartHotKey"); } } }

    /// <summary>
    /// The hot keys offered for the slots above. Replacing the collection notifies here; changes to
    /// its items are reported by the collection itself.
    /// </summary>
    private ObservableCollection<HotKeyViewModel> _SupportedHotKeys;
    public ObservableCollection<HotKeyViewModel> SupportedHotKeys { get { return _SupportedHotKeys; } set { if (!ReferenceEquals(_SupportedHotKeys, value)) { _SupportedHotKeys = value; OnPropertyChanged("SupportedHotKeys"); } } }

    /// <summary>
    /// The dock positions offered for CompactRecordingScreenDockPosition. The list is held by
    /// reference in the same way as SupportedHotKeys.
    /// </summary>
    private ObservableCollection<ScreenDockPostionViewModel> _ScreenDockPositions;
    public ObservableCollection<ScreenDockPostionViewModel> ScreenDockPositions { get { return _ScreenDockPositions; } set { if (!ReferenceEquals(_ScreenDockPositions, value)) { _ScreenDockPositions = value; OnPropertyChanged("ScreenDockPositions"); } } }

    /// <summary>
    /// Whether the cue files below are used. The file paths are plain strings that are not checked
    /// here, so null, empty or missing paths are stored and reported unchanged.
    /// </summary>
    private bool? _UseAudioCues;
    public bool? UseAudioCues { get { return _UseAudioCues; } set { if (_UseAudioCues != value) { _UseAudioCues = value; OnPropertyChanged("UseAudioCues"); } } }

    private string _BeginningFilePath;
    public string BeginningFilePath { get { return _BeginningFilePath; } set { if (_BeginningFilePath != value) { _BeginningFilePath = value; OnPropertyChanged("BeginningFilePath"); } } }

    private string _EndFilePath;
    public string EndFilePath { get { return _EndFilePath; } set { if (_EndFilePath != value) { _EndFilePath = value; OnPropertyChanged("EndFilePath"); } } }

    private string _FastForwardFilePath;
    public string FastForwardFilePath { get { return _FastForwardFilePath; } set { if (_FastForwardFilePath != value) { _FastForwardFilePath = value; OnPropertyChanged("FastForwardFilePath"); } } }

    private string _RewindFilePath;
    public string RewindFilePath { get { return _RewindFilePath; } set { if (_RewindFilePath != value) { _RewindFilePath = value; OnPropertyChanged("RewindFilePath"); } } }

    private string _NewDictationFilePath;
    public string NewDictationFilePath { get { return _NewDictationFilePath; } set { if (_NewDictationFilePath != value) { _NewDictationFilePath = value; OnPropertyChanged("NewDictationFilePath"); } } }

    private string _CompletedFilePath;
    public string CompletedFilePath { get { return _CompletedFilePath; } set { if (_CompletedFilePath != value) { _CompletedFilePath = value; OnPropertyChanged("CompletedFilePath"); } } }

    private string _StartRecordingFilePath;
    public string StartRecordingFilePath { get { return _StartRecordingFilePath; } set { if (_StartRecordingFilePath != value) { _StartRecordingFilePath = value; OnPropertyChanged("StartRecordingFilePath"); } } }

    private string _StopRecordingFilePath;
    public string StopRecordingFilePath { get { return _StopRecordingFilePath; } set { if (_StopRecordingFilePath != value) { _StopRecordingFilePath = value; OnPropertyChanged("StopRecordingFilePath"); } } }

    /// <summary>
    /// Another nullable flag, null until set, in the same way as the others.
    /// </summary>
    private bool? _UseClientLocationCodeOnArtifactSearch;
    public bool? UseClientLocationCodeOnArtifactSearch { get { return _UseClientLocationCodeOnArtifactSearch; } set { if (_UseClientLocationCodeOnArtifactSearch != value) { _UseClientLocationCodeOnArtifactSearch = value; OnPropertyChanged("UseClientLocationCodeOnArtifactSearch"); } } }

    /// <summary>
    /// The hot keys chosen for the recording functions, in the order of the settings screen.
    /// The "None" entry has no Value.
    /// </summary>
    public IEnumerable<HotKeyViewModel> CurrentHotKeys
    {
      // A new array is built on every read, in the fixed slot order from Record to ToStart. A slot
      // that is still null appears as a null element, so callers must expect null entries among
      // the thirteen.
      get
      {
        return new[] { RecordHotKey, PlayHotKey, RewindHotKey, FastForwardHotKey, PauseHotKey, RecordingModeHotKey, CompleteHotKey,
          RecordingWindowHotKey, NewDictationHotKey, PlaceOnHoldHotKey, StatHotKey, ToEndHotKey, ToStartHotKey };
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Property names are passed as literal strings, so renaming a property without changing its
    /// string silently breaks its bindings.
    /// </summary>
    private void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
