/*
 * Tracks the result of a sign-in and marks itself done once a non-null result is assigned. Setters
 * skip unchanged values. After raising PropertyChanged, OnPropertyChanged sets IsDone when the
 * changed property is LoginResult.
 */
using System.ComponentModel;

namespace Solridex.InSync.Windows.Authentication.ViewModels
{
    public class LoginViewModel : INotifyPropertyChanged, WpfPatterns.ICanBeDone
    {
        private bool _IsDone;
        private InSync.ViewModels.LoginResultViewModel _LoginResult;

        public LoginViewModel()
        {
            this.IsDone = false;
            // The field is already null, so this assignment does not raise an event.
            this.LoginResult = null;
        }

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Listeners to LoginResult run before IsDone is set, so they still see IsDone false.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

            if (propertyName == "LoginResult")
            {
                // Clearing the result back to null does not reset IsDone; once true, it stays true
                // unless set directly.
                if (this.LoginResult != null)
                {
                    this.IsDone = true;
                }
            }

        }

        public bool IsDone
        {
            get { return _IsDone; }
            set
            {
                if (_IsDone != value)
                {
                    _IsDone = value;
                    this.OnPropertyChanged("IsDone");
                }
            }

        }
        public InSync.ViewModels.LoginResultViewModel LoginResult
        {
            get
            {
                return _LoginResult;
            }
            set
            {
                if (_LoginResult != value)
                {
                    _LoginResult = value;
                    this.OnPropertyChanged("LoginResult");
                }
            }
        }

        #endregion
    }
}
