/*
 * Bundles a user and that user's login credentials into one bindable item, raising PropertyChanged
 * whenever either reference is replaced so bound views refresh.
 */
using System.ComponentModel;

namespace Solridex.InSync.ViewModels
{
    public class LoginCredentialsDisplayViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The handler is read into a local once, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler propertyChanged = PropertyChanged;

            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private UserViewModel _User;
        public UserViewModel User
        {
            get { return _User; }
            set
            {
                // Assigning a value equal to the current one raises no notification.
                if (_User != value)
                {
                    _User = value;
                    OnPropertyChanged("User");
                }
            }
        }

        private LoginCredentialsViewModel _LoginCredentials;
        public LoginCredentialsViewModel LoginCredentials
        {
            get { return _LoginCredentials; }
            set
            {
                if (_LoginCredentials != value)
                {
                    _LoginCredentials = value;
                    OnPropertyChanged("LoginCredentials");
                }
            }
        }
    }
}
