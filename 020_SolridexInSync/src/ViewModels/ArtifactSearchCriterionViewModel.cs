using System.ComponentModel;
using Solridex.Model.HeaderConfiguration;

namespace Solridex.InSync.ViewModels
{
  /// <summary>
  /// One search criterion of the artifact search window: the field it searches and the value
  /// entered for it. Only valid criteria go into the query, as the field with GetData's value.
  /// </summary>
  public abstract class ArtifactSearchCriterionViewModel : INotifyPropertyChanged
  {
    private readonly Field field;

    protected ArtifactSearchCriterionViewModel(Field field)
    {
      this.field = field;
    }

    private bool _IsValid;
    public bool IsValid { get { return _IsValid; } set { if (_IsValid != value) { _IsValid = value; OnPropertyChanged("IsValid"); } } }

    public Field GetField()
    {
      return field;
    }

    public abstract IData GetData();

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
