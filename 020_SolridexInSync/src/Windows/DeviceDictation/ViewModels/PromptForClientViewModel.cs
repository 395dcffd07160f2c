using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Windows.DeviceDictation.ViewModels
{
    /// <summary>
    /// This class is used to prompt for the client of the file to download
    /// </summary>
    public class PromptForClientViewModel : DownloadDictationPromptViewModel
    {
        /// <summary>
        /// Gets or sets the Client which the user has selected
        /// </summary>
        public ClientViewModel SelectedClient
        {
            get { return this._SelectedClient; }
            set
            {
                // Raises SelectedClient only when the value compares unequal to the current one,
                // so reassigning the same client notifies no bindings.
                if (_SelectedClient != value)
                {
                    _SelectedClient = value;
                    OnPropertyChanged("SelectedClient");
                }
            }
        }
        private ClientViewModel _SelectedClient;
    }
}
