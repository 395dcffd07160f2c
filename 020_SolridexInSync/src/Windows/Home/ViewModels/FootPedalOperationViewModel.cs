/*
 * Holds the setting of one pedal button for binding: each setter stores its value and raises
 * PropertyChanged only when the value differs, so assigning an equal value causes no refresh.
 * Strings and the selected action compare by value, while the choice list and the two commands
 * compare by reference. The commands are assigned from outside; nothing here runs or wires them.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Solridex.InSync.Subsystems.Preferences;

namespace Solridex.InSync.Windows.Home.ViewModels
{
    /// <summary>
    /// One foot pedal button and the action chosen for it. SelectedChoice is null while no action
    /// is set; ClearOperation sets it back to null.
    /// </summary>
    public class FootPedalOperationViewModel : INotifyPropertyChanged
    {
        private string _DeviceId;
        public string DeviceId { get { return _DeviceId; } set { if (_DeviceId != value) { _DeviceId = value; OnPropertyChanged(nameof(DeviceId)); } } }

        private string _ButtonId;
        public string ButtonId { get { return _ButtonId; } set { if (_ButtonId != value) { _ButtonId = value; OnPropertyChanged(nameof(ButtonId)); } } }

        private string _Label;
        public string Label { get { return _Label; } set { if (_Label != value) { _Label = value; OnPropertyChanged(nameof(Label)); } } }

        private bool _ButtonIndicatorVisibility;
        public bool ButtonIndicatorVisibility { get { return _ButtonIndicatorVisibility; } set { if (_ButtonIndicatorVisibility != value) { _ButtonIndicatorVisibility = value; OnPropertyChanged(nameof(ButtonIndicatorVisibility)); } } }

        private ObservableCollection<FootPedalAction> _Choices;
        /// <summary>
        /// A new collection with the same items still notifies because only the reference is
        /// compared; adds and removes inside the collection are reported by ObservableCollection
        /// itself, not by this setter.
        /// </summary>
        public ObservableCollection<FootPedalAction> Choices { get { return _Choices; } set { if (!ReferenceEquals(_Choices, value)) { _Choices = value; OnPropertyChanged(nameof(Choices)); } } }

        private FootPedalAction? _SelectedChoice;
        public FootPedalAction? SelectedChoice { get { return _SelectedChoice; } set { if (_SelectedChoice != value) { _SelectedChoice = value; OnPropertyChanged(nameof(SelectedChoice)); } } }

        private ICommand _SetChanged;
        public ICommand SetChanged { get { return _SetChanged; } set { if (!ReferenceEquals(_SetChanged, value)) { _SetChanged = value; OnPropertyChanged(nameof(SetChanged)); } } }

        private ICommand _ClearOperation;
        public ICommand ClearOperation { get { return _ClearOperation; } set { if (!ReferenceEquals(_ClearOperation, value)) { _ClearOperation = value; OnPropertyChanged(nameof(ClearOperation)); } } }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers PropertyChanged is null and the null-conditional call does
            // nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
