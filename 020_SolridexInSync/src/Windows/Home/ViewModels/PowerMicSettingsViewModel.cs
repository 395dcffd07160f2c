/*
 * Holds the PowerMic button assignments and the auto-search-on-scan flag for a settings view, and
 * raises PropertyChanged so bound controls refresh. Every setter raises an event only when the new
 * value differs from the stored one. Each setter passes its property name to OnPropertyChanged.
 * There, the eleven names in the switch also set HasChanged, which works as a dirty flag for the
 * whole page. The command list and the reset command are assigned from outside, and replacing them
 * does not mark the settings as changed.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Windows.Home.ViewModels
{
    public class PowerMicSettingsViewModel : INotifyPropertyChanged, IViewModelHasChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Notifies listeners first and then decides whether the change counts as an edit, so
        /// HasChanged is raised after the property that caused it.
        /// </summary>
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            // Only these setting names mark the page dirty. HasChanged, PowerMicCommands and
            // ResetSettings fall to the default branch, so setting HasChanged does not call back
            // into itself.
            switch (propertyName)
            {
                case "TranscribeButton":
                case "TabForwardButton":
                case "CustomLeftButton":
                case "AutoSearchOnScan":
                case "DictateButton":
                case "TabBackwardButton":
                case "FastForwardButton":
                case "CustomRightButton":
                case "RewindButton":
                case "SelectButton":
                case "PlayButton":
                    HasChanged = true;
                    break;
                default:
                    break;
            }
        }
        private bool _HasChanged;
        public bool HasChanged
        {
            get { return _HasChanged; }
            set
            {
                // The guard makes the flag raise its event only on a real flip. For example, the
                // first new DictateButton raises "DictateButton" and then "HasChanged", while a
                // second edit raises only "DictateButton". Nothing shown clears the flag, so a
                // caller must set it to false after saving.
                if (_HasChanged != value)
                {
                    _HasChanged = value;
                    OnPropertyChanged("HasChanged");
                }
            }
        }

        /// <summary>
        /// Replacing the collection raises "PowerMicCommands" but does not set HasChanged. Edits
        /// made inside the collection are not seen by this class.
        /// </summary>
        private ObservableCollection<PowerMicButtonCommandViewModel> _PowerMicCommands;
        public ObservableCollection<PowerMicButtonCommandViewModel> PowerMicCommands
        {
            get { return _PowerMicCommands; }
            set { if (_PowerMicCommands != value) { _PowerMicCommands = value; OnPropertyChanged("PowerMicCommands"); } }
        }
        #region From PowerMicSettings

        /// <summary>
        /// This setter and the nine below follow one pattern: an equal value is ignored, and any
        /// different value raises the property's event and sets HasChanged.
        /// </summary>
        MicrophoneButton _DictateButton;
        public MicrophoneButton DictateButton
        {
            get { return _DictateButton; }
            set { if (_DictateButton != value) { _DictateButton = value; OnPropertyChanged("DictateButton"); } }
        }

        MicrophoneButton _TabBackwardButton;
        public MicrophoneButton TabBackwardButton
        {
            get { return _TabBackwardButton; }
            set { if (_TabBackwardButton != value) { _TabBackwardButton = value; OnPropertyChanged("TabBackwardButton"); } }
        }

        MicrophoneButton _TabForwardButton;
        public MicrophoneButton TabForwardButton
        {
            get { return _TabForwardButton; }
            set { if (_TabForwardButton != value) { _TabForwardButton = value; OnPropertyChanged("TabForwardButton"); } }
        }

        MicrophoneButton _RewindButton;
        public MicrophoneButton RewindButton
        {
            get { return _RewindButton; }
            set { if (_RewindButton != value) { _RewindButton = value; OnPropertyChanged("RewindButton"); } }
        }

        MicrophoneButton _FastForwardButton;
        public MicrophoneButton FastForwardButton
        {
            get { return _FastForwardButton; }
            set { if (_FastForwardButton != value) { _FastForwardButton = value; OnPropertyChanged("FastForwardButton"); } }
        }

        MicrophoneButton _PlayButton;
        public MicrophoneButton PlayButton
        {
            get { return _PlayButton; }
            set { if (_PlayButton != value) { _PlayButton = value; OnPropertyChanged("PlayButton"); } }
        }

        MicrophoneButton _CustomLeftButton;
        public MicrophoneButton CustomLeftButton
        {
            get { return _CustomLeftButton; }
            set { if (_CustomLeftButton != value) { _CustomLeftButton = value; OnPropertyChanged("CustomLeftButton"); } }
        }

        MicrophoneButton _CustomRightButton;
        public MicrophoneButton CustomRightButton
        {
            get { return _CustomRightButton; }
            set { if (_CustomRightButton != value) { _CustomRightButton = value; OnPropertyChanged("CustomRightButton"); } }
        }

        MicrophoneButton _TranscribeButton;
        public MicrophoneButton TranscribeButton
        {
            get { return _TranscribeButton; }
            set { if (_TranscribeButton != value) { _TranscribeButton = value; OnPropertyChanged("TranscribeButton"); } }
        }

        MicrophoneButton _SelectButton;
        public MicrophoneButton SelectButton
        {
            get { return _SelectButton; }
            set { if (_SelectButton != value) { _SelectButton = value; OnPropertyChanged("SelectButton"); } }
        }

        /// <summary>
        /// Same rule as the buttons: toggling this flag marks the settings as changed.
        /// </summary>
        bool _AutoSearchOnScan;
        public bool AutoSearchOnScan
        {
            get { return _AutoSearchOnScan; }
            set { if (_AutoSearchOnScan != value) { _AutoSearchOnScan = value; OnPropertyChanged("AutoSearchOnScan"); } }
        }
        #endregion
        /// <summary>
        /// The view model never sets this command itself, so it stays null until a caller assigns
        /// one. Assigning it raises "ResetSettings" but leaves HasChanged untouched.
        /// </summary>
        ICommand _ResetSettings;
        public ICommand ResetSettings
        {
            get { return _ResetSettings; }
            set { if (_ResetSettings != value) { _ResetSettings = value; OnPropertyChanged("ResetSettings"); } }
        }
    }
}
