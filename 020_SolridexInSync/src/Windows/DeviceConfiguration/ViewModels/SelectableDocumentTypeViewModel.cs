/*
 * Wraps a document type with an IsSelected flag so a list can bind a check box to each type. Both
 * setters raise PropertyChanged only when the value actually changes, and the document type is
 * compared by reference.
 */
using Solridex.InSync.ViewModels;
using System.ComponentModel;

namespace Solridex.InSync.Windows.DeviceConfiguration.ViewModels
{
    public class SelectableDocumentTypeViewModel : INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Starts false. Toggling it leaves the wrapped DocumentType untouched; the selection lives
        /// only in this wrapper.
        /// </summary>
        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        private DocumentTypeViewModel _DocumentType;
        public DocumentTypeViewModel DocumentType
        {
            get { return _DocumentType; }
            set
            {
                if (_DocumentType != value)
                {
                    _DocumentType = value;
                    OnPropertyChanged("DocumentType");
                }
            }
        }
    }
}
