/*
 * A bindable tag record with a Uri id, a name and a color. The color is kept as a string and is
 * not parsed here, so any text, null included, is stored and reported unchanged.
 */
using System;
using System.ComponentModel;

namespace Solridex.InSync.ViewModels
{
  /// <summary>
  /// A tag put on a transcription, with the color it is shown in.
  /// </summary>
  public class TagViewModel : INotifyPropertyChanged
  {
    private Uri _Id;
    public Uri Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } } }

    private string _Name;
    public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged("Name"); } } }

    private string _Color;
    public string Color { get { return _Color; } set { if (_Color != value) { _Color = value; OnPropertyChanged("Color"); } } }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
