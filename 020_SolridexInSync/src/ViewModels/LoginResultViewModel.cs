using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Solridex.InSync.ViewModels
{
    /// <summary>
    /// View model for the result of a login.
    /// </summary>
    public class LoginResultViewModel : INotifyPropertyChanged
    {
        // -------
        // Fields
        // -------

        private UserSessionViewModel _UserSession;
        private LoginCredentialsViewModel _LoginCredentials;

        // ------
        // Events
        // ------

        /// <summary>
        /// Event raised when a property is changed on the current object.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The ?. operator reads the event once, so a handler removed between check and call
            // cannot cause a NullReferenceException.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // ----------
        // Properties
        // ----------

        /// <summary>
        /// The user session created as part of login. If the login
        /// attempt did not succeed, this property will be
        /// <code>null</code>.
        /// </summary>
        public UserSessionViewModel UserSession
        {
            get { return this._UserSession; }
            set
            {
                // Compared by reference: a new session object with identical content still
                // notifies, while reassigning the same instance does not.
                if (!object.ReferenceEquals(this._UserSession, value))
                {
                    this._UserSession = value;
                    this.OnPropertyChanged("UserSession");
                }
            }
        }

        /// <summary>
        /// The login credentials associated with this login.
        /// </summary>
        public LoginCredentialsViewModel LoginCredentials
        {
            get { return this._LoginCredentials; }
            set
            {
                // Same reference rule as UserSession, so only a different instance notifies.
                if (!object.ReferenceEquals(this._LoginCredentials, value))
                {
                    this._LoginCredentials = value;
                    this.OnPropertyChanged("LoginCredentials");
                }
            }
        }       
    }
}
