/*
 * Holds the state of region selection for binding: the server list, the chosen server, flags for
 * adding and for whether a server is selected, a nested add-region view model, and four commands
 * assigned from outside. Each setter raises PropertyChanged with the property's name only on a
 * change. Bools compare by value and all other properties by reference. IsDone implements
 * ICanBeDone, so whatever watches that interface reacts when it changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Solridex.InSync.ViewModels;
using Solridex.WpfPatterns;

namespace Solridex.InSync.Windows.Regions.ViewModels
{
    /// <summary>
    /// Region selection: the servers to choose from and the one chosen. As an ICanBeDone, setting
    /// IsDone ends the dialog; a null Server then means no region was chosen.
    /// </summary>
    public class SelectRegionViewModel : INotifyPropertyChanged, ICanBeDone
    {
        private bool _IsDone;
        public bool IsDone { get { return _IsDone; } set { if (_IsDone != value) { _IsDone = value; OnPropertyChanged("IsDone"); } } }

        private ObservableCollection<ServerViewModel> _Servers;
        public ObservableCollection<ServerViewModel> Servers { get { return _Servers; } set { if (!ReferenceEquals(_Servers, value)) { _Servers = value; OnPropertyChanged("Servers"); } } }

        private ServerViewModel _Server;
        /// <summary>
        /// Compared by reference, so picking a different server object with equal content still
        /// notifies.
        /// </summary>
        public ServerViewModel Server { get { return _Server; } set { if (!ReferenceEquals(_Server, value)) { _Server = value; OnPropertyChanged("Server"); } } }

        private bool _IsAddAllowed;
        public bool IsAddAllowed { get { return _IsAddAllowed; } set { if (_IsAddAllowed != value) { _IsAddAllowed = value; OnPropertyChanged("IsAddAllowed"); } } }

        private bool _IsServerSelected;
        /// <summary>
        /// Stored on its own; nothing here updates it when Server changes, so it reflects Server
        /// only if the code that sets Server also sets it.
        /// </summary>
        public bool IsServerSelected { get { return _IsServerSelected; } set { if (_IsServerSelected != value) { _IsServerSelected = value; OnPropertyChanged("IsServerSelected"); } } }

        private AddRegionViewModel _AddRegionViewModel;
        /// <summary>
        /// The nested view model is replaced as a whole; changes inside it are not reported by this
        /// class.
        /// </summary>
        public AddRegionViewModel AddRegionViewModel { get { return _AddRegionViewModel; } set { if (!ReferenceEquals(_AddRegionViewModel, value)) { _AddRegionViewModel = value; OnPropertyChanged("AddRegionViewModel"); } } }

        private ICommand _SelectCommand;
        public ICommand SelectCommand { get { return _SelectCommand; } set { if (!ReferenceEquals(_SelectCommand, value)) { _SelectCommand = value; OnPropertyChanged("SelectCommand"); } } }

        private ICommand _CancelCommand;
        public ICommand CancelCommand { get { return _CancelCommand; } set { if (!ReferenceEquals(_CancelCommand, value)) { _CancelCommand = value; OnPropertyChanged("CancelCommand"); } } }

        private ICommand _ShowHiddenOptionsCommand;
        public ICommand ShowHiddenOptionsCommand { get { return _ShowHiddenOptionsCommand; } set { if (!ReferenceEquals(_ShowHiddenOptionsCommand, value)) { _ShowHiddenOptionsCommand = value; OnPropertyChanged("ShowHiddenOptionsCommand"); } } }

        private ICommand _AddCommand;
        public ICommand AddCommand { get { return _AddCommand; } set { if (!ReferenceEquals(_AddCommand, value)) { _AddCommand = value; OnPropertyChanged("AddCommand"); } } }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Does nothing while no one is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
