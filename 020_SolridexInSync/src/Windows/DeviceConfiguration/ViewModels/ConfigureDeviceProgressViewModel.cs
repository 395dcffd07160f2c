/*
 * Holds the state shown while a device configuration is applied: the server folders and their
 * options, user sessions, a caption, and flags for finished and failed. OnFailure and OnRetry set
 * and clear IsBroken. Setting IsFinished to true raises the Finished event after the usual
 * PropertyChanged notification. The RetryApply command raises the Retry delegate so whoever
 * handles it can restart the apply. Every property setter raises PropertyChanged only when the new
 * value differs from the stored one.
 */
using Solridex.InSync.Sinks;
using Solridex.InSync.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace Solridex.InSync.Windows.DeviceConfiguration.ViewModels
{
    /// <summary>
    /// ViewModel used by the frmConfigureDeviceProgress.  
    /// </summary>
    public class ConfigureDeviceProgressViewModel : INotifyPropertyChanged
    {
        #region "Constructors"

        /// <summary>
        /// The retry command keeps a reference back to this instance. IsFinished is already false
        /// by default, so the assignment below changes nothing and raises no events.
        /// </summary>
        public ConfigureDeviceProgressViewModel(ISelectDeviceConfigurationSink sink)
        {
            this.sink = sink;

            RetryApply = new RetryCommand(this);

            ServerFolders = new ObservableCollection<DeviceFolderViewModel>();
            ServerFolderOptions = new ObservableCollection<DeviceFolderConfigurationOptionViewModel>();

            IsFinished = false;
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Marks the apply as failed; IsFinished is left as it was.
        /// </summary>
        public void OnFailure()
        {
            IsBroken = true;
        }

        /// <summary>
        /// Only clears the failure flag. It does not raise Retry, which comes from the RetryApply
        /// command through the protected overload.
        /// </summary>
        public void OnRetry()
        {
            IsBroken = false;
        }

        /// <summary>
        /// Called by RetryCommand.Execute; does nothing when no handler is attached.
        /// </summary>
        protected void OnRetry(EventArgs e)
        {
            Retry?.Invoke(this, e);
        }

        #endregion

        #region "Event Handlers"

        /// <summary>
        /// Declared as a public delegate field rather than an event, so code outside the class can
        /// assign or invoke it directly as well as add handlers.
        /// </summary>
        public System.EventHandler? Retry;

        #endregion

        #region "Events"

        public event System.EventHandler? Finished;

        private void OnFinished()
        {
            Finished?.Invoke(this, System.EventArgs.Empty);
        }

        #endregion

        #region "INotifyPropertyChanged Implementation"

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;


        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

            // Finished fires on each change of IsFinished from false to true. Setting true again
            // raises nothing because the setter skips equal values, and setting it back to false
            // never raises Finished.
            if (propertyName == "IsFinished" && IsFinished) OnFinished();
        }

        #endregion

        #region "Properties"

        ISelectDeviceConfigurationSink sink;

        private ConfigureDeviceViewModel? _ConfigureDeviceViewModel;
        public ConfigureDeviceViewModel? ConfigureDeviceViewModel
        {
            get { return _ConfigureDeviceViewModel; }
            set
            {
                // Compared by reference; assigning the same instance again raises no notification.
                if (_ConfigureDeviceViewModel != value)
                {
                    _ConfigureDeviceViewModel = value;
                    OnPropertyChanged("ConfigureDeviceViewModel");
                }
            }
        }

        private ObservableCollection<DeviceFolderViewModel> _ServerFolders;
        public ObservableCollection<DeviceFolderViewModel> ServerFolders
        {
            get { return _ServerFolders; }
            set
            {
                // Replacing the whole collection raises ServerFolders; adding or removing items is
                // reported by the ObservableCollection's own events instead.
                if (_ServerFolders != value)
                {
                    _ServerFolders = value;
                    OnPropertyChanged("ServerFolders");
                }
            }
        }

        private ObservableCollection<DeviceFolderConfigurationOptionViewModel> _ServerFolderOptions;
        public ObservableCollection<DeviceFolderConfigurationOptionViewModel> ServerFolderOptions
        {
            get { return _ServerFolderOptions; }
            set
            {
                if (_ServerFolderOptions != value)
                {
                    _ServerFolderOptions = value;
                    OnPropertyChanged("ServerFolderOptions");
                }
            }
        }

        private Boolean _IsFinished;
        public Boolean IsFinished
        {
            get { return _IsFinished; }
            set
            {
                if (_IsFinished != value)
                {
                    _IsFinished = value;
                    OnPropertyChanged("IsFinished");
                }
            }

        }

        private Boolean _IsBroken;
        /// <summary>
        /// IsBroken property used to disable the spinner graphic
        /// </summary>
        public Boolean IsBroken
        {
            get { return _IsBroken; }
            set
            {
                if (_IsBroken != value)
                {
                    _IsBroken = value;
                    OnPropertyChanged("IsBroken");
                }
            }
        }

        private String _Caption;
        public String Caption
        {
            get { return _Caption; }
            set
            {
                if (_Caption != value)
                {
                    _Caption = value;
                    OnPropertyChanged("Caption");
                }
            }
        }

        private ObservableCollection<UserSessionViewModel> _UserSessions;
        public ObservableCollection<UserSessionViewModel> UserSessions
        {
            get { return _UserSessions; }
            set
            {
                if (_UserSessions != value)
                {
                    _UserSessions = value;
                    OnPropertyChanged("UserSessions");
                }
            }
        }


        ICommand _RetryApply;
        public ICommand RetryApply
        {
            get { return _RetryApply; }
            set
            {
                if (_RetryApply != value)
                {
                    _RetryApply = value;
                    OnPropertyChanged("RetryApply");
                }
            }
        }

        #endregion

        /// <summary>
        /// Command used for retrying an apply to device scenario.
        /// </summary>
        private class RetryCommand : ICommand
        {
            private ConfigureDeviceProgressViewModel viewModel;

            public RetryCommand(ConfigureDeviceProgressViewModel viewModel)
            {
                this.viewModel = viewModel;
            }

            /// <summary>
            /// Returns true unconditionally, so whether the command is enabled never depends on
            /// IsBroken.
            /// </summary>
            public bool CanExecute(object? parameter)
            {
                return true;
            }

            public event EventHandler? CanExecuteChanged;

            /// <summary>
            /// Used to invoke the changed event, to force the commandmanager to re-evaluate the command.
            /// </summary>
            public void OnCanExecuteChanged()
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }

            public void Execute(object? parameter)
            {
                // Raises the outer view model's Retry delegate. It does not call the public
                // OnRetry, so IsBroken stays set until something else clears it.
                viewModel.OnRetry(EventArgs.Empty);
            }
        }
    }
}
