/*
 * Holds the workstation settings the Home window binds to, and raises PropertyChanged from each
 * setter only when the new value differs from the stored one. The constructor builds a
 * RemoveDictations command whose availability is a flow over the CanRemoveDictations property,
 * read through a Source that publishes this instance. It then assigns the starting values and
 * clears HasChanged. Only after that does it fill the source, so flows built on it first see a
 * fully initialised object. The actual dictation deletion is handed to the sink.
 */
using System;
using System.ComponentModel;
using Solridex.DataFlow;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;

namespace Solridex.InSync.Windows.Home.ViewModels
{
    public class WorkstationSettingsViewModel : INotifyPropertyChanged, IViewModelHasChanged
    {
        private IWorkstationSettingsSink sink;
        /// <summary>
        /// Publishes this view model to flows such as the command's availability; subscribers
        /// receive the instance only when Fill is called at the end of the constructor.
        /// </summary>
        private Source<WorkstationSettingsViewModel> selfSource = new Source<WorkstationSettingsViewModel>();
        private bool? _RunOnStartup = null;
        private bool _ShowHomeWindowOnStartup;
        private bool? _NoPromptToConfigureWhenConnected = null;
        private int? _RetainDays = null;
        private int? _RetainLogDays = null;
        private int? _UploadLimit = null;
        private bool _HasChanged = false;
        private System.Windows.Input.ICommand _RemoveDictations = null;
        private bool? _CanRemoveDictations = null;
        private bool? _HideAvailableUpgrades = null;

        public WorkstationSettingsViewModel(IWorkstationSettingsSink sink)
        {
            this.sink = sink;
            Source<WorkstationSettingsViewModel> source = this.selfSource;
            // The property is named by string here, and the string matches the name the
            // CanRemoveDictations setter passes to OnPropertyChanged; true is passed as the third
            // argument.
            IFlow<bool> canRemoveDictations = source.PropertyHasValue("CanRemoveDictations", i => i.CanRemoveDictations, true);
            // The command does no deletion itself; it awaits the sink's OnDeleteDictationsAsync,
            // and whether it can run comes from the flow built above.
            this.RemoveDictations = AsyncCommand.Create(canRemoveDictations, async i =>
            {
                await this.sink.OnDeleteDictationsAsync();
            });

            //Set Val. This must be done after intializing the
            //source object.
            this.RunOnStartup = false;
            // The backing field is a plain bool that already starts false, so this assignment
            // raises no notification, unlike the nullable settings around it, which all start at
            // null.
            this.ShowHomeWindowOnStartup = false;
            this.NoPromptToConfigureWhenConnected = true;
            this.RetainDays = 0;
            this.RetainLogDays = 0;
            this.UploadLimit = 0;
            this.HideAvailableUpgrades = false;

            //By default, HasChanged is false.
            this.HasChanged = false;

            // Goes from null to true, raising its change before the source is filled.
            this.CanRemoveDictations = true;

            //Now fill the source object telling all subscribes
            //that the object is ready for consumption.
            source.Fill(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only raises the event; no setter here touches HasChanged, so marking the settings as
        /// changed is left to whoever handles the notifications.
        /// </summary>
        void OnPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler changed = PropertyChanged;

            // Notify data bound properties that there is a change in property.
            if (changed != null)
                changed(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool? RunOnStartup
        {
            get { return _RunOnStartup; }
            set
            {
                // Lifted nullable comparison treats null and false as different, so the first
                // assignment from the constructor always notifies, while setting the same value
                // twice notifies once.
                if (_RunOnStartup != value)
                {
                    _RunOnStartup = value;
                    OnPropertyChanged("RunOnStartup");
                }
            }
        }
        public bool ShowHomeWindowOnStartup
        {
            get { return _ShowHomeWindowOnStartup; }
            set
            {
                if (_ShowHomeWindowOnStartup != value)
                {
                    _ShowHomeWindowOnStartup = value;
                    OnPropertyChanged("ShowHomeWindowOnStartup");
                }
            }
        }
        public bool? NoPromptToConfigureWhenConnected
        {
            get { return _NoPromptToConfigureWhenConnected; }
            set
            {
                if (_NoPromptToConfigureWhenConnected != value)
                {
                    _NoPromptToConfigureWhenConnected = value;
                    OnPropertyChanged("NoPromptToConfigureWhenConnected");
                }
            }
        }
        public int? RetainDays
        {
            get { return _RetainDays; }
            set
            {
                // Example: RetainDays going from null to 0 raises "RetainDays"; setting 0 again
                // compares equal and is skipped.
                if (_RetainDays != value)
                {
                    _RetainDays = value;
                    OnPropertyChanged("RetainDays");
                }
            }
        }
        public int? RetainLogDays
        {
            get { return _RetainLogDays; }
            set
            {
                if (_RetainLogDays != value)
                {
                    _RetainLogDays = value;
                    OnPropertyChanged("RetainLogDays");
                }
            }
        }
        public int? UploadLimit
        {
            get { return _UploadLimit; }
            set
            {
                if (_UploadLimit != value)
                {
                    _UploadLimit = value;
                    OnPropertyChanged("UploadLimit");
                }
            }
        }
        /// <summary>
        /// The constructor resets this to false after assigning the defaults, so those initial
        /// assignments do not leave the settings marked as changed.
        /// </summary>
        public bool HasChanged
        {
            get { return _HasChanged; }
            set
            {
                if (_HasChanged != value)
                {
                    _HasChanged = value;
                    OnPropertyChanged("HasChanged");
                }
            }
        }
        public System.Windows.Input.ICommand RemoveDictations
        {
            get { return _RemoveDictations; }
            set
            {
                if (_RemoveDictations != value)
                {
                    _RemoveDictations = value;
                    OnPropertyChanged("RemoveDictations");
                }
            }
        }
        public bool? CanRemoveDictations
        {
            get { return _CanRemoveDictations; }
            set
            {
                if (_CanRemoveDictations != value)
                {
                    _CanRemoveDictations = value;
                    OnPropertyChanged("CanRemoveDictations");
                }
            }
        }
        public bool? HideAvailableUpgrades
        {
            get { return _HideAvailableUpgrades; }
            set
            {
                if (_HideAvailableUpgrades != value)
                {
                    _HideAvailableUpgrades = value;
                    OnPropertyChanged("HideAvailableUpgrades");
                }
            }
        }
    }
}
