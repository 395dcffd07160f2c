/*
 * Backs a screen that lists stored login credentials and lets the user pick one to sign in with.
 * It exposes the list, the current selection, a version string, a logging-in flag, and four
 * commands that outside code supplies. Each property raises PropertyChanged only when its value
 * changes, so a view bound to the list, the selection or the flag refreshes just on real updates.
 * The class holds no login logic. The commands carry out the work and may read
 * SelectedLoginCredentials or LoginCredentials while doing so.
 */
namespace Solridex.InSync.Windows.Authentication.ViewModels
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Input;

    using Solridex.InSync.ViewModels;

    public class SelectCredentialsViewModel : INotifyPropertyChanged
    {
        private string _Version;
        private bool _IsLoggingIn;
        /// <summary>
        /// The collection field starts null, so a view bound to it shows no rows until a collection
        /// is assigned.
        /// </summary>
        private ObservableCollection<LoginCredentialsViewModel> _LoginCredentials;
        /// <summary>
        /// The selection is independent of the list: assigning a new LoginCredentials collection
        /// does not clear or check SelectedLoginCredentials.
        /// </summary>
        private LoginCredentialsViewModel _SelectedLoginCredentials;
        private ICommand _LoginCommand;
        private ICommand _LoginWithRowCredentialsCommand;
        private ICommand _LoginWithSelectedCredentialsCommand;
        private ICommand _RemoveLoginCredentialsCommand;
        
        public SelectCredentialsViewModel()
        {
            Version = null;
        }

        #region Properties
        
        public string Version
        {
            get => _Version;
            set
            {
                // String != compares contents, so assigning an equal string from another source
                // raises no event, and null to null is also treated as unchanged.
                if (_Version != value)
                {
                    _Version = value;

                    OnPropertyChanged(nameof(Version));
                }
            }
        }

        public bool IsLoggingIn
        {
            get => _IsLoggingIn;
            set
            {
                // Only a true/false flip notifies, so setting IsLoggingIn to true twice raises one
                // event.
                if(_IsLoggingIn != value)
                {
                    _IsLoggingIn = value;

                    OnPropertyChanged(nameof(IsLoggingIn));
                }
            }
        }

        public ObservableCollection<LoginCredentialsViewModel> LoginCredentials
        {
            get => _LoginCredentials;
            set
            {
                // Only replacing the whole collection raises this PropertyChanged. Adding or
                // removing items raises the collection's own CollectionChanged instead, which
                // bound lists observe directly.
                if (_LoginCredentials != value)
                {
                    _LoginCredentials = value;

                    OnPropertyChanged(nameof(LoginCredentials));
                }
            }
        }

        public LoginCredentialsViewModel SelectedLoginCredentials
        {
            get => _SelectedLoginCredentials;
            set
            {
                // Notifies only when a different value is assigned; setting null clears the
                // selection and notifies once.
                if (_SelectedLoginCredentials != value)
                {
                    _SelectedLoginCredentials = value;

                    OnPropertyChanged(nameof(SelectedLoginCredentials));
                }
            }
        }

        public ICommand LoginCommand
        {
            get => _LoginCommand;
            set
            {
                // Every command property compares instances, so reassigning the same command
                // object is silent.
                if (_LoginCommand != value)
                {
                    _LoginCommand = value;

                    OnPropertyChanged(nameof(LoginCommand));
                }
            }
        }

        public ICommand LoginWithRowCredentialsCommand
        {
            get => _LoginWithRowCredentialsCommand;
            set
            {
                if (_LoginWithRowCredentialsCommand != value)
                {
                    _LoginWithRowCredentialsCommand = value;

                    OnPropertyChanged(nameof(LoginWithRowCredentialsCommand));
                }
            }
        }

        public ICommand LoginWithSelectedCredentialsCommand
        {
            get => _LoginWithSelectedCredentialsCommand;
            set
            {
                if (_LoginWithSelectedCredentialsCommand != value)
                {
                    _LoginWithSelectedCredentialsCommand = value;

                    OnPropertyChanged(nameof(LoginWithSelectedCredentialsCommand));
                }
            }
        }

        public ICommand RemoveLoginCredentialsCommand
        {
            get => _RemoveLoginCredentialsCommand;
            set
            {
                if (_RemoveLoginCredentialsCommand != value)
                {
                    _RemoveLoginCredentialsCommand = value;

                    OnPropertyChanged(nameof(RemoveLoginCredentialsCommand));
                }
            }
        }

        #endregion

        #region Public

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private

        /// <summary>
        /// Invokes handlers synchronously in subscription order. The null-conditional operator
        /// makes the call a no-op when nobody has subscribed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
