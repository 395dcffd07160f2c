/*
 * A view model for the device-detected windows that reduces the user's button choice to a single
 * string. Each of the five commands is a SelectionCommand that writes its fixed word into
 * SelectedResult. Setting a new value raises PropertyChanged and then SelectionChanged, so whoever
 * owns the window learns which choice was made. Device carries the detected device for display and
 * only raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Windows.DeviceDetection.ViewModels
{
    public class DeviceDetectedViewModel: INotifyPropertyChanged
    {
        #region Fields

        string _SelectedResult;
        DeviceViewModel _Device;
        ICommand _Configure;
        ICommand _Ignore;
        ICommand _Cancel;
        ICommand _Open;
        ICommand _Download;

        #endregion

        #region Constructor

        /// <summary>
        /// Each command is paired with the word it will store, e.g. executing Ignore sets
        /// SelectedResult to "Ignore".
        /// </summary>
        public DeviceDetectedViewModel()
        {
            Download = new SelectionCommand(this, "Download");
            Configure = new SelectionCommand(this, "Configure");
            Ignore = new SelectionCommand(this, "Ignore");
            Cancel = new SelectionCommand(this, "Cancel");
            Open = new SelectionCommand(this, "Open");
        }

        #endregion

        #region Events/Notifications

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// PropertyChanged is raised before SelectionChanged, so bound controls update before
        /// selection listeners run; copying the delegate to a local means a handler removed between
        /// the null check and the call cannot cause a null invocation.
        /// </summary>
        void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }

            if (propertyName == "SelectedResult")
            {
                OnSelectionChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised only through the SelectedResult setter, so it fires once per actual change of
        /// choice.
        /// </summary>
        public event EventHandler SelectionChanged;

        protected void OnSelectionChanged(EventArgs e)
        {
            var handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Selected Result
        /// </summary>
        public string SelectedResult
        {
            get { return _SelectedResult; }
            set
            {
                // Strings compare by value, so executing Configure twice in a row raises the
                // events only the first time.
                if (_SelectedResult != value)
                {
                    _SelectedResult = value;
                    OnPropertyChanged("SelectedResult");
                }
            }
        }

        /// <summary>
        /// Device
        /// </summary>
        public DeviceViewModel Device
        {
            get { return _Device; }
            set
            {
                if (_Device != value)
                {
                    _Device = value;
                    OnPropertyChanged("Device");
                }
            }
        }

        /// <summary>
        /// Configure
        /// </summary>
        public ICommand Configure
        {
            get { return _Configure; }
            set
            {
                if (_Configure != value)
                {
                    _Configure = value;
                    OnPropertyChanged("Configure");
                }
            }
        }

        /// <summary>
        /// Ignore
        /// </summary>
        public ICommand Ignore
        {
            get { return _Ignore; }
            set
            {
                if (_Ignore != value)
                {
                    _Ignore = value;
                    OnPropertyChanged("Ignore");
                }
            }
        }

        /// <summary>
        /// Cancel
        /// </summary>
        public ICommand Cancel
        {
            get { return _Cancel; }
            set
            {
                if (_Cancel != value)
                {
                    _Cancel = value;
                    OnPropertyChanged("Cancel");
                }
            }
        }

        /// <summary>
        /// Open
        /// </summary>
        public ICommand Open
        {
            get { return _Open; }
            set
            {
                if (_Open != value)
                {
                    _Open = value;
                    OnPropertyChanged("Open");
                }
            }
        }

        /// <summary>
        /// Download
        /// </summary>
        public ICommand Download
        {
            get { return _Download; }
            set
            {
                if (_Download != value)
                {
                    _Download = value;
                    OnPropertyChanged("Download");
                }
            }
        }

        #endregion

        /// <summary>
        /// A command that carries one fixed word and stores it in its view model's SelectedResult
        /// when executed.
        /// </summary>
        class SelectionCommand : ICommand 
        {
            #region ICommand Impl

            public SelectionCommand(DeviceDetectedViewModel viewModel, string selectionValue)
            {
                this.viewModel = viewModel;
                this.selectionValue = selectionValue;
            }

            /// <summary>
            /// Always executable, so bound buttons are never disabled by this command.
            /// </summary>
            public bool CanExecute(object parameter)
            {
                return true;
            }

            /// <summary>
            /// Subscriptions are passed to CommandManager.RequerySuggested; since CanExecute is
            /// constant, a requery never changes a button's state.
            /// </summary>
            public event EventHandler CanExecuteChanged
            {
                add { CommandManager.RequerySuggested += value; }
                remove { CommandManager.RequerySuggested -= value; }
            }

            /// <summary>
            /// The command parameter is ignored; only the word given at construction is used.
            /// </summary>
            public void Execute(object parameter)
            {
                viewModel.SelectedResult = selectionValue;
            }

            #endregion
            DeviceDetectedViewModel viewModel;
            string selectionValue;
        }
    }
}
