/*
 * A bindable server entry with a string id, a display name, a Uri address, an integer sort
 * priority and a hidden flag. Each setter raises PropertyChanged only when the value changes.
 */
using System;
using System.ComponentModel;

namespace Solridex.InSync.ViewModels
{
  /// <summary>
  /// A server (region) the program can connect to, as listed in the region selection.
  /// </summary>
  public class ServerViewModel : INotifyPropertyChanged
  {
    private string _Id;
    public string Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } } }

    private string _Name;
    public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged("Name"); } } }

    private Uri _Address;
    public Uri Address { get { return _Address; } set { if (_Address != value) { _Address = value; OnPropertyChanged("Address"); } } }

    /// <summary>
    /// Starts at 0. Nothing here sorts by it or hides entries; the value and IsHidden are only
    /// stored and reported to whatever binds or reads them.
    /// </summary>
    private int _SortPriority;
    public int SortPriority { get { return _SortPriority; } set { if (_SortPriority != value) { _SortPriority = value; OnPropertyChanged("SortPriority"); } } }

    private bool _IsHidden;
    public bool IsHidden { get { return _IsHidden; } set { if (_IsHidden != value) { _IsHidden = value; OnPropertyChanged("IsHidden"); } } }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
