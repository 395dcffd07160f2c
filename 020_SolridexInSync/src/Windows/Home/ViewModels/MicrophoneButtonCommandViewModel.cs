/*
 * Pairs one MicrophoneButton value with the text shown for it. Each property raises
 * PropertyChanged only when its value actually changes, and the button configuration view model
 * offers these as its available and selected buttons.
 */
using Solridex.InSync.Subsystems.MicrophoneManagement;
using System.ComponentModel;

namespace Solridex.InSync.Windows.Home.ViewModels
{
    public class MicrophoneButtonCommandViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Compared with != before assignment, so setting the same button again raises no
        /// notification.
        /// </summary>
        private MicrophoneButton _Value;
        public MicrophoneButton Value
        {
            get { return _Value; }
            set
            {
                if (_Value != value)
                {
                    _Value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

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


    }
}
