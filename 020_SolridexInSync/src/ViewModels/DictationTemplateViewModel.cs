/*
 * Template view model that adds only a public parameterless constructor to TemplateViewModel.
 */
namespace Solridex.InSync.ViewModels
{
  public class DictationTemplateViewModel : TemplateViewModel
  {
    #region Constructors

    public DictationTemplateViewModel() {
    }
    #endregion
  }
}
