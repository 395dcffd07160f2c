/*
 * Carries the prompt, the cancel option's text and visibility, the four commands and the chosen
 * result for a window bound to it. Each setter raises PropertyChanged only when the value changes,
 * naming the property with a string literal. The commands are assigned from outside, and nothing
 * here sets Result.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace Solridex.InSync.Windows.Recording
{
    /// <summary>
    /// The choices offered for an unfinished recording: hold, complete, delete or cancel. Result
    /// holds the choice made; it stays None when the window is closed without one.
    /// </summary>
    public class RecordingCommandsViewModel : INotifyPropertyChanged
    {
        private string _RecordingPromptText;
        /// <summary>
        /// The literal passed to OnPropertyChanged must match the property name exactly; a renamed
        /// property would otherwise notify under the old name and bindings would not refresh.
        /// </summary>
        public string RecordingPromptText { get { return _RecordingPromptText; } set { if (_RecordingPromptText != value) { _RecordingPromptText = value; OnPropertyChanged("RecordingPromptText"); } } }

        private RecordingCommandResult _Result;
        public RecordingCommandResult Result { get { return _Result; } set { if (_Result != value) { _Result = value; OnPropertyChanged("Result"); } } }

        private bool _ShouldDisplayCancelCommand;
        /// <summary>
        /// The cancel option has its own flag, title and description, so a caller can hide or
        /// reword it separately from the other three choices.
        /// </summary>
        public bool ShouldDisplayCancelCommand { get { return _ShouldDisplayCancelCommand; } set { if (_ShouldDisplayCancelCommand != value) { _ShouldDisplayCancelCommand = value; OnPropertyChanged("ShouldDisplayCancelCommand"); } } }

        private string _CancelCommandTitle;
        public string CancelCommandTitle { get { return _CancelCommandTitle; } set { if (_CancelCommandTitle != value) { _CancelCommandTitle = value; OnPropertyChanged("CancelCommandTitle"); } } }

        private string _CancelCommandDescription;
        public string CancelCommandDescription { get { return _CancelCommandDescription; } set { if (_CancelCommandDescription != value) { _CancelCommandDescription = value; OnPropertyChanged("CancelCommandDescription"); } } }

        private ICommand _Hold;
        /// <summary>
        /// For an interface type != compares references, so assigning a different command object
        /// notifies even if it behaves the same.
        /// </summary>
        public ICommand Hold { get { return _Hold; } set { if (_Hold != value) { _Hold = value; OnPropertyChanged("Hold"); } } }

        private ICommand _Complete;
        public ICommand Complete { get { return _Complete; } set { if (_Complete != value) { _Complete = value; OnPropertyChanged("Complete"); } } }

        private ICommand _Delete;
        public ICommand Delete { get { return _Delete; } set { if (_Delete != value) { _Delete = value; OnPropertyChanged("Delete"); } } }

        private ICommand _Cancel;
        public ICommand Cancel { get { return _Cancel; } set { if (_Cancel != value) { _Cancel = value; OnPropertyChanged("Cancel"); } } }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
