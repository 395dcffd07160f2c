using Solridex.Model.HeaderConfiguration;

namespace Solridex.InSync.ViewModels
{
  /// <summary>
  /// A text criterion; its value goes into the query as TextData.
  /// </summary>
  public class ArtifactSearchTextCriterionViewModel : ArtifactSearchCriterionViewModel
  {
    public ArtifactSearchTextCriterionViewModel(Field field)
      : base(field)
    {
    }

    private string _Value;
    public string Value { get { return _Value; } set { if (_Value != value) { _Value = value; OnPropertyChanged("Value"); } } }

    public override IData GetData()
    {
      return new TextData { Data = Value };
    }
  }
}
