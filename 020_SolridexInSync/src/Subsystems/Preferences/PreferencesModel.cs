using System;
using System.Collections.Generic;
using System.Linq;
using Solridex.InSync.Subsystems.AudioPlayer;
using System.Collections.Concurrent;
using System.Windows;
using Solridex.InSync.Common;

namespace Solridex.InSync.Subsystems.Preferences
{
    /// <summary>
    /// Root of all saved preferences for this workstation and the users who sign in on it.
    /// </summary>
    public class PreferencesModel
    {
        #region Properties

        public string WorkstationIdentifier { get; set; }

        /// <summary>
        /// Maximum number of MB to upload on a specified day.
        /// </summary>
        public int UploadLimit { get; set; }

        /// <summary>
        /// Date of differing types of dictations were uploaded.
        /// </summary>
        public DateTime LastUploadDate { get; set; }

        public bool SuppressPromptToConfigure { get; set; }

        public bool ShowHomeWindowOnStartup { get; set; }

        /// <summary>
        /// Null means no window state has been saved yet.
        /// </summary>
        public WindowState? HomeWindowState { get; set; }

        /// <summary>
        /// Determines length of time a dictation will be retained on the system after it is uploaded.
        /// </summary>
        public int DaysToRetainDictations { get; set; }

        public int DaysToRetainDictationLog { get; set; }

        public bool EnableUploadValidation { get; set; }

        public bool UseGlobalRecordingKeys { get; set; }

        public bool RecordScreenAlwaysOnTop { get; set; }

        /// <summary>
        /// Null means no dock position has been saved yet.
        /// </summary>
        public ScreenDockPosition? CompactRecordingScreenDockPosition { get; set; }

        /// <summary>
        /// Determines the number of seconds to rewind when pressing the rewind button.
        /// </summary>
        public int SecondsToRewind { get; set; }

        /// <summary>
        /// Determines the number of seconds to fast forward when pressing the fast forward button.
        /// </summary>
        public int SecondsToFastForward { get; set; }

        /// <summary>
        /// Determines the number of seconds to rewind on playback, used in conjunction with playing a dictation after rewinding.
        /// </summary>
        public int SecondsToRewindOnPlayback { get; set; }

        /// <summary>
        /// Number of days a dictation may stay on hold before a notification is raised.
        /// </summary>
        public int OnHoldNotificationDays { get; set; }

        public bool UseCompactRecordingWindow { get; set; }

        /// <summary>
        /// Controls the setting for hiding available upgrade push notifications.
        /// </summary>
        public bool HideAvailableUpgrades { get; set; }
        
        public bool UseEncryption { get; set; }

        public bool EnableSaveDictation { get; set; }

        public bool UseCustomUploadFileName { get; set; }

        public string CustomUploadFileNameTextOptionText { get; set; }

        /// <summary>
        /// Determines if hidden appointments are shown in Available Appointments.
        /// </summary>
        public bool ShowHiddenAppointments { get; set; }

        /// <summary>
        /// Determines whether the remote search is enabled or disabled.
        /// </summary>
        public bool IsSearchDisabled { get; set; }

        /// <summary>
        /// Auto searches once barcode is read.
        /// </summary>
        public bool AutoSearchOnNewDictation { get; set; }

        public bool PlayAfterRewind { get; set; }

        /// <summary>
        /// Determines whether location is verified when linking an artifact to an Order.
        /// </summary>
        public bool UseClientLocationCodeOnArtifactSearch { get; set; }

        /// <summary>
        /// DEPRECATED: This value is no longer used because we moved away from using MAC addresses on the workstation.
        /// </summary>
        public string TrackingIdentifier { get; set; }

        /// <summary>
        /// Default location for the workstation, used when no per-user default applies.
        /// </summary>
        public Uri DefaultWorkstationLocationId { get; set; }

        public Uri DefaultWorkstationClientId { get; set; }

        /// <summary>
        /// Determines the default LastUserId once a couple Logins are saved.
        /// </summary>
        public Uri LastUserId { get; internal set; }

        public RecordingHotKeys RecordingHotKeys { get; set; }

        public RecordingSounds RecordingSounds { get; set; }

        /// <summary>
        /// Remembered logins; each entry holds the values that user chose to keep.
        /// </summary>
        public List<Login> Logins { get; set; }

        public List<FileNamingOptions> CustomUploadFileNameList { get; internal set; }

        /// <summary>
        /// Lists keyed by user through UserFavorites.UserId, one entry per user.
        /// </summary>
        public List<UserFavorites> FavoriteLocations { get; internal set; }

        public List<UserFavorites> FavoriteDocumentTypes { get; internal set; }

        /// <summary>
        /// DEPRECATED: Do not use this list for anything in the future.
        /// </summary>
        public List<string> IgnoredDevices { get; set; }

        /// <summary>
        /// Internal setters keep these settings objects assignable only within this assembly.
        /// </summary>
        public WindowDimensions HomeScreenDimensions { get; internal set; }
        public WindowDimensions CompactRecordingScreenDimensions { get; internal set; }
        public FootPedalSettings FootPedalSettings { get; internal set; }
        public PowerMicSettings PowerMicSettings { get; internal set; }
        public MicrophoneSettings MicrophoneSettings { get; internal set; }
        public PACSSettings PACSSettings { get; internal set; }

        /// <summary>
        /// Per-user defaults; each entry is matched to its user by UserId.
        /// </summary>
        public List<UserDefaultDocumentType> DefaultDocumentTypes { get; set; }

        public List<UserDefaultLocation> DefaultLocations { get; set; }
        public List<UserHiddenAppointments> HiddenAppointments { get; set; }

        // User schedule resources are currently used for tracking what resources for the user are selected that
        // appear on the Home Screen's Schedule section
        public List<UserScheduleResource> ScheduleResources { get; set;  }

        /// <summary>
        /// Status filters shown in the schedule, each with its own selected flag.
        /// </summary>
        public List<ScheduleDictationStatusType> ScheduleDictationStatusTypes { get; internal set; }

        /// <summary>
        /// Null means no recording mode has been saved yet.
        /// </summary>
        public RecordingMode? LastRecordingMode { get; set; }

        public ScheduleSort? CurrentScheduleSort { get; set; }

        // Grid settings for various DataGrid objects throughout InSync
        public DataGridSettings DictationLogGridSettings { get; set; }

        #region Deprecated Properties

        /// <summary>
        /// Shared message so every moved PACS setting points to PACSSettings.
        /// </summary>
        private const string PACS_SETTING_OBSOLETE_MESSAGE = "This setting has been moved to PACSSettings";

        /// <summary>
        /// Kept only so stored values can still be read; current code uses PACSSettings instead.
        /// </summary>
        [Obsolete(PACS_SETTING_OBSOLETE_MESSAGE)]
        public string PACSFolder { get; set; }

        [Obsolete(PACS_SETTING_OBSOLETE_MESSAGE)]
        public bool ClosePACSPort { get; set; }

        [Obsolete(PACS_SETTING_OBSOLETE_MESSAGE)]
        public PACSCommunicationTypes? PACSCommunicationType { get; set; }

        [Obsolete(PACS_SETTING_OBSOLETE_MESSAGE)]
        public PACSActionTypes? DefaultPACSAction { get; set; }

        [Obsolete(PACS_SETTING_OBSOLETE_MESSAGE)]
        public int PACSPort { get; set; }

        [Obsolete(PACS_SETTING_OBSOLETE_MESSAGE)]
        public bool UseUserForUndefinedPACSMessage { get; set; }
        
        #endregion Deprecated Properties

        #endregion Properties
    }
}
