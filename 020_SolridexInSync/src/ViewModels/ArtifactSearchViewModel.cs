/*
 * Holds the state of the artifact search window for binding: criteria and result collections,
 * search flags and text, button visibilities and commands. Every setter raises PropertyChanged
 * only when the value really changes. Collections, the chosen row and the commands are compared by
 * reference, while value types and strings are compared by value. Nothing here runs a search or
 * reacts to a click; the commands assigned from outside do that work, and this class only stores
 * them and reports each new one to the bindings.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Solridex.WpfPatterns;

namespace Solridex.InSync.ViewModels
{
  /// <summary>
  /// The artifact search window: its criteria, the result rows and the chosen row, the buttons
  /// shown and their commands. As an ICanBeDone, setting IsDone ends the dialog.
  /// </summary>
  public class ArtifactSearchViewModel : INotifyPropertyChanged, ICanBeDone
  {
    /// <summary>
    /// Both collections are created here, so bindings see empty lists rather than null before the
    /// first search.
    /// </summary>
    public ArtifactSearchViewModel()
    {
      Criteria = new ObservableCollection<ArtifactSearchCriterionViewModel>();
      Results = new ObservableCollection<ArtifactSearchRowViewModel>();
    }

    private bool _IsDone;
    public bool IsDone { get { return _IsDone; } set { if (_IsDone != value) { _IsDone = value; OnPropertyChanged("IsDone"); } } }

    /// <summary>
    /// Nullable, so it starts as null rather than false. Because != tells null from false, setting
    /// false on a fresh instance still raises PropertyChanged.
    /// </summary>
    private bool? _IsSearching;
    public bool? IsSearching { get { return _IsSearching; } set { if (_IsSearching != value) { _IsSearching = value; OnPropertyChanged("IsSearching"); } } }

    private string _SearchMessage;
    public string SearchMessage { get { return _SearchMessage; } set { if (_SearchMessage != value) { _SearchMessage = value; OnPropertyChanged("SearchMessage"); } } }

    private string _RemoveSelectionsLabel;
    public string RemoveSelectionsLabel { get { return _RemoveSelectionsLabel; } set { if (_RemoveSelectionsLabel != value) { _RemoveSelectionsLabel = value; OnPropertyChanged("RemoveSelectionsLabel"); } } }

    private ObservableCollection<ArtifactSearchCriterionViewModel> _Criteria;
    /// <summary>
    /// Only a different collection instance notifies here. Items added to or removed from the
    /// current collection are reported by ObservableCollection itself, not by this setter.
    /// </summary>
    public ObservableCollection<ArtifactSearchCriterionViewModel> Criteria { get { return _Criteria; } set { if (!ReferenceEquals(_Criteria, value)) { _Criteria = value; OnPropertyChanged("Criteria"); } } }

    private ObservableCollection<ArtifactSearchRowViewModel> _Results;
    public ObservableCollection<ArtifactSearchRowViewModel> Results { get { return _Results; } set { if (!ReferenceEquals(_Results, value)) { _Results = value; OnPropertyChanged("Results"); } } }

    private ArtifactSearchRowViewModel _SelectedResult;
    /// <summary>
    /// Compared by reference, so assigning another row object with the same values still notifies.
    /// Null is allowed and clears the choice.
    /// </summary>
    public ArtifactSearchRowViewModel SelectedResult { get { return _SelectedResult; } set { if (!ReferenceEquals(_SelectedResult, value)) { _SelectedResult = value; OnPropertyChanged("SelectedResult"); } } }

    /// <summary>
    /// The three Visibility fields start at the enum's zero value, Visibility.Visible, so every
    /// button shows until something sets it otherwise.
    /// </summary>
    private Visibility _SearchButtonVisibility;
    public Visibility SearchButtonVisibility { get { return _SearchButtonVisibility; } set { if (_SearchButtonVisibility != value) { _SearchButtonVisibility = value; OnPropertyChanged("SearchButtonVisibility"); } } }

    private Visibility _RemoveAllButtonVisibility;
    public Visibility RemoveAllButtonVisibility { get { return _RemoveAllButtonVisibility; } set { if (_RemoveAllButtonVisibility != value) { _RemoveAllButtonVisibility = value; OnPropertyChanged("RemoveAllButtonVisibility"); } } }

    private Visibility _BackButtonVisibility;
    public Visibility BackButtonVisibility { get { return _BackButtonVisibility; } set { if (_BackButtonVisibility != value) { _BackButtonVisibility = value; OnPropertyChanged("BackButtonVisibility"); } } }

    /// <summary>
    /// The commands start as null and stay null until assigned from outside. Each setter notifies,
    /// so a button bound before the assignment picks up the command when it arrives.
    /// </summary>
    private ICommand _SearchCommand;
    public ICommand SearchCommand { get { return _SearchCommand; } set { if (!ReferenceEquals(_SearchCommand, value)) { _SearchCommand = value; OnPropertyChanged("SearchCommand"); } } }

    private ICommand _ApplyResult;
    public ICommand ApplyResult { get { return _ApplyResult; } set { if (!ReferenceEquals(_ApplyResult, value)) { _ApplyResult = value; OnPropertyChanged("ApplyResult"); } } }

    private ICommand _CancelResult;
    public ICommand CancelResult { get { return _CancelResult; } set { if (!ReferenceEquals(_CancelResult, value)) { _CancelResult = value; OnPropertyChanged("CancelResult"); } } }

    private ICommand _RemoveResults;
    public ICommand RemoveResults { get { return _RemoveResults; } set { if (!ReferenceEquals(_RemoveResults, value)) { _RemoveResults = value; OnPropertyChanged("RemoveResults"); } } }

    private ICommand _GoBack;
    public ICommand GoBack { get { return _GoBack; } set { if (!ReferenceEquals(_GoBack, value)) { _GoBack = value; OnPropertyChanged("GoBack"); } } }

    private ICommand _ToggleChecked;
    public ICommand ToggleChecked { get { return _ToggleChecked; } set { if (!ReferenceEquals(_ToggleChecked, value)) { _ToggleChecked = value; OnPropertyChanged("ToggleChecked"); } } }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The property names passed in are literal strings that must match the property names exactly,
    /// or bindings miss the change. With no subscribers, the ?. call does nothing.
    /// </summary>
    private void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
