/*
 * Holds the fields of a sign-in or change-password form and keeps two validity flags in step with
 * them. Every setter ignores an unchanged value and otherwise calls OnPropertyChanged. That method
 * raises PropertyChanged and then recomputes the flags in CheckCredentials. The flags' own setters
 * route through the same method, so the check runs again. It recomputes identical values, and the
 * equality test in the setters ends the recursion.
 */
using Solridex.InSync.ViewModels;
using System;
using System.ComponentModel;

namespace Solridex.InSync.Windows.Authentication.ViewModels
{
    public class AuthenticationViewModel : INotifyPropertyChanged
    {
        private string _UserName;
        private string _Client;
        private System.Security.SecureString _Password;
        private System.Security.SecureString _NewPassword;
        private System.Security.SecureString _VerifyPassword;
        /// <summary>
        /// Length limits for input fields; nullable, and never enforced by this class.
        /// </summary>
        private Nullable<int> _MaxUserLength;
        private Nullable<int> _MaxPasswordLength;
        private Nullable<int> _MaxClientLength;
        private ClientPasswordComplexitySettingsViewModel _PasswordRequirements;
        private Nullable<bool> _PasswordCredentialsValid;
        private Nullable<bool> _UserCredentialsValid;
        /// <summary>
        /// Nullable flags become null only if a caller assigns null; CheckCredentials itself writes
        /// only true or false.
        /// </summary>
        private Nullable<bool> _IsProcessing;

        private bool _IsExpired;
        private string _ErrorMessage;

        public AuthenticationViewModel()
        {
            // Each assignment here already runs CheckCredentials. The first one finds Password
            // null and moves both validity flags from null to false, so the last two assignments
            // below change nothing.
            this.MaxUserLength = 8;
            this.MaxPasswordLength = 20;
            this.MaxClientLength = 26;
            this.IsExpired = false;
            this.IsProcessing = false;
            this.UserCredentialsValid = false;
            this.PasswordCredentialsValid = false;
        }

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual so derived view models can react after the event and the check; any override
        /// that calls this base keeps the check running on every property change.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

            this.CheckCredentials();
        }

        /// <summary>
        /// Yields one of three states. Missing sign-in data gives false/false. Sign-in data alone
        /// gives true/false. All five fields present gives true/true. For example, user "abc",
        /// client "x", a one-character password and an empty NewPassword give UserCredentialsValid
        /// true and PasswordCredentialsValid false.
        /// </summary>
        private void CheckCredentials()
        {
            // Whitespace-only user or client names count as empty. A password made of spaces still
            // counts as present, because only its Length is tested.
            if (this.Password == null || this.Password.Length == 0 ||
                string.IsNullOrWhiteSpace(this.UserName) ||
                string.IsNullOrWhiteSpace(this.Client))
            {
                this.UserCredentialsValid = false;
                this.PasswordCredentialsValid = false;
                return;
            }
            if (this.NewPassword == null || this.NewPassword.Length == 0 ||
                this.VerifyPassword == null || this.VerifyPassword.Length == 0)
            {
                // This state fits a plain sign-in, where the change-password fields stay empty.
                this.UserCredentialsValid = true;
                this.PasswordCredentialsValid = false;
                return;
            }

            this.UserCredentialsValid = true;
            this.PasswordCredentialsValid = true;
            return;
        }

        public string UserName
        {
            get { return _UserName; }
            set
            {
                if (_UserName != value)
                {
                    _UserName = value;
                    this.OnPropertyChanged("UserName");
                }
            }
        }
        public string Client
        {
            get { return _Client; }
            set
            {
                if (_Client != value)
                {
                    _Client = value;
                    this.OnPropertyChanged("Client");
                }
            }
        }
        public System.Security.SecureString Password
        {
            get { return _Password; }
            set
            {
                // Compares references, so assigning a different SecureString instance always
                // raises the event and re-runs the check.
                if (_Password != value)
                {
                    _Password = value;
                    this.OnPropertyChanged("Password");
                }
            }
        }
        public System.Security.SecureString NewPassword
        {
            get { return _NewPassword; }
            set
            {
                if (_NewPassword != value)
                {
                    _NewPassword = value;
                    this.OnPropertyChanged("NewPassword");
                }
            }
        }
        public System.Security.SecureString VerifyPassword
        {
            get { return _VerifyPassword; }
            set
            {
                if (_VerifyPassword != value)
                {
                    _VerifyPassword = value;
                    this.OnPropertyChanged("VerifyPassword");
                }
            }
        }

        public Nullable<int> MaxUserLength
        {
            get {
                return _MaxUserLength;
            }
            set
            {
                if (_MaxUserLength != value)
                {
                    _MaxUserLength = value;
                    this.OnPropertyChanged("MaxUserLength");
                }
            }

        }

        public Nullable<int> MaxPasswordLength
        {
            get
            {
                return _MaxPasswordLength;
            }
            set
            {
                if (_MaxPasswordLength != value)
                {
                    _MaxPasswordLength = value;
                    this.OnPropertyChanged("MaxPasswordLength");
                }
            }

        }

        public Nullable<int> MaxClientLength
        {
            get
            {
                return _MaxClientLength;
            }
            set
            {
                if (_MaxClientLength != value)
                {
                    _MaxClientLength = value;
                    this.OnPropertyChanged("MaxClientLength");
                }
            }

        }

        /// <summary>
        /// Stored and announced only; CheckCredentials does not consult it.
        /// </summary>
        public ClientPasswordComplexitySettingsViewModel PasswordRequirements
        {
            get
            {
                return _PasswordRequirements;
            }
            set
            {
                if (_PasswordRequirements != value)
                {
                    _PasswordRequirements = value;
                    this.OnPropertyChanged("PasswordRequirements");
                }
            }

        }

        public Nullable<bool> PasswordCredentialsValid
        {
            get { return _PasswordCredentialsValid; }
            set
            {
                if (_PasswordCredentialsValid != value)
                {
                    _PasswordCredentialsValid = value;
                    this.OnPropertyChanged("PasswordCredentialsValid");
                }
            }
        }
        public Nullable<bool> UserCredentialsValid
        {
            get { return _UserCredentialsValid; }
            set
            {
                if (_UserCredentialsValid != value)
                {
                    _UserCredentialsValid = value;
                    this.OnPropertyChanged("UserCredentialsValid");
                }
            }
        }
        /// <summary>
        /// Changing this still triggers a credential check here, and derived classes may derive
        /// further state from it.
        /// </summary>
        public Nullable<bool> IsProcessing
        {
            get { return _IsProcessing; }
            set
            {
                if (_IsProcessing != value)
                {
                    _IsProcessing = value;
                    this.OnPropertyChanged("IsProcessing");
                }
            }
        }

        public bool IsExpired
        {
            get { return _IsExpired; }
            set
            {
                if (_IsExpired != value)
                {
                    _IsExpired = value;
                    this.OnPropertyChanged("IsExpired");
                }
            }
        }

        /// <summary>
        /// Setting a message also re-runs CheckCredentials, as every property here does.
        /// </summary>
        public string ErrorMessage
        {
 
            get { return _ErrorMessage; }
            set
            {
                if (_ErrorMessage != value)
                {
                    _ErrorMessage = value;
                    this.OnPropertyChanged("ErrorMessage");
                }
            }

        }
        #endregion
    }
    
}
