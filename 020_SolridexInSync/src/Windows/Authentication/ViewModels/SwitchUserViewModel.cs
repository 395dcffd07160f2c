/*
 * Gathers the bindable state for a switch-user panel. This includes flags for which account
 * actions are available, four externally supplied commands, the list and count of remembered
 * users, and the current user session. Every setter compares the incoming value with the stored
 * one and notifies through OnPropertyChanged only on a difference. The count, the list and the
 * availability flags are separate properties. Assigning RememberedUsers does not update
 * TotalRememberedUsers, so callers that change one must set the other themselves to keep the view
 * consistent.
 */
namespace Solridex.InSync.Windows.Authentication.ViewModels
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Input;

    using Solridex.InSync.ViewModels;

    public class SwitchUserViewModel : INotifyPropertyChanged
    {
        #region Fields
        
        /// <summary>
        /// The three availability flags start false, so login, logout and password change all begin
        /// unavailable until assigned.
        /// </summary>
        private bool _CanLogin;
        private bool _CanLogout;
        private bool _CanChangePassword;
        private ICommand _LoginCommand;
        private ICommand _LogoutCommand;
        private ICommand _SwitchUser;
        private ICommand _ChangePassword;
        /// <summary>
        /// Starts null. Replacing the whole collection notifies here, while item changes surface
        /// through the collection's own CollectionChanged event.
        /// </summary>
        private ObservableCollection<LoginCredentialsViewModel> _RememberedUsers;
        /// <summary>
        /// Nullable so that no count, shown as null, stays distinct from zero remembered users.
        /// </summary>
        private int? _TotalRememberedUsers;
        private UserSessionViewModel _UserSession;

        #endregion

        #region Properties

        public bool CanLogin
        {
            get => _CanLogin;
            set
            {
                // Only a true/false flip notifies, so redundant assignments from a refresh loop
                // raise nothing.
                if( _CanLogin != value)
                {
                    _CanLogin = value;

                    OnPropertyChanged(nameof(CanLogin));
                }
            }
        }

        public bool CanLogout
        {
            get => _CanLogout;
            set
            {
                if(_CanLogout != value)
                {
                    _CanLogout = value;

                    OnPropertyChanged(nameof(CanLogout));
                }
            }
        }

        public bool CanChangePassword
        {
            get => _CanChangePassword;
            set
            {
                if(_CanChangePassword != value)
                {
                    _CanChangePassword = value;

                    OnPropertyChanged(nameof(CanChangePassword));
                }
            }
        }

        public ICommand LoginCommand
        {
            get => _LoginCommand;
            set
            {
                if (_LoginCommand != value)
                {
                    _LoginCommand = value;

                    OnPropertyChanged(nameof(LoginCommand));
                }
            }
        }

        public ICommand LogoutCommand
        {
            get => _LogoutCommand;
            set
            {
                if (_LogoutCommand != value)
                {
                    _LogoutCommand = value;

                    OnPropertyChanged(nameof(LogoutCommand));
                }
            }
        }

        /// <summary>
        /// SwitchUser and ChangePassword are commands despite lacking a Command suffix. Bindings
        /// must use these exact names.
        /// </summary>
        public ICommand SwitchUser
        {
            get => _SwitchUser;
            set
            {
                if (_SwitchUser != value)
                {
                    _SwitchUser = value;

                    OnPropertyChanged(nameof(SwitchUser));
                }
            }
        }

        public ICommand ChangePassword
        {
            get => _ChangePassword;
            set
            {
                if(_ChangePassword != value)
                {
                    _ChangePassword = value;

                    OnPropertyChanged(nameof(ChangePassword));
                }
            }
        }

        public ObservableCollection<LoginCredentialsViewModel> RememberedUsers
        {
            get => _RememberedUsers;
            set
            {
                if (_RememberedUsers != value)
                {
                    _RememberedUsers = value;

                    OnPropertyChanged(nameof(RememberedUsers));
                }
            }
        }

        public int? TotalRememberedUsers
        {
            get => _TotalRememberedUsers;
            set
            {
                // Lifted != treats null and 0 as different, so moving from null to 0 raises an
                // event, while 3 to 3 or null to null does not.
                if (_TotalRememberedUsers != value)
                {
                    _TotalRememberedUsers = value;

                    OnPropertyChanged(nameof(TotalRememberedUsers));
                }
            }
        }

        public UserSessionViewModel UserSession
        {
            get => _UserSession;
            set
            {
                // Assigning a new session object notifies; changes inside the existing session
                // raise nothing from this class.
                if (_UserSession != value)
                {
                    _UserSession = value;

                    OnPropertyChanged(nameof(UserSession));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private

        /// <summary>
        /// Handlers run synchronously on the caller's thread in subscription order.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate into a local means a handler removed elsewhere between the null
            // check and the call cannot cause a null reference.
            var propertyChanged = PropertyChanged;

            propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
