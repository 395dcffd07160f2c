/*
 * Holds the state that a credential-removal view binds to. This includes three commands assigned
 * from outside, a flag for whether the password option is offered, the user's choice of what to
 * remove, and a completion flag. Each setter stores the new value and raises PropertyChanged only
 * when it differs from the stored one, so bindings refresh once per real change and repeated
 * assignments stay silent. The class itself performs no removal. Whoever assigns the commands
 * decides what they do.
 */
namespace Solridex.InSync.Windows.Authentication.ViewModels
{
    using System.ComponentModel;
    using System.Windows.Input;

    using Solridex.WpfPatterns;

    public class RemoveCredentialsViewModel : INotifyPropertyChanged, ICanBeDone
    {
        #region Fields

        /// <summary>
        /// Command fields stay null until outside code assigns them, so a binding to an unassigned
        /// command receives null.
        /// </summary>
        private ICommand _RemoveCredentialsCommand;
        private ICommand _RemovePasswordCommand;
        private ICommand _Cancel;
        /// <summary>
        /// All bool fields start false, so the view initially shows neither removal option selected
        /// and the dialog as not done.
        /// </summary>
        private bool _CanRemovePassword;
        private bool _IsDone;
        private bool _ShouldRemoveUsername;
        private bool _ShouldRemovePassword;

        #endregion

        #region Properties

        public ICommand RemoveCredentialsCommand
        {
            get => _RemoveCredentialsCommand;
            set
            {
                // ICommand values are compared by reference, so a different instance with
                // identical behaviour still raises a notification.
                if (_RemoveCredentialsCommand != value)
                {
                    _RemoveCredentialsCommand = value;

                    // nameof keeps the event's property name in step with any rename, so bindings
                    // listening for it keep matching.
                    OnPropertyChanged(nameof(RemoveCredentialsCommand));
                }
            }
        }

        public ICommand RemovePasswordCommand
        {
            get => _RemovePasswordCommand;
            set
            {
                if (_RemovePasswordCommand != value)
                {
                    _RemovePasswordCommand = value;

                    OnPropertyChanged(nameof(RemovePasswordCommand));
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

        public bool CanRemovePassword
        {
            get => _CanRemovePassword;
            set
            {
                if (_CanRemovePassword != value)
                {
                    _CanRemovePassword = value;

                    OnPropertyChanged(nameof(CanRemovePassword));
                }
            }
        }

        /// <summary>
        /// Nothing in this class sets IsDone, so listeners see it change only when outside code
        /// assigns it.
        /// </summary>
        public bool IsDone
        {
            get => _IsDone;
            set
            {
                if (_IsDone != value)
                {
                    _IsDone = value;

                    OnPropertyChanged(nameof(IsDone));
                }
            }
        }

        public bool ShouldRemoveUsername
        {
            get => _ShouldRemoveUsername;
            set
            {
                if (_ShouldRemoveUsername != value)
                {
                    _ShouldRemoveUsername = value;

                    OnPropertyChanged(nameof(ShouldRemoveUsername));
                }
            }
        }

        public bool ShouldRemovePassword
        {
            get => _ShouldRemovePassword;
            set
            {
                if(_ShouldRemovePassword != value)
                {
                    _ShouldRemovePassword = value;

                    OnPropertyChanged(nameof(ShouldRemovePassword));
                }
            }
        }

        #endregion

        #region Public

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private

        /// <summary>
        /// The null-conditional call reads the delegate once. With no subscribers nothing happens,
        /// and a handler removed between the check and the call cannot cause a null reference.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
