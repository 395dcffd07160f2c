/*
 * Backs the manage-logins screen: it holds the remembered logins, the selected one, their count
 * and a remove command. OnPropertyChanged chains derived state, so setting SelectedLogin updates
 * CanRemoveLogin, which in turn makes RemoveLoginCommand raise CanExecuteChanged; replacing
 * RememberedLogins recomputes TotalRememberedLogins. Removal is delegated to the sink with the
 * selected credentials, and the collection itself is never edited here.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.Commands;
using Solridex.InSync.Windows.Home.Sinks;

namespace Solridex.InSync.Windows.Home.ViewModels
{
    public class ManageLoginsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Receives removal requests; set once by the constructor.
        /// </summary>
        IManageLoginsSink sink;

        public ManageLoginsViewModel(IManageLoginsSink sink)
        {
            this.sink = sink;

            // Must be assigned before CanRemoveLogin: changing that from null to false cascades
            // into RemoveLogin.OnCanExecuteChanged(), which would throw on a null command.
            this.RemoveLogin = new RemoveLoginCommand(this);
            this.TotalRememberedLogins = 0;
            this.CanRemoveLogin = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;

            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            // Subscribers are notified first, then derived properties are updated, and each of
            // those raises its own notification through this same method. Example: selecting an
            // item sets CanRemoveLogin to true, then CanExecuteChanged enables the remove button;
            // clearing the selection reverses this.
            if (propertyName == "SelectedLogin")
            {
                this.CanRemoveLogin = (this.SelectedLogin != null);
            }
            else if (propertyName == "CanRemoveLogin")
            {
                this.RemoveLogin.OnCanExecuteChanged();
            }
            else if (propertyName == "RememberedLogins")
            {
                if (this.RememberedLogins != null)
                {
                    // Counted only when the collection reference is replaced; items added to or
                    // removed from the same instance do not reach this branch.
                    this.TotalRememberedLogins = this.RememberedLogins.Count();
                }
                else
                {
                    this.TotalRememberedLogins = 0;
                }
            }
        }

        public void DoRemoveLogin()
        {
            // Calls arriving with no selection do nothing.
            if (this.SelectedLogin != null)
            {
                this.sink.OnRemoveLogin(this.SelectedLogin.LoginCredentials);
            }
        }

        /// <summary>
        /// Null only before the constructor sets it to false.
        /// </summary>
        private bool? _CanRemoveLogin;
        public bool? CanRemoveLogin
        {
            get { return _CanRemoveLogin; }
            set
            {
                if (_CanRemoveLogin != value)
                {
                    _CanRemoveLogin = value;
                    OnPropertyChanged("CanRemoveLogin");
                }
            }
        }

        private RemoveLoginCommand _RemoveLogin;
        public RemoveLoginCommand RemoveLogin
        {
            get { return _RemoveLogin; }
            set
            {
                if (_RemoveLogin != value)
                {
                    _RemoveLogin = value;
                    OnPropertyChanged("RemoveLogin");
                }
            }
        }

        private LoginCredentialsDisplayViewModel _SelectedLogin;
        public LoginCredentialsDisplayViewModel SelectedLogin
        {
            get { return _SelectedLogin; }
            set
            {
                if (_SelectedLogin != value)
                {
                    _SelectedLogin = value;
                    OnPropertyChanged("SelectedLogin");
                }
            }
        }

        /// <summary>
        /// Setting the same instance again changes nothing, so the count is not recomputed.
        /// </summary>
        private ObservableCollection<LoginCredentialsDisplayViewModel> _RememberedLogins;
        public ObservableCollection<LoginCredentialsDisplayViewModel> RememberedLogins
        {
            get { return _RememberedLogins; }
            set
            {
                if (_RememberedLogins != value)
                {
                    _RememberedLogins = value;
                    OnPropertyChanged("RememberedLogins");
                }
            }
        }

        /// <summary>
        /// Null only before the constructor sets it to 0.
        /// </summary>
        private int? _TotalRememberedLogins;
        public int? TotalRememberedLogins
        {
            get { return _TotalRememberedLogins; }
            set
            {
                if (_TotalRememberedLogins != value)
                {
                    _TotalRememberedLogins = value;
                    OnPropertyChanged("TotalRememberedLogins");
                }
            }
        }
    }
}
