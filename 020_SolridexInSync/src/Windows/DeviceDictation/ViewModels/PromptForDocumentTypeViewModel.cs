/*
 * Adds a selected document type to the base download-prompt model, raising change notification
 * through the inherited OnPropertyChanged only when a different value is assigned.
 */
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Windows.DeviceDictation.ViewModels
{
    public class PromptForDocumentTypeViewModel : DownloadDictationPromptViewModel
    {
        private DocumentTypeViewModel _SelectedDocumentType;
        /// <summary>
        /// Document Type
        /// </summary>
        public DocumentTypeViewModel SelectedDocumentType
        {
            get { return _SelectedDocumentType; }
            set
            {
                if (_SelectedDocumentType != value)
                {
                    _SelectedDocumentType = value;
                    OnPropertyChanged("SelectedDocumentType");
                }
            }
        }
    }
}
