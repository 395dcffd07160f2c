/*
 * Adds a selected location to the base download-prompt model, raising the inherited change
 * notification only when a different value is assigned.
 */
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Windows.DeviceDictation.ViewModels
{
    public class PromptForLocationViewModel : DownloadDictationPromptViewModel
    {
        private LocationViewModel _SelectedLocation;
        /// <summary>
        /// Location
        /// </summary>
        public LocationViewModel SelectedLocation
        {
            get { return _SelectedLocation; }
            set
            {
                if (_SelectedLocation != value)
                {
                    _SelectedLocation = value;
                    OnPropertyChanged("SelectedLocation");
                }
            }
        }
    }
}
