/*
 * Holds one microphone's settings: its name, identifier and type, a collection of per-button
 * configurations, and a Reset command supplied from outside. Each setter announces the property
 * name only on a real change. The null-conditional invoke means nothing is raised while no handler
 * is subscribed.
 */
using Solridex.InSync.Microphones;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace Solridex.InSync.Windows.Home.ViewModels
{
    public class MicrophoneConfigurationViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private string _Identifier;
        public string Identifier
        {
            get { return _Identifier; }
            set
            {
                if (_Identifier != value)
                {
                    _Identifier = value;
                    OnPropertyChanged("Identifier");
                }
            }
        }

        private MicrophoneType _MicrophoneType;
        public MicrophoneType MicrophoneType
        {
            get { return _MicrophoneType; }
            set
            {
                if (_MicrophoneType != value)
                {
                    _MicrophoneType = value;
                    OnPropertyChanged("MicrophoneType");
                }
            }
        }

        /// <summary>
        /// Each element describes one button of this microphone. Changes to items inside the
        /// collection raise no Buttons notification here.
        /// </summary>
        private ObservableCollection<MicrophoneButtonConfigurationViewModel> _Buttons;
        public ObservableCollection<MicrophoneButtonConfigurationViewModel> Buttons
        {
            get { return _Buttons; }
            set
            {
                if (_Buttons != value)
                {
                    _Buttons = value;
                    OnPropertyChanged("Buttons");
                }
            }
        }

        /// <summary>
        /// Never created or executed in this class; it only stores the command it is given and
        /// announces replacement.
        /// </summary>
        private ICommand _Reset;
        public ICommand Reset
        {
            get { return _Reset; }
            set
            {
                if (_Reset != value)
                {
                    _Reset = value;
                    OnPropertyChanged("Reset");
                }
            }
        }
    }
}
