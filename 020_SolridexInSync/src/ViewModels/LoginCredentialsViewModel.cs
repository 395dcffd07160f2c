/*
 * Holds a user's sign-in details as bindable properties: an identity Uri, user and client names, a
 * password, a refresh token, the remember flags, the last sign-in time and a display name. Each
 * setter raises PropertyChanged only when the stored value actually changes. Clone copies every
 * one of these values from another instance through the setters, so listeners are told about each
 * property that differed.
 */
using System;
using System.ComponentModel;
using System.Security;

namespace Solridex.InSync.ViewModels
{
    public class LoginCredentialsViewModel : INotifyPropertyChanged
    {
        #region Fields

        private Uri _UserId;
        private string _UserName;
        private string _ClientName;
        private SecureString _Password;
        private string _RefreshToken;
        private bool _RememberUserName;
        private bool _RememberPassword;
        private DateTime _LastLogin;
        private string _DisplayName;

        #endregion Fields

        /// <summary>
        /// Both flags already default to false, so these assignments raise no event and only state
        /// the starting values explicitly.
        /// </summary>
        public LoginCredentialsViewModel()
        {
            RememberUserName = false;
            RememberPassword = false;
        }

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Methods

        private void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call reads the handler once, and with no subscribers nothing is
            // raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Assigns in the listed order, each through its setter, so only properties whose values
        /// differ raise events, and they fire in that order. A null argument throws
        /// NullReferenceException at the first assignment.
        /// </summary>
        public void Clone(LoginCredentialsViewModel clone)
        {
            UserId = clone.UserId;
            UserName = clone.UserName;
            ClientName = clone.ClientName;
            // This copies the reference, so both instances then share one SecureString object.
            // Disposing or changing it through either instance affects the other.
            Password = clone.Password;
            RememberUserName = clone.RememberUserName;
            RememberPassword = clone.RememberPassword;
            RefreshToken = clone.RefreshToken;
            DisplayName = clone.DisplayName;
            LastLogin = clone.LastLogin;
        }


        #endregion Methods

        #region Properties

        public Uri UserId
        {
            get
            {
                return _UserId;
            }

            set
            {
                if (_UserId != value)
                {
                    _UserId = value;
                    OnPropertyChanged("UserId");
                }
            }
        }

        public string UserName
        {
            get
            {
                return _UserName;
            }

            set
            {
                if (_UserName != value)
                {
                    _UserName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }

        public string ClientName
        {
            get
            {
                return _ClientName;
            }

            set
            {
                if (_ClientName != value)
                {
                    _ClientName = value;
                    OnPropertyChanged("ClientName");
                }
            }
        }

        public SecureString Password
        {
            get
            {
                return _Password;
            }

            set
            {
                // SecureString has no equality operator, so this compares references. A different
                // instance holding the same characters still counts as a change and raises
                // "Password".
                if (_Password != value)
                {
                    _Password = value;
                    OnPropertyChanged("Password");
                }
            }
        }

        public string RefreshToken
        {
            get
            {
                return _RefreshToken;
            }

            set
            {
                if (_RefreshToken != value)
                {
                    _RefreshToken = value;
                    OnPropertyChanged("RefreshToken");
                }
            }
        }

        public bool RememberUserName
        {
            get
            {
                return _RememberUserName;
            }

            set
            {
                if (_RememberUserName != value)
                {
                    _RememberUserName = value;
                    OnPropertyChanged("RememberUserName");
                }
            }
        }

        public bool RememberPassword
        {
            get
            {
                return _RememberPassword;
            }

            set
            {
                if (_RememberPassword != value)
                {
                    _RememberPassword = value;
                    OnPropertyChanged("RememberPassword");
                }
            }
        }

        public DateTime LastLogin
        {
            get
            {
                return _LastLogin;
            }

            set
            {
                if (_LastLogin != value)
                {
                    _LastLogin = value;
                    OnPropertyChanged("LastLogin");
                }
            }
        }

        public string DisplayName
        {
            get
            {
                return _DisplayName;
            }

            set
            {
                if (_DisplayName != value)
                {
                    _DisplayName = value;
                    OnPropertyChanged("DisplayName");
                }
            }
        }

        #endregion Properties
    }

}
