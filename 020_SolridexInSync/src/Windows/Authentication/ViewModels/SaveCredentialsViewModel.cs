/*
 * Carries the bindable state for a save-credentials prompt. This includes a plain save command, a
 * save-with-password command and a cancel command, all assigned externally. It also holds whether
 * saving with a password is allowed, which parts the user wants remembered, and a done flag. Every
 * property follows the same guarded-setter pattern: compare, store, then notify through
 * OnPropertyChanged, so unchanged assignments raise nothing. No property depends on another, so
 * setting one never changes or re-announces a different one.
 */
namespace Solridex.InSync.Windows.Authentication.ViewModels
{
    using System.ComponentModel;
    using System.Windows.Input;

    using Solridex.WpfPatterns;

    public class SaveCredentialsViewModel : INotifyPropertyChanged, ICanBeDone
    {
        #region Fields

        /// <summary>
        /// These three commands start null and are only ever replaced as whole instances through
        /// their setters.
        /// </summary>
        private ICommand _SaveCredentialsCommand;
        private ICommand _SaveCredentialsWithPasswordCommand;
        private ICommand _Cancel;
        /// <summary>
        /// CanSaveCredentialsWithPassword defaults to false, so the password path starts disabled
        /// until something outside enables it.
        /// </summary>
        private bool _CanSaveCredentialsWithPassword;
        private bool _IsDone;
        private bool _ShouldRememberUsername;
        private bool _ShouldRememberPassword;

        #endregion

        #region Properties

        public ICommand SaveCredentialsCommand
        {
            get => _SaveCredentialsCommand;
            set
            {
                // Reference comparison means reassigning the same command instance is a no-op,
                // while a new instance always notifies.
                if (_SaveCredentialsCommand != value)
                {
                    _SaveCredentialsCommand = value;

                    OnPropertyChanged(nameof(SaveCredentialsCommand));
                }
            }
        }

        public ICommand SaveCredentialsWithPasswordCommand
        {
            get => _SaveCredentialsWithPasswordCommand;
            set
            {
                if (_SaveCredentialsWithPasswordCommand != value)
                {
                    _SaveCredentialsWithPasswordCommand = value;

                    OnPropertyChanged(nameof(SaveCredentialsWithPasswordCommand));
                }
            }
        }

        public ICommand Cancel
        {
            get => _Cancel;
            set
            {
                if (_Cancel != value)
                {
                    _Cancel = value;

                    OnPropertyChanged(nameof(Cancel));
                }
            }
        }

        public bool CanSaveCredentialsWithPassword
        {
            get => _CanSaveCredentialsWithPassword;
            set
            {
                // Only a true/false flip raises the event; setting false when already false does
                // nothing.
                if (_CanSaveCredentialsWithPassword != value)
                {
                    _CanSaveCredentialsWithPassword = value;

                    OnPropertyChanged(nameof(CanSaveCredentialsWithPassword));
                }
            }
        }

        public bool IsDone
        {
            get => _IsDone;
            set
            {
                if (_IsDone != value)
                {
                    // IsDone is stored and announced like the other flags. No logic here reacts to
                    // it.
                    _IsDone = value;

                    OnPropertyChanged(nameof(IsDone));
                }
            }
        }

        public bool ShouldRememberUsername
        {
            get => _ShouldRememberUsername;
            set
            {
                if (_ShouldRememberUsername != value)
                {
                    _ShouldRememberUsername = value;

                    OnPropertyChanged(nameof(ShouldRememberUsername));
                }
            }
        }

        public bool ShouldRememberPassword
        {
            get => _ShouldRememberPassword;
            set
            {
                if (_ShouldRememberPassword != value)
                {
                    _ShouldRememberPassword = value;

                    // Notification happens after the field is written, so a handler reading
                    // ShouldRememberPassword sees the new value.
                    OnPropertyChanged(nameof(ShouldRememberPassword));
                }
            }
        }

        #endregion

        #region Public

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private

        /// <summary>
        /// Builds a fresh PropertyChangedEventArgs per call and invokes subscribers synchronously
        /// on the calling thread. Without subscribers the call does nothing.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
