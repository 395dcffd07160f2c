/*
 * Holds the state behind a prompt about downloading a large dictation: the dictation being asked
 * about, the chosen download action, an apply-to-all flag, a done flag and four commands. Nothing
 * in the class creates the commands or acts on the choices; callers assign the commands and read
 * the properties. Each setter compares the new value with the old and raises PropertyChanged with
 * the property's name only when they differ, so bindings and listeners see one notification per
 * real change.
 */
using System.ComponentModel;
using System.Windows.Input;
using Solridex.InSync.ViewModels;
using Solridex.WpfPatterns;

namespace Solridex.InSync.Windows.DeviceDictation.ViewModels
{
    public class PromptForLargeDictationDownloadViewModel : INotifyPropertyChanged, ICanBeDone
    {
        #region Fields

        /// <summary>
        /// Before any assignment, ApplyAll and IsDone are false, DownloadAction holds the enum's
        /// zero value, and all commands and CurrentDictation are null.
        /// </summary>
        private bool _ApplyAll;
        private DictationDownloadAction _DownloadAction;
        private bool _IsDone;
        private ICommand _Send;
        private ICommand _Ignore;
        private ICommand _Delete;
        private ICommand _Cancel;
        private DeviceDictationViewModel _CurrentDictation;

        #endregion

        #region Events/Notifications

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional call reads the delegate once, so no listeners means no event and no
        /// error.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Apply All
        /// </summary>
        public bool ApplyAll
        {
            get { return _ApplyAll; }
            set
            {
                // Setting the value it already has raises nothing, e.g. ApplyAll true then true
                // again gives one notification.
                if (_ApplyAll != value)
                {
                    _ApplyAll = value;
                    OnPropertyChanged("ApplyAll");
                }
            }
        }

        /// <summary>
        /// Download Action
        /// </summary>
        public DictationDownloadAction DownloadAction
        {
            get { return _DownloadAction; }
            set
            {
                if (_DownloadAction != value)
                {
                    _DownloadAction = value;
                    OnPropertyChanged("DownloadAction");
                }
            }
        }

        /// <summary>
        /// Is Done
        /// </summary>
        public bool IsDone
        {
            get { return _IsDone; }
            set
            {
                // Listeners waiting for the prompt to finish see the change only on a flip, so
                // setting IsDone true twice notifies once.
                if (_IsDone != value)
                {
                    _IsDone = value;
                    OnPropertyChanged("IsDone");
                }
            }
        }

        /// <summary>
        /// Send
        /// </summary>
        public ICommand Send
        {
            // The commands stay null until a caller assigns them; replacing one raises
            // PropertyChanged so bound buttons pick up the new command.
            get { return _Send; }
            set
            {
                if (_Send != value)
                {
                    _Send = value;
                    OnPropertyChanged("Send");
                }
            }
        }

        /// <summary>
        /// Ignore
        /// </summary>
        public ICommand Ignore
        {
            get { return _Ignore; }
            set
            {
                if (_Ignore != value)
                {
                    _Ignore = value;
                    OnPropertyChanged("Ignore");
                }
            }
        }

        /// <summary>
        /// Delete
        /// </summary>
        public ICommand Delete
        {
            get { return _Delete; }
            set
            {
                if (_Delete != value)
                {
                    _Delete = value;
                    OnPropertyChanged("Delete");
                }
            }
        }

        /// <summary>
        /// Cancel
        /// </summary>
        public ICommand Cancel
        {
            get { return _Cancel; }
            set
            {
                if (_Cancel != value)
                {
                    _Cancel = value;
                    OnPropertyChanged("Cancel");
                }
            }
        }

        /// <summary>
        /// Current Dictation
        /// </summary>
        public DeviceDictationViewModel CurrentDictation
        {
            get { return _CurrentDictation; }
            set
            {
                // Switching to a different dictation object notifies bindings; assigning the same
                // instance again does not.
                if (_CurrentDictation != value)
                {
                    _CurrentDictation = value;
                    OnPropertyChanged("CurrentDictation");
                }
            }
        }

        #endregion
    }
}
