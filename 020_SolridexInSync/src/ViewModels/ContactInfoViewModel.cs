/*
 * A bindable pair of a Uri id and an email string. Each setter raises PropertyChanged only when
 * the value differs, with the Uri compared by value and the string compared ordinally.
 */
using System;
using System.ComponentModel;

namespace Solridex.InSync.ViewModels
{
  /// <summary>
  /// The contact information of the signed-in user.
  /// </summary>
  public class ContactInfoViewModel : INotifyPropertyChanged
  {
    private Uri _Id;
    public Uri Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } } }

    private string _Email;
    public string Email { get { return _Email; } set { if (_Email != value) { _Email = value; OnPropertyChanged("Email"); } } }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
