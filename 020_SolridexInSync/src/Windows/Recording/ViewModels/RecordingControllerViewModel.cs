/*
 * Holds the bindable state of a recording window: the dictation being recorded or played, playback
 * and recording modes and positions, a day's schedule of dictations, lists of users, locations,
 * document types and templates, and the commands a view binds to. Every public property keeps its
 * value in a private backing field and raises PropertyChanged with its own name only when the new
 * value differs from the stored one, so bound views refresh just on real changes. The constructor
 * creates empty collections and sets starting values, and Initialize later clears the HasChanged
 * and HasData flags again. The one piece of real logic, GetUserFavoriteItems, narrows any list of
 * items to those the current session's user has not switched off as favorites, while keeping three
 * default entries.
 */
using Solridex.InSync.Common;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Authentication.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;

namespace Solridex.InSync.Windows.Recording.ViewModels
{
  /// <summary>
  /// Implements INotifyPropertyChanged so data bindings can observe each property. Commands are
  /// exposed as settable ICommand properties, and the constructor assigns none of them, so each one
  /// stays null until something outside this class sets it.
  /// </summary>
  public class RecordingControllerViewModel : INotifyPropertyChanged
  {
    #region Fields, Constructors, Constructor Helper Methods

    /// <summary>
    /// The trace source is named after the runtime type's full name, not this class's literal name,
    /// so a subclass would log under its own name.
    /// </summary>
    private TraceSource traceSource;

    /// <summary>
    /// Builds every collection first, so a view bound to this object finds empty lists rather than
    /// null ones on its first read. It then sets starting values through the public setters. No
    /// handler can be attached yet, so none of those setters reaches a listener. The session is
    /// stored as given and may be null; GetUserFavoriteItems handles a null session, a null user
    /// and a null id.
    /// </summary>
    public RecordingControllerViewModel(App app, UserSessionViewModel userSession)
    {
      traceSource = new TraceSource(GetType().FullName);
      UserList = new ObservableCollection<UserViewModel>();
      ViewTemplate = new ViewTemplateViewModel();
      LocationsList = new ObservableCollection<LocationViewModel>();
      DocumentTypeList = new ObservableCollection<DocumentTypeViewModel>();
      FavoriteLocations = new ObservableCollection<LocationViewModel>();
      AvailableLocations = new ObservableCollection<LocationViewModel>();
      ScheduleDictations = new ObservableCollection<RecordedDictationViewModel>();
      FilteredScheduleDictations = new ObservableCollection<RecordedDictationViewModel>();
      FavoriteDocumentTypes = new ObservableCollection<DocumentTypeViewModel>();
      AvailableDocumentTypes = new ObservableCollection<DocumentTypeViewModel>();
      
      // Setting false or 0 here leaves those fields as they were, because they already hold those
      // defaults and the setters see no change. The nullable flags are different: IsCompact and
      // DragStarted really move from null to false.
      HasData = false;
      IsCompact = false;
      HasChanged = false;
      DragStarted = false;
      HasAudioError = false;
      // Starts at today's date with a midnight time. RequestedScheduleDate is not set anywhere in
      // the constructor and stays at DateTime.MinValue.
      CurrentScheduleDate = DateTime.Today;
      // Position and duration are nullable, so TimeSpan.Zero is a real change from null. A view
      // can therefore tell a zero length apart from an unknown one, which stays null.
      RecordingPosition = TimeSpan.Zero;
      RecordingDuration = TimeSpan.Zero;
      IsUpdatingSchedule = false;
      // These lines name explicit enum members, so the start state does not depend on which member
      // of each enum has the value zero.
      CurrentPlaybackMode = PlaybackMode.PauseOrStop;
      IsUpdatingTemplates = false;
      CurrentRecordingMode = RecordingMode.Append;
      IsOnHoldScheduleView = false;
      SelectedScheduleSort = ScheduleSort.StartTime;
      UncompletedDictations = 0;
      IsUpdatingAppointment = false;
      // Both favorite display flags start true, the opposite of the bool field default, so views
      // first show the favorites lists.
      DisplayFavoriteLocations = true;
      IsUpdatingTranscriptions = false;
      DisplayFavoriteDocumentTypes = true;

      // IsSwitchingDictation is set after the session, but neither setter reads the other value,
      // so these two lines can be reordered.
      CurrentSession = userSession;
      IsSwitchingDictation = false;
    }

    /// <summary>
    /// Resets only HasChanged and HasData. Selections, collections, commands, modes and the session
    /// keep their values, so calling this between dictations does not clear any list. Each reset
    /// raises PropertyChanged only if that flag was true before.
    /// </summary>
    public void Initialize()
    {
      HasChanged = false;
      HasData = false;
    }

    #endregion

    #region INotifyPropertyChanged Implementation

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The null-conditional invoke reads the delegate once. A handler removed between the check and
    /// the call therefore cannot cause a NullReferenceException, and with no subscribers nothing
    /// happens. Every caller passes the property name as a string literal, which must match the
    /// property exactly. Renaming a property without updating its literal leaves bound views
    /// silently stale.
    /// </summary>
    private void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    #region Public Properties

    private RecordedDictationViewModel _CurrentDictation;

    /// <summary>
    /// For this class type, != compares references unless the type overloads the operator.
    /// Assigning the same object again is silent even if its contents changed in the meantime.
    /// </summary>
    public RecordedDictationViewModel CurrentDictation
    {
      get { return _CurrentDictation; }
      set
      {
        if (_CurrentDictation != value)
        {
          _CurrentDictation = value;
          OnPropertyChanged("CurrentDictation");
        }
      }
    }

    private RecordingPreferencesViewModel _RecordingPreferences;

    /// <summary>
    /// The preferences object is only held and announced here; nothing in this class reads its
    /// settings.
    /// </summary>
    public RecordingPreferencesViewModel RecordingPreferences
    {
      get { return _RecordingPreferences; }
      set
      {
        if (_RecordingPreferences != value)
        {
          _RecordingPreferences = value;
          OnPropertyChanged("RecordingPreferences");
        }
      }
    }

    private UserSessionViewModel _CurrentSession;

    /// <summary>
    /// Read by GetUserFavoriteItems through CurrentSession?.User?.Id, so a new session changes the
    /// favorites used on the next call. Collections that were already built are not recomputed when
    /// the session changes.
    /// </summary>
    public UserSessionViewModel CurrentSession
    {
      get { return _CurrentSession; }
      set
      {
        if (_CurrentSession != value)
        {
          _CurrentSession = value;
          OnPropertyChanged("CurrentSession");
        }
      }
    }

    private bool _IsDictationLoaded;

    /// <summary>
    /// IsDictationLoaded, IsSwitchingDictation and IsUpdatingDictation are plain flags. The class
    /// sets only IsSwitchingDictation itself, to false in the constructor.
    /// </summary>
    public bool IsDictationLoaded
    {
      get { return _IsDictationLoaded; }
      set
      {
        if (_IsDictationLoaded != value)
        {
          _IsDictationLoaded = value;
          OnPropertyChanged("IsDictationLoaded");
        }
      }
    }

    private bool _IsSwitchingDictation;

    public bool IsSwitchingDictation
    {
      get { return _IsSwitchingDictation; }
      set
      {
        if (_IsSwitchingDictation != value)
        {
          _IsSwitchingDictation = value;
          OnPropertyChanged("IsSwitchingDictation");
        }
      }
    }

    private bool _IsUpdatingDictation;

    /// <summary>
    /// Like IsUpdating, IsUpdatingTemplates, IsUpdatingTranscriptions, IsUpdatingAppointment and
    /// IsUpdatingSchedule, this busy flag is only stored and announced. No member of this class
    /// reads it or blocks work while it is true.
    /// </summary>
    public bool IsUpdatingDictation
    {
      get { return _IsUpdatingDictation; }
      set
      {
        if (_IsUpdatingDictation != value)
        {
          _IsUpdatingDictation = value;
          OnPropertyChanged("IsUpdatingDictation");
        }
      }
    }
    private ICommand _SendRecordKeyboardCommand;

    /// <summary>
    /// As with every ICommand property here, the setter only stores a reference and announces a
    /// replacement. Execution and CanExecute belong to whatever command object is assigned.
    /// </summary>
    public ICommand SendRecordKeyboardCommand
    {
      get { return _SendRecordKeyboardCommand; }
      set
      {
        if (_SendRecordKeyboardCommand != value)
        {
          _SendRecordKeyboardCommand = value;
          OnPropertyChanged("SendRecordKeyboardCommand");
        }
      }
    }

    private ICommand _Complete;

    public ICommand Complete
    {
      get { return _Complete; }
      set
      {
        if (_Complete != value)
        {
          _Complete = value;
          OnPropertyChanged("Complete");
        }
      }
    }

    private ICommand _PlaceOnHold;

    public ICommand PlaceOnHold
    {
      get { return _PlaceOnHold; }
      set
      {
        if (_PlaceOnHold != value)
        {
          _PlaceOnHold = value;
          OnPropertyChanged("PlaceOnHold");
        }
      }
    }

    private ICommand _DeleteRequestCommand;

    public ICommand DeleteRequestCommand
    {
      get { return _DeleteRequestCommand; }
      set
      {
        if (_DeleteRequestCommand != value)
        {
          _DeleteRequestCommand = value;
          OnPropertyChanged("DeleteRequestCommand");
        }
      }
    }

    private ICommand _CancelRecordingCommand;

    public ICommand CancelRecordingCommand
    {
      get { return _CancelRecordingCommand; }
      set
      {
        if (_CancelRecordingCommand != value)
        {
          _CancelRecordingCommand = value;
          OnPropertyChanged("CancelRecordingCommand");
        }
      }
    }

    private ICommand _CompleteOrNewDictation;

    public ICommand CompleteOrNewDictation
    {
      get { return _CompleteOrNewDictation; }
      set
      {
        if (_CompleteOrNewDictation != value)
        {
          _CompleteOrNewDictation = value;
          OnPropertyChanged("CompleteOrNewDictation");
        }
      }
    }

    private ICommand _Pause;

    public ICommand Pause
    {
      get { return _Pause; }
      set
      {
        if (_Pause != value)
        {
          _Pause = value;
          OnPropertyChanged("Pause");
        }
      }
    }

    private ICommand _Stop;

    public ICommand Stop
    {
      get { return _Stop; }
      set
      {
        if (_Stop != value)
        {
          _Stop = value;
          OnPropertyChanged("Stop");
        }
      }
    }

    private PlaybackMode _CurrentPlaybackMode;

    /// <summary>
    /// Enum values compare by value, so setting the current mode again raises no event.
    /// </summary>
    public PlaybackMode CurrentPlaybackMode
    {
      get { return _CurrentPlaybackMode; }
      set
      {
        if (_CurrentPlaybackMode != value)
        {
          _CurrentPlaybackMode = value;
          OnPropertyChanged("CurrentPlaybackMode");
        }
      }
    }

    private TimeSpan? _RecordingPosition;

    /// <summary>
    /// Lifted != on TimeSpan? treats null and TimeSpan.Zero as different, so moving between them
    /// raises the event, while null to null is silent.
    /// </summary>
    public TimeSpan? RecordingPosition
    {
      get { return _RecordingPosition; }
      set
      {
        if (_RecordingPosition != value)
        {
          _RecordingPosition = value;
          OnPropertyChanged("RecordingPosition");
        }
      }
    }

    private TimeSpan? _RecordingDuration;

    /// <summary>
    /// Follows the same nullable rules as RecordingPosition. Nothing here keeps the position within
    /// the duration; both hold whatever the caller assigns.
    /// </summary>
    public TimeSpan? RecordingDuration
    {
      get { return _RecordingDuration; }
      set
      {
        if (_RecordingDuration != value)
        {
          _RecordingDuration = value;
          OnPropertyChanged("RecordingDuration");
        }
      }
    }

    private bool _HasData;

    /// <summary>
    /// Cleared to false by both the constructor and Initialize; nothing else in this class sets it.
    /// </summary>
    public bool HasData
    {
      get { return _HasData; }
      set
      {
        if (_HasData != value)
        {
          _HasData = value;
          OnPropertyChanged("HasData");
        }
      }
    }

    private bool _HasChanged;

    /// <summary>
    /// Also cleared by the constructor and Initialize. Because the setter skips equal values,
    /// marking an already changed state as changed again raises nothing.
    /// </summary>
    public bool HasChanged
    {
      get { return _HasChanged; }
      set
      {
        if (_HasChanged != value)
        {
          _HasChanged = value;
          OnPropertyChanged("HasChanged");
        }
      }
    }

    private float _RecordingSignalStrength;

    /// <summary>
    /// The float comparison is exact, so even a tiny change such as 0.5f to 0.50001f raises an
    /// event on every update. NaN never equals itself, so assigning NaN raises the event each time,
    /// even when the stored value is already NaN.
    /// </summary>
    public float RecordingSignalStrength
    {
      get { return _RecordingSignalStrength; }
      set
      {
        if (_RecordingSignalStrength != value)
        {
          _RecordingSignalStrength = value;
          OnPropertyChanged("RecordingSignalStrength");
        }
      }
    }

    private ICommand _Play;

    public ICommand Play
    {
      get { return _Play; }
      set
      {
        if (_Play != value)
        {
          _Play = value;
          OnPropertyChanged("Play");
        }
      }
    }
    private ICommand _Rewind;

    public ICommand Rewind
    {
      get { return _Rewind; }
      set
      {
        if (_Rewind != value)
        {
          _Rewind = value;
          OnPropertyChanged("Rewind");
        }
      }
    }
    private ICommand _FastForward;

    public ICommand FastForward
    {
      get { return _FastForward; }
      set
      {
        if (_FastForward != value)
        {
          _FastForward = value;
          OnPropertyChanged("FastForward");
        }
      }
    }
    private ICommand _JumpToStart;

    public ICommand JumpToStart
    {
      get { return _JumpToStart; }
      set
      {
        if (_JumpToStart != value)
        {
          _JumpToStart = value;
          OnPropertyChanged("JumpToStart");
        }
      }
    }
    private ICommand _JumpToEnd;

    public ICommand JumpToEnd
    {
      get { return _JumpToEnd; }
      set
      {
        if (_JumpToEnd != value)
        {
          _JumpToEnd = value;
          OnPropertyChanged("JumpToEnd");
        }
      }
    }

    private ICommand _ToggleStat;

    public ICommand ToggleStat
    {
      get { return _ToggleStat; }
      set
      {
        if (_ToggleStat != value)
        {
          _ToggleStat = value;
          OnPropertyChanged("ToggleStat");
        }
      }
    }

    private bool? _DragStarted;

    /// <summary>
    /// Three states are possible. The constructor sets false, so null appears only if some caller
    /// assigns it later, and false to null counts as a change.
    /// </summary>
    public bool? DragStarted
    {
      get { return _DragStarted; }
      set
      {
        if (_DragStarted != value)
        {
          _DragStarted = value;
          OnPropertyChanged("DragStarted");
        }
      }
    }

    private bool _HasAudioError;

    /// <summary>
    /// Starts false and is only stored here; no member of this class sets it to true or reacts to
    /// it.
    /// </summary>
    public bool HasAudioError
    {
      get { return _HasAudioError; }
      set
      {
        if (_HasAudioError != value)
        {
          _HasAudioError = value;
          OnPropertyChanged("HasAudioError");
        }
      }
    }
    private RecordingMode _CurrentRecordingMode;

    /// <summary>
    /// Starts as RecordingMode.Append from the constructor. ToggleRecordMode is a separate command
    /// property and does not change this value by itself.
    /// </summary>
    public RecordingMode CurrentRecordingMode
    {
      get { return _CurrentRecordingMode; }
      set
      {
        if (_CurrentRecordingMode != value)
        {
          _CurrentRecordingMode = value;
          OnPropertyChanged("CurrentRecordingMode");
        }
      }
    }

    private ICommand _Record;

    public ICommand Record
    {
      get { return _Record; }
      set
      {
        if (_Record != value)
        {
          _Record = value;
          OnPropertyChanged("Record");
        }
      }
    }
    private ICommand _TogglePlayback;

    public ICommand TogglePlayback
    {
      get { return _TogglePlayback; }
      set
      {
        if (_TogglePlayback != value)
        {
          _TogglePlayback = value;
          OnPropertyChanged("TogglePlayback");
        }
      }
    }
    private ICommand _ToggleRecording;

    public ICommand ToggleRecording
    {
      get { return _ToggleRecording; }
      set
      {
        if (_ToggleRecording != value)
        {
          _ToggleRecording = value;
          OnPropertyChanged("ToggleRecording");
        }
      }
    }

    private ICommand _ToggleRecordMode;

    public ICommand ToggleRecordMode
    {
      get { return _ToggleRecordMode; }
      set
      {
        if (_ToggleRecordMode != value)
        {
          _ToggleRecordMode = value;
          OnPropertyChanged("ToggleRecordMode");
        }
      }
    }

    private string _ToggleRecordImageSource;

    /// <summary>
    /// Strings compare by content here, so assigning an equal string built elsewhere raises
    /// nothing. null and the empty string are different values and do raise the event.
    /// </summary>
    public string ToggleRecordImageSource
    {
      get { return _ToggleRecordImageSource; }
      set
      {
        if (_ToggleRecordImageSource != value)
        {
          _ToggleRecordImageSource = value;
          OnPropertyChanged("ToggleRecordImageSource");
        }
      }
    }

    private string _TogglePlaybackImageSource;

    public string TogglePlaybackImageSource
    {
      get { return _TogglePlaybackImageSource; }
      set
      {
        if (_TogglePlaybackImageSource != value)
        {
          _TogglePlaybackImageSource = value;
          OnPropertyChanged("TogglePlaybackImageSource");
        }
      }
    }

    private string _ToggleSwitchViewImageSource;

    public string ToggleSwitchViewImageSource
    {
      get { return _ToggleSwitchViewImageSource; }
      set
      {
        if (_ToggleSwitchViewImageSource != value)
        {
          _ToggleSwitchViewImageSource = value;
          OnPropertyChanged("ToggleSwitchViewImageSource");
        }
      }
    }

    private bool? _IsCompact;

    /// <summary>
    /// Three states are possible: it starts false, not null, and a later null assignment is
    /// reported as a change.
    /// </summary>
    public bool? IsCompact
    {
      get { return _IsCompact; }
      set
      {
        if (_IsCompact != value)
        {
          _IsCompact = value;
          OnPropertyChanged("IsCompact");
        }
      }
    }

    private ICommand _ChangeAppointmentHiddenStatus;

    public ICommand ChangeAppointmentHiddenStatus
    {
      get { return _ChangeAppointmentHiddenStatus; }
      set
      {
        if (_ChangeAppointmentHiddenStatus != value)
        {
          _ChangeAppointmentHiddenStatus = value;
          OnPropertyChanged("ChangeAppointmentHiddenStatus");
        }
      }
    }
    private ICommand _DisplayRecordingSettings;

    public ICommand DisplayRecordingSettings
    {
      get { return _DisplayRecordingSettings; }
      set
      {
        if (_DisplayRecordingSettings != value)
        {
          _DisplayRecordingSettings = value;
          OnPropertyChanged("DisplayRecordingSettings");
        }
      }
    }

    private ICommand _ChangeRecordingView;

    public ICommand ChangeRecordingView
    {
      get { return _ChangeRecordingView; }
      set
      {
        if (_ChangeRecordingView != value)
        {
          _ChangeRecordingView = value;
          OnPropertyChanged("ChangeRecordingView");
        }
      }
    }

    private bool _FieldsEntered;

    /// <summary>
    /// Holds whatever the caller sets; it is not computed from the selected location, document type
    /// or prompt fields.
    /// </summary>
    public bool FieldsEntered
    {
      get { return _FieldsEntered; }
      set
      {
        if (_FieldsEntered != value)
        {
          _FieldsEntered = value;
          OnPropertyChanged("FieldsEntered");
        }
      }
    }

    private ObservableCollection<UserViewModel> _UserList;

    /// <summary>
    /// Replacing the whole collection raises PropertyChanged here. Adding or removing items raises
    /// the collection's own CollectionChanged instead and never passes through this setter.
    /// </summary>
    public ObservableCollection<UserViewModel> UserList
    {
      get { return _UserList; }
      set
      {
        if (_UserList != value)
        {
          _UserList = value;
          OnPropertyChanged("UserList");
        }
      }
    }

    private ObservableCollection<DocumentTypeViewModel> _FavoriteDocumentTypes;

    /// <summary>
    /// The favorite and available lists are separate collections. Nothing in this class moves items
    /// between them or keeps them in step with DocumentTypeList.
    /// </summary>
    public ObservableCollection<DocumentTypeViewModel> FavoriteDocumentTypes
    {
      get { return _FavoriteDocumentTypes; }
      set
      {
        if (_FavoriteDocumentTypes != value)
        {
          _FavoriteDocumentTypes = value;
          OnPropertyChanged("FavoriteDocumentTypes");
        }
      }
    }

    private ObservableCollection<DocumentTypeViewModel> _AvailableDocumentTypes;

    public ObservableCollection<DocumentTypeViewModel> AvailableDocumentTypes
    {
      get { return _AvailableDocumentTypes; }
      set
      {
        if (_AvailableDocumentTypes != value)
        {
          _AvailableDocumentTypes = value;
          OnPropertyChanged("AvailableDocumentTypes");
        }
      }
    }

    private ObservableCollection<DocumentTypeViewModel> _DocumentTypeList;

    public ObservableCollection<DocumentTypeViewModel> DocumentTypeList
    {
      get { return _DocumentTypeList; }
      set
      {
        if (_DocumentTypeList != value)
        {
          _DocumentTypeList = value;
          OnPropertyChanged("DocumentTypeList");
        }
      }
    }

    private ObservableCollection<LocationViewModel> _FavoriteLocations;

    /// <summary>
    /// Like the document type lists, FavoriteLocations, AvailableLocations and LocationsList are
    /// independent stores. A filtered list can be built from GetUserFavoriteItems and assigned
    /// here.
    /// </summary>
    public ObservableCollection<LocationViewModel> FavoriteLocations
    {
      get { return _FavoriteLocations; }
      set
      {
        if (_FavoriteLocations != value)
        {
          _FavoriteLocations = value;
          OnPropertyChanged("FavoriteLocations");
        }
      }
    }

    private ObservableCollection<LocationViewModel> _AvailableLocations;

    public ObservableCollection<LocationViewModel> AvailableLocations
    {
      get { return _AvailableLocations; }
      set
      {
        if (_AvailableLocations != value)
        {
          _AvailableLocations = value;
          OnPropertyChanged("AvailableLocations");
        }
      }
    }

    private ObservableCollection<LocationViewModel> _LocationsList;

    public ObservableCollection<LocationViewModel> LocationsList
    {
      get { return _LocationsList; }
      set
      {
        if (_LocationsList != value)
        {
          _LocationsList = value;
          OnPropertyChanged("LocationsList");
        }
      }
    }

    private bool _CanChangeLocation;

    /// <summary>
    /// The CanChange flags are stored permissions only. The setters of SelectedLocation,
    /// SelectedDocumentType and the prompt properties do not consult them.
    /// </summary>
    public bool CanChangeLocation
    {
      get { return _CanChangeLocation; }
      set
      {
        if (_CanChangeLocation != value)
        {
          _CanChangeLocation = value;
          OnPropertyChanged("CanChangeLocation");
        }
      }
    }

    private bool _CanChangePatientCode;

    public bool CanChangePatientCode
    {
      get { return _CanChangePatientCode; }
      set
      {
        if (_CanChangePatientCode != value)
        {
          _CanChangePatientCode = value;
          OnPropertyChanged("CanChangePatientCode");
        }
      }
    }

    private bool _CanChangeAppointmentDate;

    public bool CanChangeAppointmentDate
    {
      get { return _CanChangeAppointmentDate; }
      set
      {
        if (_CanChangeAppointmentDate != value)
        {
          _CanChangeAppointmentDate = value;
          OnPropertyChanged("CanChangeAppointmentDate");
        }
      }
    }

    private IEnumerable<TranscriptionViewModel> _Transcriptions;

    /// <summary>
    /// Unlike the observable collections, a plain IEnumerable reports only whole replacement.
    /// Changes inside the sequence are not announced, and an assigned lazy query is re-run each
    /// time a view enumerates it.
    /// </summary>
    public IEnumerable<TranscriptionViewModel> Transcriptions
    {
      get { return _Transcriptions; }
      set
      {
        if (_Transcriptions != value)
        {
          _Transcriptions = value;
          OnPropertyChanged("Transcriptions");
        }
      }
    }

    private TranscriptionViewModel _CurrentTranscription;

    public TranscriptionViewModel CurrentTranscription
    {
      get { return _CurrentTranscription; }
      set
      {
        if (_CurrentTranscription != value)
        {
          _CurrentTranscription = value;
          OnPropertyChanged("CurrentTranscription");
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

    private IEnumerable<TemplateViewModel> _DictationTemplates;

    /// <summary>
    /// DictationTemplates and DocumentTemplates follow the same replace-only notification as
    /// Transcriptions.
    /// </summary>
    public IEnumerable<TemplateViewModel> DictationTemplates
    {
      get { return _DictationTemplates; }
      set
      {
        if (_DictationTemplates != value)
        {
          _DictationTemplates = value;
          OnPropertyChanged("DictationTemplates");
        }
      }
    }

    private IEnumerable<TemplateViewModel> _DocumentTemplates;

    public IEnumerable<TemplateViewModel> DocumentTemplates
    {
      get { return _DocumentTemplates; }
      set
      {
        if (_DocumentTemplates != value)
        {
          _DocumentTemplates = value;
          OnPropertyChanged("DocumentTemplates");
        }
      }
    }

    private TemplateViewModel _CurrentTemplate;

    /// <summary>
    /// CurrentTemplate and SelectedTemplate are separate fields. Setting one leaves the other
    /// unchanged.
    /// </summary>
    public TemplateViewModel CurrentTemplate
    {
      get { return _CurrentTemplate; }
      set
      {
        if (_CurrentTemplate != value)
        {
          _CurrentTemplate = value;
          OnPropertyChanged("CurrentTemplate");
        }
      }
    }

    private TemplateViewModel _SelectedTemplate;

    public TemplateViewModel SelectedTemplate
    {
      get { return _SelectedTemplate; }
      set
      {
        if (_SelectedTemplate != value)
        {
          _SelectedTemplate = value;
          OnPropertyChanged("SelectedTemplate");
        }
      }
    }

    private bool _IsUpdating;

    public bool IsUpdating
    {
      get { return _IsUpdating; }
      set
      {
        if (_IsUpdating != value)
        {
          _IsUpdating = value;
          OnPropertyChanged("IsUpdating");
        }
      }
    }

    private bool _IsUpdatingTemplates;

    public bool IsUpdatingTemplates
    {
      get { return _IsUpdatingTemplates; }
      set
      {
        if (_IsUpdatingTemplates != value)
        {
          _IsUpdatingTemplates = value;
          OnPropertyChanged("IsUpdatingTemplates");
        }
      }
    }

    private bool _IsUpdatingTranscriptions;

    public bool IsUpdatingTranscriptions
    {
      get { return _IsUpdatingTranscriptions; }
      set
      {
        if (_IsUpdatingTranscriptions != value)
        {
          _IsUpdatingTranscriptions = value;
          OnPropertyChanged("IsUpdatingTranscriptions");
        }
      }
    }

    private bool _IsUpdatingAppointment;

    public bool IsUpdatingAppointment
    {
      get { return _IsUpdatingAppointment; }
      set
      {
        if (_IsUpdatingAppointment != value)
        {
          _IsUpdatingAppointment = value;
          OnPropertyChanged("IsUpdatingAppointment");
        }
      }
    }

    private ICommand _ViewTranscription;

    public ICommand ViewTranscription
    {
      get { return _ViewTranscription; }
      set
      {
        if (_ViewTranscription != value)
        {
          _ViewTranscription = value;
          OnPropertyChanged("ViewTranscription");
        }
      }
    }

    private bool _DisplayFavoriteLocations;

    /// <summary>
    /// Starts true. Changing it only raises the event; this class does not swap FavoriteLocations
    /// for AvailableLocations in response.
    /// </summary>
    public bool DisplayFavoriteLocations
    {
      get { return _DisplayFavoriteLocations; }
      set
      {
        if (_DisplayFavoriteLocations != value)
        {
          _DisplayFavoriteLocations = value;
          OnPropertyChanged("DisplayFavoriteLocations");
        }
      }
    }

    private bool _DisplayFavoriteDocumentTypes;

    public bool DisplayFavoriteDocumentTypes
    {
      get { return _DisplayFavoriteDocumentTypes; }
      set
      {
        if (_DisplayFavoriteDocumentTypes != value)
        {
          _DisplayFavoriteDocumentTypes = value;
          OnPropertyChanged("DisplayFavoriteDocumentTypes");
        }
      }
    }

    private DocumentTypeViewModel _DefaultDocumentType;

    /// <summary>
    /// Holds a reference set by a caller. It is not taken from DocumentTypeList and is not checked
    /// against it.
    /// </summary>
    public DocumentTypeViewModel DefaultDocumentType
    {
      get { return _DefaultDocumentType; }
      set
      {
        if (_DefaultDocumentType != value)
        {
          _DefaultDocumentType = value;
          OnPropertyChanged("DefaultDocumentType");
        }
      }
    }

    private LocationViewModel _DefaultLocation;

    public LocationViewModel DefaultLocation
    {
      get { return _DefaultLocation; }
      set
      {
        if (_DefaultLocation != value)
        {
          _DefaultLocation = value;
          OnPropertyChanged("DefaultLocation");
        }
      }
    }

    private ViewTemplateViewModel _ViewTemplate;

    public ViewTemplateViewModel ViewTemplate
    {
      get { return _ViewTemplate; }
      set
      {
        if (_ViewTemplate != value)
        {
          _ViewTemplate = value;
          OnPropertyChanged("ViewTemplate");
        }
      }
    }

    /// <summary>
    /// Builds a new collection from allItems, keeping only the items the current user has not
    /// excluded. favoritesFunction receives the user's id and returns that user's favorite records,
    /// and idFunction maps each item to the Uri used for matching. With no user id, or no favorite
    /// records, every item is kept. Otherwise an item is kept if its id is one of three default
    /// URIs, is marked as a favorite, or has no favorite record at all.
    /// </summary>
    internal ObservableCollection<T> GetUserFavoriteItems<T>(IEnumerable<T> allItems, Func<Uri, IEnumerable<UserFavorite>> favoritesFunction, Func<T, Uri> idFunction)
    {
      List<UserFavorite> userFavorites;

      // Any item whose id equals one of these three URIs is kept whatever the favorite records
      // say. Uri overloads ==, so a different Uri object with an equal address also matches.
      List<Uri> defaultUris = new List<Uri>
            {
                Uris.UserDefault,
                Uris.ClientDefault,
                Uris.WorkstationDefault
            };

      // A null session, null user or null id skips the lookup entirely and falls through to
      // returning all items.
      if (CurrentSession?.User?.Id != null)
      {
        // ToList runs favoritesFunction once and fixes its result. The per-item checks below then
        // scan this list instead of re-running the call for every item.
        userFavorites = favoritesFunction(CurrentSession.User.Id).ToList();
      }
      else
      {
        userFavorites = null;
      }
      // An empty favorites list behaves like a missing user: the filter is bypassed.
      if (userFavorites != null && userFavorites.Count > 0)
      {
        // The filter runs as the new collection is filled. Worked example: for items A, B, C and
        // D, where B has a record with IsFavorite false, C has a record with IsFavorite null, and
        // D has no record, the result is A, C and D, in their original order.
        return new ObservableCollection<T>(
          allItems.Where(item =>
          {
            Uri id = idFunction(item);

            // An item with a null id is dropped in this branch. In the no-favorites branch below,
            // the same item would be kept, because that branch copies allItems as it is.
            if (id == null)
            {
              return false;
            }

            if (defaultUris.Any(j => id == j))
            {
              return true;
            }

            // A null IsFavorite counts as true. If one id has two records, one true and one false,
            // this check finds the true one and keeps the item.
            if (userFavorites.Any(j => j.FavoriteId == id && j.IsFavorite.GetValueOrDefault(true)))
            {
              return true;
            }

            // An item the user never marked either way is kept, so favorite records act mainly as
            // exclusions.
            if (!userFavorites.Any(j => j.FavoriteId == id))
            {
              return true;
            }

            // Reached only when the id has records and every one of them has IsFavorite false.
            return false;
          })
        );
      }
      else
      {
        // Returns a new collection holding the same item objects. The caller can add to it or
        // remove from it without affecting allItems.
        return new ObservableCollection<T>(allItems);
      }
    }

    private bool _IsOnHoldScheduleView;

    /// <summary>
    /// A plain flag, with no link to FilteredScheduleDictations inside this class.
    /// </summary>
    public bool IsOnHoldScheduleView
    {
      get { return _IsOnHoldScheduleView; }
      set
      {
        if (_IsOnHoldScheduleView != value)
        {
          _IsOnHoldScheduleView = value;
          OnPropertyChanged("IsOnHoldScheduleView");
        }
      }
    }

    private DateTime _RequestedScheduleDate;

    /// <summary>
    /// DateTime equality includes the time of day, so the same date with a different time still
    /// counts as a change. Until a caller assigns a value, this property holds DateTime.MinValue.
    /// </summary>
    public DateTime RequestedScheduleDate
    {
      get { return _RequestedScheduleDate; }
      set
      {
        if (_RequestedScheduleDate != value)
        {
          _RequestedScheduleDate = value;
          OnPropertyChanged("RequestedScheduleDate");
        }
      }
    }

    private DateTime _CurrentScheduleDate;

    /// <summary>
    /// Starts at DateTime.Today. Commands such as MoveToPriorDay and MoveToToday are stored
    /// elsewhere in this class and do not change this value here.
    /// </summary>
    public DateTime CurrentScheduleDate
    {
      get { return _CurrentScheduleDate; }
      set
      {
        if (_CurrentScheduleDate != value)
        {
          _CurrentScheduleDate = value;
          OnPropertyChanged("CurrentScheduleDate");
        }
      }
    }

    private UserViewModel _SelectedUser;

    public UserViewModel SelectedUser
    {
      get { return _SelectedUser; }
      set
      {
        if (_SelectedUser != value)
        {
          _SelectedUser = value;
          OnPropertyChanged("SelectedUser");
        }
      }
    }

    private DocumentTypeViewModel _SelectedDocumentType;

    public DocumentTypeViewModel SelectedDocumentType
    {
      get { return _SelectedDocumentType; }
      set
      {
        if (_SelectedDocumentType != value)
        {
          _SelectedDocumentType = value;
          OnPropertyChanged("SelectedDocumentType");
        }
      }
    }

    private LocationViewModel _SelectedLocation;

    public LocationViewModel SelectedLocation
    {
      get { return _SelectedLocation; }
      set
      {
        if (_SelectedLocation != value)
        {
          _SelectedLocation = value;
          OnPropertyChanged("SelectedLocation");
        }
      }
    }

    private RecordedDictationViewModel _SelectedScheduleDictation;

    /// <summary>
    /// Separate from CurrentDictation: selecting a schedule entry does not load it as the current
    /// dictation.
    /// </summary>
    public RecordedDictationViewModel SelectedScheduleDictation
    {
      get { return _SelectedScheduleDictation; }
      set
      {
        if (_SelectedScheduleDictation != value)
        {
          _SelectedScheduleDictation = value;
          OnPropertyChanged("SelectedScheduleDictation");
        }
      }
    }

    private ObservableCollection<RecordedDictationViewModel> _ScheduleDictations;

    /// <summary>
    /// Both schedule lists start empty. Nothing in this class rebuilds FilteredScheduleDictations
    /// when ScheduleDictations changes, so they can differ until a caller updates both.
    /// </summary>
    public ObservableCollection<RecordedDictationViewModel> ScheduleDictations
    {
      get { return _ScheduleDictations; }
      set
      {
        if (_ScheduleDictations != value)
        {
          _ScheduleDictations = value;
          OnPropertyChanged("ScheduleDictations");
        }
      }
    }

    private ObservableCollection<RecordedDictationViewModel> _FilteredScheduleDictations;

    public ObservableCollection<RecordedDictationViewModel> FilteredScheduleDictations
    {
      get { return _FilteredScheduleDictations; }
      set
      {
        if (_FilteredScheduleDictations != value)
        {
          _FilteredScheduleDictations = value;
          OnPropertyChanged("FilteredScheduleDictations");
        }
      }
    }

    private bool _IsUpdatingSchedule;

    public bool IsUpdatingSchedule
    {
      get { return _IsUpdatingSchedule; }
      set
      {
        if (_IsUpdatingSchedule != value)
        {
          _IsUpdatingSchedule = value;
          OnPropertyChanged("IsUpdatingSchedule");
        }
      }
    }

    private int _UncompletedDictations;

    /// <summary>
    /// Starts at 0 and is not computed from ScheduleDictations. A caller must set it, and negative
    /// values are not rejected.
    /// </summary>
    public int UncompletedDictations
    {
      get { return _UncompletedDictations; }
      set
      {
        if (_UncompletedDictations != value)
        {
          _UncompletedDictations = value;
          OnPropertyChanged("UncompletedDictations");
        }
      }
    }
    private ICommand _RefreshSchedule;

    public ICommand RefreshSchedule
    {
      get { return _RefreshSchedule; }
      set
      {
        if (_RefreshSchedule != value)
        {
          _RefreshSchedule = value;
          OnPropertyChanged("RefreshSchedule");
        }
      }
    }

    private ICommand _MoveToPriorDay;

    public ICommand MoveToPriorDay
    {
      get { return _MoveToPriorDay; }
      set
      {
        if (_MoveToPriorDay != value)
        {
          _MoveToPriorDay = value;
          OnPropertyChanged("MoveToPriorDay");
        }
      }
    }
    private ICommand _MoveToNextDay;

    public ICommand MoveToNextDay
    {
      get { return _MoveToNextDay; }
      set
      {
        if (_MoveToNextDay != value)
        {
          _MoveToNextDay = value;
          OnPropertyChanged("MoveToNextDay");
        }
      }
    }

    private ICommand _MoveToToday;

    public ICommand MoveToToday
    {
      get { return _MoveToToday; }
      set
      {
        if (_MoveToToday != value)
        {
          _MoveToToday = value;
          OnPropertyChanged("MoveToToday");
        }
      }
    }

    private ICommand _ViewScheduleSettings;

    public ICommand ViewScheduleSettings
    {
      get { return _ViewScheduleSettings; }
      set
      {
        if (_ViewScheduleSettings != value)
        {
          _ViewScheduleSettings = value;
          OnPropertyChanged("ViewScheduleSettings");
        }
      }
    }

    private ICommand _ToggleScheduleView;

    public ICommand ToggleScheduleView
    {
      get { return _ToggleScheduleView; }
      set
      {
        if (_ToggleScheduleView != value)
        {
          _ToggleScheduleView = value;
          OnPropertyChanged("ToggleScheduleView");
        }
      }
    }

    private ICommand _MoveToFirstDictation;

    public ICommand MoveToFirstDictation
    {
      get { return _MoveToFirstDictation; }
      set
      {
        if (_MoveToFirstDictation != value)
        {
          _MoveToFirstDictation = value;
          OnPropertyChanged("MoveToFirstDictation");
        }
      }
    }

    private ICommand _AddNewDictation;

    public ICommand AddNewDictation
    {
      get { return _AddNewDictation; }
      set
      {
        if (_AddNewDictation != value)
        {
          _AddNewDictation = value;
          OnPropertyChanged("AddNewDictation");
        }
      }
    }
    private ICommand _ChangeScheduleRecordingView;

    public ICommand ChangeScheduleRecordingView
    {
      get { return _ChangeScheduleRecordingView; }
      set
      {
        if (_ChangeScheduleRecordingView != value)
        {
          _ChangeScheduleRecordingView = value;
          OnPropertyChanged("ChangeScheduleRecordingView");
        }
      }
    }

    private ScheduleSort _SelectedScheduleSort;

    /// <summary>
    /// Changing the sort only raises the event; neither schedule list is reordered here.
    /// </summary>
    public ScheduleSort SelectedScheduleSort
    {
      get { return _SelectedScheduleSort; }
      set
      {
        if (_SelectedScheduleSort != value)
        {
          _SelectedScheduleSort = value;
          OnPropertyChanged("SelectedScheduleSort");
        }
      }
    }

    private string _PromptLabel;

    /// <summary>
    /// PromptLabel and PromptText are independent strings, with the content comparison described
    /// for the image source strings.
    /// </summary>
    public string PromptLabel
    {
      get { return _PromptLabel; }
      set
      {
        if (_PromptLabel != value)
        {
          _PromptLabel = value;
          OnPropertyChanged("PromptLabel");
        }
      }
    }

    private string _PromptText;

    public string PromptText
    {
      get { return _PromptText; }
      set
      {
        if (_PromptText != value)
        {
          _PromptText = value;
          OnPropertyChanged("PromptText");
        }
      }
    }

    private int? _PromptTextLength;

    /// <summary>
    /// Nullable and not derived from PromptText. It can stay null, or stay at any number, whatever
    /// length the text actually has.
    /// </summary>
    public int? PromptTextLength
    {
      get { return _PromptTextLength; }
      set
      {
        if (_PromptTextLength != value)
        {
          _PromptTextLength = value;
          OnPropertyChanged("PromptTextLength");
        }
      }
    }

    private ICommand _ArtifactSearch;

    public ICommand ArtifactSearch
    {
      get { return _ArtifactSearch; }
      set
      {
        if (_ArtifactSearch != value)
        {
          _ArtifactSearch = value;
          OnPropertyChanged("ArtifactSearch");
        }
      }
    }

    private bool _CanChangePromptText;

    /// <summary>
    /// Stored only; the PromptText setter accepts new text whether this flag is true or false.
    /// </summary>
    public bool CanChangePromptText
    {
      get { return _CanChangePromptText; }
      set
      {
        if (_CanChangePromptText != value)
        {
          _CanChangePromptText = value;
          OnPropertyChanged("CanChangePromptText");
        }
      }
    }

    private ICommand _ToggleFavoriteDocumentTypes;

    public ICommand ToggleFavoriteDocumentTypes
    {
      get { return _ToggleFavoriteDocumentTypes; }
      set
      {
        if (_ToggleFavoriteDocumentTypes != value)
        {
          _ToggleFavoriteDocumentTypes = value;
          OnPropertyChanged("ToggleFavoriteDocumentTypes");
        }
      }
    }

    private ICommand _ToggleFavoriteLocations;

    public ICommand ToggleFavoriteLocations
    {
      get { return _ToggleFavoriteLocations; }
      set
      {
        if (_ToggleFavoriteLocations != value)
        {
          _ToggleFavoriteLocations = value;
          OnPropertyChanged("ToggleFavoriteLocations");
        }
      }
    }

    private ICommand _Scan;

    public ICommand Scan
    {
      get { return _Scan; }
      set
      {
        if (_Scan != value)
        {
          _Scan = value;
          OnPropertyChanged("Scan");
        }
      }
    }

    private bool _DisableAutomaticNewDictationInCompactMode;

    /// <summary>
    /// Not set in the constructor, so it starts false. It is independent of IsCompact and only
    /// stored and announced here.
    /// </summary>
    public bool DisableAutomaticNewDictationInCompactMode
    {
      get { return _DisableAutomaticNewDictationInCompactMode; }
      set
      {
        if (_DisableAutomaticNewDictationInCompactMode != value)
        {
          _DisableAutomaticNewDictationInCompactMode = value;
          OnPropertyChanged("DisableAutomaticNewDictationInCompactMode");
        }
      }
    }
    #endregion
  }
}
