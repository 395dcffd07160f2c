using System;
using Solridex.Model.HeaderConfiguration;

namespace Solridex.InSync.ViewModels
{
  /// <summary>
  /// A date criterion; its value goes into the query as DateData.
  /// </summary>
  public class ArtifactSearchDateCriterionViewModel : ArtifactSearchCriterionViewModel
  {
    public ArtifactSearchDateCriterionViewModel(Field field)
      : base(field)
    {
    }

    private DateTime? _Value;
    public DateTime? Value { get { return _Value; } set { if (_Value != value) { _Value = value; OnPropertyChanged("Value"); } } }

    public override IData GetData()
    {
      return new DateData { Data = Value };
    }
  }
}
