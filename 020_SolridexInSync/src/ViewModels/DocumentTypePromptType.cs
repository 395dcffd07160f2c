/*
 * What a document type can prompt for; None is the zero, default value.
 */
namespace Solridex.InSync.ViewModels
{
    public enum DocumentTypePromptType
    {
        None,
        PatientID,
        AccountNumber,
        OrderNumber
    }
}
