using System;
using System.Windows.Input;

namespace Solridex.InSync.Windows.DeviceDictation.ViewModels
{
    /// <summary>
    /// This class is used to display messages concerning download dictation
    /// </summary>
    public abstract class DownloadDictationPromptViewModel : System.ComponentModel.INotifyPropertyChanged, WpfPatterns.ICanBeDone
    {
        /// <summary>
        /// Gets or sets the DownloadProgressViewModel
        /// </summary>
        public DownloadProgressViewModel DownloadProgress
        {
            get { return this._DownloadProgress; }

            set
            {
                // Notifies only when the assigned value compares unequal to the current one, so
                // reassigning the same value raises nothing.
                if (this._DownloadProgress != value)
                {
                    this._DownloadProgress = value;
                    OnPropertyChanged("DownloadProgress");
                }
            }
        }
        private DownloadProgressViewModel _DownloadProgress;

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Names passed here must match the public property names exactly, because XAML bindings
        /// such as ApplyAll, UseDefaultValue, UseSpecificValue, Apply and Cancel look them up by
        /// string.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Observable properties

        /// <summary>
        /// Gets or sets the indication if apply should apply to all
        /// </summary>
        public System.Nullable<bool> ApplyAll
        {
            get { return this._ApplyAll; }

            set
            {
                // Nullable comparison keeps null and false distinct, so going from null to false
                // counts as a change and notifies. Null is the initial value, which the Apply to
                // all CheckBox shows as indeterminate.
                if (this._ApplyAll != value)
                {
                    this._ApplyAll = value;
                    OnPropertyChanged("ApplyAll");
                }
            }
        }
        private System.Nullable<bool> _ApplyAll;

        /// <summary>
        /// Gets or sets the indication if the default value is used.
        /// </summary>
        public System.Nullable<bool> UseDefaultValue
        {
            get { return this._UseDefaultValue; }

            set
            {
                // UseDefaultValue and UseSpecificValue are bound to two RadioButtons in the same
                // panel. Checking one unchecks the other, so a change normally writes both. Both
                // start null, leaving neither button checked.
                if (this._UseDefaultValue != value)
                {
                    this._UseDefaultValue = value;
                    OnPropertyChanged("UseDefaultValue");
                }
            }
        }
        private System.Nullable<bool> _UseDefaultValue;

        /// <summary>
        /// Gets or sets the indication if the specific value is used
        /// </summary>
        public System.Nullable<bool> UseSpecificValue
        {
            get { return this._UseSpecificValue; }

            set
            {
                if (this._UseSpecificValue != value)
                {
                    this._UseSpecificValue = value;
                    OnPropertyChanged("UseSpecificValue");
                }
            }
        }
        private System.Nullable<bool> _UseSpecificValue;

        /// <summary>
        /// Get or sets the indication if the apply button has been activated
        /// </summary>
        public bool IsApplied
        {
            get { return this._IsApplied; }

            set
            {
                if (this._IsApplied != value)
                {
                    this._IsApplied = value;
                    OnPropertyChanged("IsApplied");
                }
            }
        }
        private bool _IsApplied;

        /// <summary>
        /// Gets or sets the indication if the prompt is done
        /// </summary>
        public bool IsDone
        {
            get { return this._IsDone; }

            set
            {
                if (this._IsDone != value)
                {
                    this._IsDone = value;
                    OnPropertyChanged("IsDone");
                }
            }
        }
        private bool _IsDone;

        public System.Nullable<bool> CanApply
        {
            get { return this._CanApply; }

            set
            {
                if (this._CanApply != value)
                {
                    this._CanApply = value;
                    OnPropertyChanged("CanApply");
                }
            }
        }
        private System.Nullable<bool> _CanApply;

        #endregion

        /// <summary>
        /// Executed by the OK button and also by the double-click handlers of the user and location
        /// lists.
        /// </summary>
        public ICommand Apply
        {
            get { return this._Apply; }

            set
            {
                // Commands can be assigned after the window is shown. The notification lets the
                // bound OK button pick up the new command and its CanExecute state.
                if (this._Apply != value)
                {
                    this._Apply = value;
                    OnPropertyChanged("Apply");
                }
            }
        }
        private ICommand _Apply;

        /// <summary>
        /// Gets or sets the cancel command
        /// </summary>
        public ICommand Cancel
        {
            get { return this._Cancel; }

            set
            {
                if (this._Cancel != value)
                {
                    this._Cancel = value;
                    OnPropertyChanged("Cancel");
                }
            }
        }
        private ICommand _Cancel;

        /// <summary>
        /// Gets or sets the add user command
        /// </summary>
        public ICommand AddUser
        {
            get { return this._AddUser; }

            set
            {
                if (this._AddUser != value)
                {
                    this._AddUser = value;
                    OnPropertyChanged("AddUser");
                }
            }
        }
        private ICommand _AddUser;
    }
}
