/*
 * Holds the state of a schedule settings dialog for binding: the sort options and the chosen sort,
 * two filter lists, a hidden-appointment toggle, and apply and cancel commands. The class never
 * assigns the commands itself, so whoever creates it must set them. Every setter stores the value
 * and raises PropertyChanged with the property's name only when the new value differs, so writing
 * the same value again sends no notification. HasApplied and IsDone are plain flags that nothing
 * here sets.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Solridex.InSync.Common;
using Solridex.InSync.ViewModels;
using Solridex.WpfPatterns;

namespace Solridex.InSync.Windows.Recording.ViewModels
{
    /// <summary>
    /// Every property follows the same field-plus-setter pattern, so a new setting should copy it,
    /// including the string passed to OnPropertyChanged, which must match the property name exactly
    /// for bindings to refresh.
    /// </summary>
    public class ScheduleSettingsViewModel : INotifyPropertyChanged, ICanBeDone
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name; with no subscribers the event field is null
        /// and the call does nothing.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private ICommand _ApplyScheduleSettings;
        /// <summary>
        /// Null until assigned from outside; replacing the command raises a notification so a
        /// binding picks up the new instance.
        /// </summary>
        public ICommand ApplyScheduleSettings
        {
            get
            {
                return _ApplyScheduleSettings;
            }
            set
            {
                // ICommand is an interface, so != here compares references: assigning the same
                // command object again raises nothing.
                if (_ApplyScheduleSettings != value)
                {
                    _ApplyScheduleSettings = value;
                    OnPropertyChanged("ApplyScheduleSettings");
                }
            }
        }

        private ICommand _CancelScheduleSettings;
        public ICommand CancelScheduleSettings
        {
            get
            {
                return _CancelScheduleSettings;
            }
            set
            {
                if (_CancelScheduleSettings != value)
                {
                    _CancelScheduleSettings = value;
                    OnPropertyChanged("CancelScheduleSettings");
                }
            }
        }

        private ObservableCollection<SelectableOptionViewModel<ScheduleSort>> _ScheduleSortList;
        /// <summary>
        /// Replacing the whole collection raises ScheduleSortList; adding or removing items in the
        /// current collection is reported by ObservableCollection itself, not by this setter.
        /// </summary>
        public ObservableCollection<SelectableOptionViewModel<ScheduleSort>> ScheduleSortList
        {
            get
            {
                return _ScheduleSortList;
            }
            set
            {
                if (_ScheduleSortList != value)
                {
                    _ScheduleSortList = value;
                    OnPropertyChanged("ScheduleSortList");
                }
            }
        }

        private SelectableOptionViewModel<ScheduleSort> _SelectedScheduleSort;
        /// <summary>
        /// Kept separate from ScheduleSortList; nothing here checks that the selected option is one
        /// of the list's items, so callers must keep the two consistent.
        /// </summary>
        public SelectableOptionViewModel<ScheduleSort> SelectedScheduleSort
        {
            get
            {
                return _SelectedScheduleSort;
            }
            set
            {
                // Uses the != operator of the option type, so whether an equal but distinct option
                // counts as a change depends on that type.
                if (_SelectedScheduleSort != value)
                {
                    _SelectedScheduleSort = value;
                    OnPropertyChanged("SelectedScheduleSort");
                }
            }
        }

        private ObservableCollection<SelectableOptionViewModel<DictationStatusTypes>> _DictationStatusTypeFilters;
        public ObservableCollection<SelectableOptionViewModel<DictationStatusTypes>> DictationStatusTypeFilters
        {
            get
            {
                return _DictationStatusTypeFilters;
            }
            set
            {
                if (_DictationStatusTypeFilters != value)
                {
                    _DictationStatusTypeFilters = value;
                    OnPropertyChanged("DictationStatusTypeFilters");
                }
            }
        }

        private ObservableCollection<SelectableOptionViewModel<ScheduleResourceViewModel>> _ScheduleResourceFilters;
        public ObservableCollection<SelectableOptionViewModel<ScheduleResourceViewModel>> ScheduleResourceFilters
        {
            get
            {
                return _ScheduleResourceFilters;
            }
            set
            {
                if (_ScheduleResourceFilters != value)
                {
                    _ScheduleResourceFilters = value;
                    OnPropertyChanged("ScheduleResourceFilters");
                }
            }
        }

        private bool _ShowHiddenAppointments;
        /// <summary>
        /// A bool compares by value: setting true when it is already true raises nothing, so a
        /// binding that writes the same value back causes no extra notification.
        /// </summary>
        public bool ShowHiddenAppointments
        {
            get
            {
                return _ShowHiddenAppointments;
            }
            set
            {
                if (_ShowHiddenAppointments != value)
                {
                    _ShowHiddenAppointments = value;
                    OnPropertyChanged("ShowHiddenAppointments");
                }
            }
        }

        private bool _HasApplied;
        /// <summary>
        /// Starts false; only outside code changes it, and each flip between false and true is
        /// reported once.
        /// </summary>
        public bool HasApplied
        {
            get
            {
                return _HasApplied;
            }
            set
            {
                if (_HasApplied != value)
                {
                    _HasApplied = value;
                    OnPropertyChanged("HasApplied");
                }
            }
        }

        private bool _IsDone;
        /// <summary>
        /// Starts false like HasApplied; anything watching IsDone sees one PropertyChanged per
        /// flip.
        /// </summary>
        public bool IsDone
        {
            get
            {
                return _IsDone;
            }
            set
            {
                if (_IsDone != value)
                {
                    _IsDone = value;
                    OnPropertyChanged("IsDone");
                }
            }
        }
    }
}
