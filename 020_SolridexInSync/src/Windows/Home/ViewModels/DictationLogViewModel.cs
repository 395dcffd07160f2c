/*
 * Holds the dictation log tab's filters, lists and selection, and wires six commands to the sink.
 * Whether Refresh, Upload, SendToSupport and Save can run depends on conditions over this object's
 * own properties; these conditions are built on selfSource, which is given the instance once every
 * command exists. Search and save go through local methods that hand failures to the sink instead
 * of letting them escape the command. Refresh also sets IsSearching around its search, and that
 * flag is what blocks a second Refresh while one is running.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Solridex.DataFlow;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;

namespace Solridex.InSync.Windows.Home.ViewModels
{
    /// <summary>
    /// The dictation log tab. The filters (StartDate, EndDate and SelectedUser) are read by the
    /// sink when Refresh searches the archive; the sink fills Users and Dictations. Refresh can't
    /// run while a search is under way, Upload only while CanUploadDictations is set, and Save only
    /// while saving is enabled and a dictation is selected.
    /// </summary>
    public class DictationLogViewModel : INotifyPropertyChanged
    {
        private IDictationLogSink sink;
        /// <summary>
        /// A source of this view model that the command conditions watch. It receives the instance
        /// only at the end of the constructor.
        /// </summary>
        private Source<DictationLogViewModel> selfSource = new Source<DictationLogViewModel>();

        public DictationLogViewModel(IDictationLogSink sink)
        {
            this.sink = sink;

            Users = new ObservableCollection<UserViewModel>();
            Dictations = new ObservableCollection<DictationLogItemViewModel>();

            // Each condition watches the named property and compares the value the lambda reads
            // with the expected one; the casts give the nullable bool the conditions take.
            // notSearching expects false, canUpload and canSave expect true.
            var notSearching = selfSource.PropertyHasValue(nameof(IsSearching), i => (bool?)i.IsSearching, false);
            var canUpload = selfSource.PropertyHasValue(nameof(CanUploadDictations), i => (bool?)i.CanUploadDictations, true);
            var canSave = selfSource.PropertyHasValue(nameof(EnableSaveDictation), i => (bool?)i.EnableSaveDictation, true);
            // Holds while SelectedDictation is not null.
            var selectedDictation = selfSource.PropertyNotNull(nameof(SelectedDictation), i => i.SelectedDictation);

            // While SearchAsync runs, IsSearching is true, so notSearching fails and Refresh is
            // unavailable. This prevents overlapping searches.
            Refresh = CommandFactory.Create(notSearching, async i => await SearchAsync());
            // LoadUsers and Print have no condition, so they can run at any time, even during a
            // search.
            LoadUsers = new ActionCommand(() => this.sink.OnLoadDictationUsers(this));
            Print = new ActionCommand(() => this.sink.OnPrintDictations(this));
            Upload = CommandFactory.Create(canUpload, i => this.sink.OnUploadDictations(this));
            SendToSupport = CommandFactory.Create(selectedDictation, i => this.sink.OnSendDictationToSupport(this));
            // Save needs both conditions at once: saving enabled and a dictation selected.
            Save = CommandFactory.Create(canSave, selectedDictation, async (i, j) => await SaveAsync());

            // Called last, after every condition and command exists, so they all see this instance
            // from the start.
            selfSource.Fill(this);
        }

        /// <summary>
        /// Searches with the current filters. A failure is handed to the sink; IsSearching is
        /// cleared either way.
        /// </summary>
        private async Task SearchAsync()
        {
            // Set before the first await, so Refresh is disabled for the whole search.
            IsSearching = true;
            try
            {
                await sink.OnSearchDictationsAsync(this);
            }
            catch (Exception e)
            {
                // The exception is passed to the sink and not rethrown, so the command never sees
                // it.
                sink.OnUpdateDictationLogFailed(e);
            }
            finally
            {
                // Cleared in finally, so a failed search also makes Refresh available again;
                // otherwise the first failure would leave Refresh disabled for good.
                IsSearching = false;
            }
        }

        /// <summary>
        /// Uses the same failure handler as the search but sets no busy flag, so Save stays
        /// available while a save is running.
        /// </summary>
        private async Task SaveAsync()
        {
            try
            {
                await sink.OnSaveDictationAsync(this);
            }
            catch (Exception e)
            {
                sink.OnUpdateDictationLogFailed(e);
            }
        }

        /// <summary>
        /// The filter dates are nullable, and null means no limit has been entered. The sink reads
        /// them during a search; setting them starts no search.
        /// </summary>
        private DateTime? _StartDate;
        public DateTime? StartDate { get { return _StartDate; } set { if (_StartDate != value) { _StartDate = value; OnPropertyChanged(nameof(StartDate)); } } }

        private DateTime? _EndDate;
        public DateTime? EndDate { get { return _EndDate; } set { if (_EndDate != value) { _EndDate = value; OnPropertyChanged(nameof(EndDate)); } } }

        private ObservableCollection<UserViewModel> _Users;
        public ObservableCollection<UserViewModel> Users { get { return _Users; } set { if (!ReferenceEquals(_Users, value)) { _Users = value; OnPropertyChanged(nameof(Users)); } } }

        private UserViewModel _SelectedUser;
        public UserViewModel SelectedUser { get { return _SelectedUser; } set { if (!ReferenceEquals(_SelectedUser, value)) { _SelectedUser = value; OnPropertyChanged(nameof(SelectedUser)); } } }

        private ObservableCollection<DictationLogItemViewModel> _Dictations;
        public ObservableCollection<DictationLogItemViewModel> Dictations { get { return _Dictations; } set { if (!ReferenceEquals(_Dictations, value)) { _Dictations = value; OnPropertyChanged(nameof(Dictations)); } } }

        private DictationLogItemViewModel _SelectedDictation;
        public DictationLogItemViewModel SelectedDictation { get { return _SelectedDictation; } set { if (!ReferenceEquals(_SelectedDictation, value)) { _SelectedDictation = value; OnPropertyChanged(nameof(SelectedDictation)); } } }

        /// <summary>
        /// These values are only stored and reported; no command here depends on them.
        /// </summary>
        private UserSessionViewModel _UserSession;
        public UserSessionViewModel UserSession { get { return _UserSession; } set { if (!ReferenceEquals(_UserSession, value)) { _UserSession = value; OnPropertyChanged(nameof(UserSession)); } } }

        private bool? _DisplayDetailedInformation;
        public bool? DisplayDetailedInformation { get { return _DisplayDetailedInformation; } set { if (_DisplayDetailedInformation != value) { _DisplayDetailedInformation = value; OnPropertyChanged(nameof(DisplayDetailedInformation)); } } }

        private bool _EnableSaveDictation;
        public bool EnableSaveDictation { get { return _EnableSaveDictation; } set { if (_EnableSaveDictation != value) { _EnableSaveDictation = value; OnPropertyChanged(nameof(EnableSaveDictation)); } } }

        private bool _CanUploadDictations;
        public bool CanUploadDictations { get { return _CanUploadDictations; } set { if (_CanUploadDictations != value) { _CanUploadDictations = value; OnPropertyChanged(nameof(CanUploadDictations)); } } }

        /// <summary>
        /// No command condition reads IsUploading, so setting it does not change the availability
        /// of Upload.
        /// </summary>
        private bool _IsUploading;
        public bool IsUploading { get { return _IsUploading; } set { if (_IsUploading != value) { _IsUploading = value; OnPropertyChanged(nameof(IsUploading)); } } }

        /// <summary>
        /// Read by the notSearching condition. Setting it from outside also enables or disables
        /// Refresh.
        /// </summary>
        private bool _IsSearching;
        public bool IsSearching { get { return _IsSearching; } set { if (_IsSearching != value) { _IsSearching = value; OnPropertyChanged(nameof(IsSearching)); } } }

        public ICommand Refresh { get; }
        public ICommand LoadUsers { get; }
        public ICommand Print { get; }
        public ICommand Upload { get; }
        public ICommand SendToSupport { get; }
        public ICommand Save { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
