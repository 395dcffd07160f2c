/*
 * Whether a PACS field is being added or edited; Add is the zero, default value.
 */
namespace Solridex.InSync.Windows.Home.ViewModels
{
    public enum PACSFieldEditMode
    {
        Add,
        Edit
    }
}
