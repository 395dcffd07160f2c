/*
 * Backs a notice about an unsupported audio cue with a single OpenWeb command that takes a string
 * and passes it straight to Process.Start.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace Solridex.InSync.Windows.Recording.ViewModels
{
    public class UnsupportedAudioCueViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public UnsupportedAudioCueViewModel()
        {
            // Created once per instance; the command's string parameter is handed to Process.Start
            // unchanged, so whatever it holds is what gets launched.
            OpenWeb = new ActionCommand<String>(url =>
            {
                Process.Start(url);
            });
        }

        private ICommand _OpenWeb;
        public ICommand OpenWeb
        {
            get
            {
                return _OpenWeb;
            }
            set
            {
                if (_OpenWeb != value)
                {
                    _OpenWeb = value;
                    OnPropertyChanged("OpenWeb");
                }
            }
        }
    }
}
