/*
 * Document template type that derives unchanged from TemplateViewModel, with a parameterless
 * constructor.
 */
namespace Solridex.InSync.ViewModels
{
  public class DocumentTemplateViewModel : TemplateViewModel
  {
    #region Constructors

    public DocumentTemplateViewModel() {
    }
    #endregion
  }
}
