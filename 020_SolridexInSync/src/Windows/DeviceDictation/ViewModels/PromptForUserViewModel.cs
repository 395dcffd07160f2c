/*
 * Adds a selected user to the base download-prompt model, raising the inherited change
 * notification only when a different value is assigned.
 */
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Windows.DeviceDictation.ViewModels
{
    public class PromptForUserViewModel : DownloadDictationPromptViewModel
    {
        private UserViewModel _SelectedUser;
        /// <summary>
        /// User
        /// </summary>
        public UserViewModel SelectedUser
        {
            get { return _SelectedUser; }
            set
            {
                if (_SelectedUser != value)
                {
                    _SelectedUser = value;
                    OnPropertyChanged("SelectedUser");
                }
            }
        }
    }
}
