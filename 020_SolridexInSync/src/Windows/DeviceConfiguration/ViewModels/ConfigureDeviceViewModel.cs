/*
 * Holds the editing state for configuring a device: the original and working device, a chosen
 * folder, the user sessions with the current one, and the configuration option for the chosen
 * folder under the current session's client. Changing CurrentSession or SelectedFolder recomputes
 * SelectedFolderOption. The option is found by client id among the folder's options, or created on
 * demand together with any missing options on the folder's ancestors. Created options are added to
 * the folders' ConfigurationOptions collections, so merely selecting a folder can add entries to
 * that folder and its ancestors.
 */
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Solridex.InSync.Windows.DeviceConfiguration.ViewModels
{
    public class ConfigureDeviceViewModel : INotifyPropertyChanged
    {
        #region "Constructors"

        public ConfigureDeviceViewModel(CacheManagementSubsystem cache)
        {
            this.cache = cache;

            UserSessions = new ObservableCollection<UserSessionViewModel>();
        }

        #endregion

        #region "INotifyPropertyChanged Implementation"

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

            // Runs after subscribers are notified, so handlers for CurrentSession or
            // SelectedFolder still see the old SelectedFolderOption. The resulting
            // SelectedFolderOption change raises its own notification but triggers no further
            // update.
            if (propertyName == "CurrentSession")
            {
                UpdateSelectedFolderOption();
            }
            else if (propertyName == "SelectedFolder")
            {
                UpdateSelectedFolderOption();
            }
        }

        #endregion

        #region "Methods"

        private void UpdateSelectedFolderOption()
        {
            ClientViewModel? client = CurrentSession?.User?.Client;
            // Without a session, user, client or folder there is nothing to configure, so the
            // option is cleared.
            if (client == null || SelectedFolder == null)
            {
                SelectedFolderOption = null;
                return;
            }

            // Options are matched to the client by Id rather than by instance; if several share
            // the Id, the first one wins.
            DeviceFolderConfigurationOptionViewModel? option =
                SelectedFolder.ConfigurationOptions.Where(i => i.Client.Id == client.Id).FirstOrDefault();
            if (option == null) option = CreateConfigurationOption(client, SelectedFolder);

            SelectedFolderOption = option;
        }

        /// <summary>
        /// Example: folder C sits under B, which sits under A, and none has an option for client 7.
        /// The call for C recurses to B, and B recurses to A. A's option gets no Parent and is
        /// added to A; B's option gets A's as its Parent; C's option gets B's. Recursion stops at
        /// the first ancestor that already has an option for the client, or at a folder with no
        /// Parent.
        /// </summary>
        static DeviceFolderConfigurationOptionViewModel CreateConfigurationOption(ClientViewModel client, DeviceFolderViewModel folder)
        {
            DeviceFolderConfigurationOptionViewModel option = new()
            {
                Client = client
            };

            DeviceFolderViewModel? parent = folder.Parent;
            if (parent != null)
            {
                option.Parent = parent.ConfigurationOptions.Where(i => i.Client.Id == client.Id).FirstOrDefault();
                if (option.Parent == null) option.Parent = CreateConfigurationOption(client, parent);
            }

            // Added only after the parent chain is resolved, so whenever the folder has a parent,
            // the new option already points to that parent's option for the same client.
            folder.ConfigurationOptions.Add(option);
            return option;
        }

        #endregion

        #region "Properties"

        public CacheManagementSubsystem cache;

        private DeviceViewModel? _OriginalDevice;
        public DeviceViewModel? OriginalDevice
        {
            get { return _OriginalDevice; }
            set
            {
                if (_OriginalDevice != value)
                {
                    _OriginalDevice = value;
                    OnPropertyChanged("OriginalDevice");
                }
            }
        }

        private DeviceViewModel? _Device;
        public DeviceViewModel? Device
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

        private DeviceFolderViewModel? _SelectedFolder;
        public DeviceFolderViewModel? SelectedFolder
        {
            get { return _SelectedFolder; }
            set
            {
                if (_SelectedFolder != value)
                {
                    _SelectedFolder = value;
                    OnPropertyChanged("SelectedFolder");
                }
            }
        }

        private DeviceFolderConfigurationOptionViewModel? _SelectedFolderOption;
        public DeviceFolderConfigurationOptionViewModel? SelectedFolderOption
        {
            get { return _SelectedFolderOption; }
            set
            {
                if (_SelectedFolderOption != value)
                {
                    _SelectedFolderOption = value;
                    OnPropertyChanged("SelectedFolderOption");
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

        private UserSessionViewModel? _CurrentSession;
        public UserSessionViewModel? CurrentSession
        {
            get { return _CurrentSession; }
            set
            {
                if (_CurrentSession != value)
                {
                    _CurrentSession = value;
                    OnPropertyChanged("CurrentSession");
                }
            }
        }

        #endregion
    }
}
