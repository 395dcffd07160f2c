/*
 * Wraps a recording preferences object for the settings screen and tracks whether it has unsaved
 * edits. It listens to the preferences' change events, and any listed setting marks HasChanged.
 * Assigning a different preferences object moves the subscription and clears HasChanged. The
 * apply, cancel, sound and reset commands are supplied from outside and only stored and announced
 * here.
 */
using System.ComponentModel;
using System.Windows.Input;

using Solridex.Core;

using Solridex.InSync;
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Windows.Recording.ViewModels
{
    /// <summary>
    /// Change notification is raised before any subscription work, so listeners see the new
    /// preferences object while HasChanged may still hold the old state.
    /// </summary>
    public class RecordingSettingsViewModel : INotifyPropertyChanged, IViewModelHasChanged
    {

        private RecordingPreferencesViewModel _RecordingPreferences;
        /// <summary>
        /// Keeps the previously assigned preferences object so OnPropertyChanged can detach from it
        /// after the reference has already been replaced.
        /// </summary>
        private RecordingPreferencesViewModel _lastRecordingPreferences;
        private bool? _IsApplied;
        /// <summary>
        /// Each command stays null until an owner assigns it. Nothing in this class builds or runs
        /// them.
        /// </summary>
        private ICommand _ApplySettings;
        private ICommand _CancelSettings;
        private ICommand _DisplaySoundSettings;
        private ICommand _ResetAudioCues;
        private ICommand _ResetHotKeys;
        private bool _HasChanged;
        private bool _IsApplyCancelVisible;

        /// <summary>
        /// The field already starts false, so this assignment finds no change and raises no event.
        /// </summary>
        public RecordingSettingsViewModel()
        {
            this.HasChanged = false;
        }

        /// <summary>
        /// Only the named properties mark the settings dirty. Other names, and a null or empty name
        /// meaning all properties, leave HasChanged as is. Changing a value back does not clear the
        /// flag.
        /// </summary>
        private void RecordingPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(RecordingPreferencesViewModel.EnableUploadValidation)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.UseGlobalRecordingKeys)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.RecordScreenAlwaysOnTop)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.SecondsToFastForward)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.SecondsToRewind)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.SecondsToRewindOnPlayback)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.OnHoldNotificationDays)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.IsSearchDisabled)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.AutoSearchOnNewDictation)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.PlayAfterRewind)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.OnHoldNotificationDays)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.RecordHotKey)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.PlayHotKey)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.RewindHotKey)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.FastForwardHotKey)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.CompleteHotKey)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.ToStartHotKey)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.ToEndHotKey)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.StatHotKey)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.PlaceOnHoldHotKey)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.NewDictationHotKey)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.RecordingWindowHotKey)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.PauseHotKey)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.RecordingModeHotKey)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.UseAudioCues)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.BeginningFilePath)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.EndFilePath)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.FastForwardFilePath)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.RewindFilePath)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.NewDictationFilePath)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.CompletedFilePath)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.StartRecordingFilePath)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.UseClientLocationCodeOnArtifactSearch)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.StopRecordingFilePath)
                || e.PropertyName == nameof(RecordingPreferencesViewModel.CompactRecordingScreenDockPosition)

                )
            {
                this.HasChanged = true;
            }
        }




        #region INotifyPropertyChanged event handling

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The RecordingPreferences branch runs after subscribers are notified. Setting HasChanged
        /// from here re-enters this method with a different name, so that branch is not run again.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            if (propertyName == nameof(this.RecordingPreferences))
            {
                // Detaching the old object stops its later edits from marking these settings dirty
                // and drops its reference to this instance's handler.
                if (this._lastRecordingPreferences != null)
                {
                    this._lastRecordingPreferences.PropertyChanged -= this.RecordingPreferences_PropertyChanged;
                }
                // A null assignment leaves nothing subscribed until a new object arrives.
                if (this.RecordingPreferences != null)
                {
                    this.RecordingPreferences.PropertyChanged += this.RecordingPreferences_PropertyChanged;
                }
                // A freshly assigned preferences object starts clean. This raises a HasChanged
                // notification only when the flag was true.
                this.HasChanged = false;
            }
        }

        #endregion //INotifyPropertyChanged event handling
        #region INotifyPropertyChanged properties

        /// <summary>
        /// Compared by reference, so swapping A for B records A as last, detaches A and attaches B.
        /// Assigning B again does nothing.
        /// </summary>
        public RecordingPreferencesViewModel RecordingPreferences
        {
            get => this._RecordingPreferences;
            set
            {
                if (!ReferenceEquals(this._RecordingPreferences, value))
                {
                    this._lastRecordingPreferences = this._RecordingPreferences;
                    this._RecordingPreferences = value;
                    this.OnPropertyChanged(nameof(this.RecordingPreferences));
                }
            }
        }
        /// <summary>
        /// Nullable comparison treats null and false as different, so null to false raises a
        /// change.
        /// </summary>
        public bool? IsApplied
        {
            get => this._IsApplied;
            set
            {
                if (this._IsApplied != value)
                {
                    this._IsApplied = value;
                    this.OnPropertyChanged(nameof(this.IsApplied));
                }
            }
        }
        /// <summary>
        /// The command properties are compared by reference. A new command instance is announced
        /// even if it behaves the same.
        /// </summary>
        public ICommand ApplySettings
        {
            get => this._ApplySettings;
            set
            {
                if (!ReferenceEquals(this._ApplySettings, value))
                {
                    this._ApplySettings = value;
                    this.OnPropertyChanged(nameof(this.ApplySettings));
                }
            }
        }
        public ICommand CancelSettings
        {
            get => this._CancelSettings;
            set
            {
                if (!ReferenceEquals(this._CancelSettings, value))
                {
                    this._CancelSettings = value;
                    this.OnPropertyChanged(nameof(this.CancelSettings));
                }
            }
        }
        public ICommand DisplaySoundSettings
        {
            get => this._DisplaySoundSettings;
            set
            {
                if (!ReferenceEquals(this._DisplaySoundSettings, value))
                {
                    this._DisplaySoundSettings = value;
                    this.OnPropertyChanged(nameof(this.DisplaySoundSettings));
                }
            }
        }
        public ICommand ResetAudioCues
        {
            get => this._ResetAudioCues;
            set
            {
                if (!ReferenceEquals(this._ResetAudioCues, value))
                {
                    this._ResetAudioCues = value;
                    this.OnPropertyChanged(nameof(this.ResetAudioCues));
                }
            }
        }
        public ICommand ResetHotKeys
        {
            get => this._ResetHotKeys;
            set
            {
                if (!ReferenceEquals(this._ResetHotKeys, value))
                {
                    this._ResetHotKeys = value;
                    this.OnPropertyChanged(nameof(this.ResetHotKeys));
                }
            }
        }
        /// <summary>
        /// Within this class it becomes true only from the preferences handler, and false only on
        /// construction or a preferences swap. The public setter lets other code change it too.
        /// </summary>
        public bool HasChanged
        {
            get => this._HasChanged;
            set
            {
                if (this._HasChanged != value)
                {
                    this._HasChanged = value;
                    this.OnPropertyChanged(nameof(this.HasChanged));
                }
            }
        }

        /// <summary>
        /// Only stored and announced here; nothing in this class reads it.
        /// </summary>
        public bool IsApplyCancelVisible
        {
            get => this._IsApplyCancelVisible;
            set
            {
                if (this._IsApplyCancelVisible != value)
                {
                    this._IsApplyCancelVisible = value;
                    this.OnPropertyChanged(nameof(this.IsApplyCancelVisible));
                }
            }
        }

        #endregion // INotifyPropertyChanged properties
    }

}
