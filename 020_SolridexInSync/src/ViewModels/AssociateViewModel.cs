/*
 * A bindable person record: a Uri id and a name. Each setter notifies only on a real change; the
 * Uri is compared by value through its equality operator and the string by its ordinal content.
 */
using System;
using System.ComponentModel;

namespace Solridex.InSync.ViewModels
{
  /// <summary>
  /// A person associated with a transcription.
  /// </summary>
  public class AssociateViewModel : INotifyPropertyChanged
  {
    private Uri _Id;
    public Uri Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } } }

    private string _Name;
    public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged("Name"); } } }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
