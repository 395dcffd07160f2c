using Solridex.InSync.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Solridex.InSync.Windows.Home.ViewModels
{
    /// <summary>
    /// Microphone tab of the options. HasChanged and HasItems are plain flags that this class never
    /// derives itself.
    /// </summary>
    public class MicrophoneSettingsViewModel : INotifyPropertyChanged, IViewModelHasChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        private string _Caption;
        public string Caption
        {
            get { return _Caption; }
            set
            {
                if (_Caption != value)
                {
                    _Caption = value;
                    OnPropertyChanged("Caption");
                }
            }
        }

        /// <summary>
        /// Never set by this class. Setting it to true while it is already true raises no second
        /// notification.
        /// </summary>
        private bool _HasChanged;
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

        /// <summary>
        /// Not computed from Microphones. Whoever replaces or edits the collection has to keep this
        /// flag in step.
        /// </summary>
        private bool _HasItems;
        public bool HasItems
        {
            get { return _HasItems; }
            set
            {
                if (_HasItems != value)
                {
                    _HasItems = value;
                    OnPropertyChanged("HasItems");
                }
            }
        }

        private int _TabIndex;
        public int TabIndex
        {
            get { return _TabIndex; }
            set
            {
                if (_TabIndex != value)
                {
                    _TabIndex = value;
                    OnPropertyChanged("TabIndex");
                }
            }
        }

        private ObservableCollection<MicrophoneConfigurationViewModel> _Microphones;
        public ObservableCollection<MicrophoneConfigurationViewModel> Microphones
        {
            get { return _Microphones; }
            set
            {
                if (_Microphones != value)
                {
                    _Microphones = value;
                    OnPropertyChanged("Microphones");
                }
            }
        }


    }
}
