/*
 * Bindable group that pairs a set of users with a set of document types, identified by a Uri. Each
 * setter raises PropertyChanged only when the new value differs from the stored one.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Solridex.InSync.ViewModels
{
  public class DocumentTypeGroupViewModel : INotifyPropertyChanged
  {
    #region Variables

    /// <summary>
    /// The identifier is a Uri, not a number, and it is compared with Uri equality in the setter.
    /// </summary>
    private Uri _Id;

    private string _Name;

    private ObservableCollection<UserViewModel> _Users;

    private ObservableCollection<DocumentTypeViewModel> _DocumentTypes;

    #endregion
    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName) {
      var Handler = PropertyChanged;
      if (Handler != null) {
        Handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Leaves every property null. Callers assign the collections before binding to them.
    /// </summary>
    public DocumentTypeGroupViewModel() {
    }
    #endregion
    #region Properties
    public Uri Id {
      get { return _Id; }
      set {
        if (_Id != value) {
          _Id = value;
          OnPropertyChanged("Id");
        }
      }
    }


    public string Name {
      get { return _Name; }
      set {
        if (_Name != value) {
          _Name = value;
          OnPropertyChanged("Name");
        }
      }
    }

    /// <summary>
    /// Replacing the collection raises Users. Item changes notify only through the collection's own
    /// events.
    /// </summary>
    public ObservableCollection<UserViewModel> Users {
      get { return _Users; }
      set {
        if (_Users != value) {
          _Users = value;
          OnPropertyChanged("Users");
        }
      }
    }


    /// <summary>
    /// Same pattern as Users: only assigning a different collection raises DocumentTypes.
    /// </summary>
    public ObservableCollection<DocumentTypeViewModel> DocumentTypes {
      get { return _DocumentTypes; }
      set {
        if (_DocumentTypes != value) {
          _DocumentTypes = value;
          OnPropertyChanged("DocumentTypes");
        }
      }
    }
    #endregion
  }
}
