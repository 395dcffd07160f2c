/*
 * Holds the signed-in session's details as bindable properties: a name, a session token, the
 * user's and client's Uri identifiers with a user name and client code, and a user view model
 * marked obsolete. Each setter raises PropertyChanged through the private helper only when the
 * value actually changes.
 */
using System;
using System.ComponentModel;
using Solridex.InSync.ServiceProxy.Data;
using System.Linq;

namespace Solridex.InSync.ViewModels
{
  public class UserSessionViewModel : INotifyPropertyChanged
  {
    private string _Name;
    public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged("Name"); } } }

    private IUserSessionToken _SessionToken;
    public IUserSessionToken SessionToken { get { return _SessionToken; } set { if (_SessionToken != value) { _SessionToken = value; OnPropertyChanged("SessionToken"); } } }

    /// <summary>
    /// The false argument makes each use of this property a compiler warning rather than an error,
    /// so existing callers still build.
    /// </summary>
    [Obsolete("Fetch user from database using UserId", false)]
    public UserViewModel User { get { return _User; } set { if (_User != value) { _User = value; OnPropertyChanged("User"); } } }
    private UserViewModel _User;

    /// <summary>
    /// Compared through Uri's value-based != overload, so an equal address in a new Uri instance
    /// raises no notification.
    /// </summary>
    public Uri UserId { get { return _UserId; } set { if (_UserId != value) { _UserId = value; OnPropertyChanged("UserId"); } } }
    private Uri _UserId;

    public string UserName { get { return _UserName; } set { if (_UserName != value) { _UserName = value; OnPropertyChanged("UserName"); } } }
    private string _UserName;

    public Uri ClientId { get { return _ClientId; } set { if (_ClientId != value) { _ClientId = value; OnPropertyChanged("ClientId"); } } }
    private Uri _ClientId;

    public string ClientCode { get { return _ClientCode; } set { if (_ClientCode != value) { _ClientCode = value; OnPropertyChanged("ClientCode"); } } }
    private string _ClientCode;

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
      if (this.PropertyChanged != null)
      {
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
