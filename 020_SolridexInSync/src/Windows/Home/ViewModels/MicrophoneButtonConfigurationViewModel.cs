/*
 * Describes how one microphone button is configured. It holds the device button it stands for, the
 * function assigned to it, a display name, and the list of command choices together with the one
 * currently selected. Every setter stores the value and raises PropertyChanged with the property's
 * name only on a real change, so a view can bind to each member separately.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Solridex.InSync.Microphones;

namespace Solridex.InSync.Windows.Home.ViewModels
{
    public class MicrophoneButtonConfigurationViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        private string _DisplayName;
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                if (_DisplayName != value)
                {
                    _DisplayName = value;
                    OnPropertyChanged("DisplayName");
                }
            }
        }

        private MicrophoneDeviceButton _DeviceButton;
        public MicrophoneDeviceButton DeviceButton
        {
            get { return _DeviceButton; }
            set
            {
                if (_DeviceButton != value)
                {
                    _DeviceButton = value;
                    OnPropertyChanged("DeviceButton");
                }
            }
        }

        /// <summary>
        /// Independent of SelectedButton; setting one never updates the other in this class.
        /// </summary>
        private MicrophoneDeviceButtonFunction _DeviceButtonFunction;
        public MicrophoneDeviceButtonFunction DeviceButtonFunction
        {
            get { return _DeviceButtonFunction; }
            set
            {
                if (_DeviceButtonFunction != value)
                {
                    _DeviceButtonFunction = value;
                    OnPropertyChanged("DeviceButtonFunction");
                }
            }
        }

        /// <summary>
        /// Replacing the collection raises AvailableButtons. Adding or removing items does not pass
        /// through this class and reaches bindings only through the collection's own change events.
        /// </summary>
        private ObservableCollection<MicrophoneButtonCommandViewModel> _AvailableButtons;
        public ObservableCollection<MicrophoneButtonCommandViewModel> AvailableButtons
        {
            get { return _AvailableButtons; }
            set
            {
                if (_AvailableButtons != value)
                {
                    _AvailableButtons = value;
                    OnPropertyChanged("AvailableButtons");
                }
            }
        }

        /// <summary>
        /// Not checked against AvailableButtons; any command view model, or null, is stored and
        /// announced.
        /// </summary>
        private MicrophoneButtonCommandViewModel _SelectedButton;
        public MicrophoneButtonCommandViewModel SelectedButton
        {
            get { return _SelectedButton; }
            set
            {
                if (_SelectedButton != value)
                {
                    _SelectedButton = value;
                    OnPropertyChanged("SelectedButton");
                }
            }
        }
    }
}
