/*
 * Groups a client, user, location, document type, a stat flag and a parent option of the same type
 * into a bindable object that raises PropertyChanged only when a value changes. IsStat starts as
 * false rather than null. CheckIfConfigured derives HasConfiguration from four of these values,
 * and Clone makes a shallow copy.
 */
using System;
using System.ComponentModel;

namespace Solridex.InSync.ViewModels
{
    public class DeviceFolderConfigurationOptionViewModel : INotifyPropertyChanged
    {
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (null != propertyChanged)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Properties
        public DeviceFolderConfigurationOptionViewModel()
        {
            // IsStat begins as false, not null; CheckIfConfigured treats only false as unset, so a
            // null IsStat would count as configured.
            IsStat = false;
        }

        private bool _HasConfiguration;
        public bool HasConfiguration
        {
            get { return _HasConfiguration; }
            set
            {
                if (_HasConfiguration != value)
                {
                    _HasConfiguration = value;
                    OnPropertyChanged("HasConfiguration");
                }
            }
        }

        /// <summary>
        /// Points to another option of the same type, so options can be chained; it plays no part
        /// in CheckIfConfigured.
        /// </summary>
        private DeviceFolderConfigurationOptionViewModel _Parent;
        public DeviceFolderConfigurationOptionViewModel Parent
        {
            get
            {
                return _Parent;
            }
            set
            {
                if (_Parent != value)
                {
                    _Parent = value;
                    OnPropertyChanged("Parent");
                }
            }
        }
        private ClientViewModel _Client;
        public ClientViewModel Client
        {
            get
            {
                return _Client;
            }
            set
            {
                if (_Client != value)
                {
                    _Client = value;
                    OnPropertyChanged("Client");
                }
            }
        }
        private UserViewModel _User;
        public UserViewModel User
        {
            get
            {
                return _User;
            }
            set
            {
                if (_User != value)
                {
                    _User = value;
                    OnPropertyChanged("User");
                }
            }
        }
        private LocationViewModel _Location;
        public LocationViewModel Location
        {
            get
            {
                return _Location;
            }
            set
            {
                if (_Location != value)
                {
                    _Location = value;
                    OnPropertyChanged("Location");
                }
            }
        }
        private DocumentTypeViewModel _DocumentType;
        public DocumentTypeViewModel DocumentType
        {
            get
            {
                return _DocumentType;
            }
            set
            {
                if (_DocumentType != value)
                {
                    _DocumentType = value;
                    OnPropertyChanged("DocumentType");
                }
            }
        }
        private Boolean? _IsStat;
        public Boolean? IsStat
        {
            get
            {
                return _IsStat;
            }
            set
            {
                if (_IsStat != value)
                {
                    _IsStat = value;
                    OnPropertyChanged("IsStat");
                }
            }
        }
        #endregion

        #region Methods
        private void CheckIfConfigured()
        {
            // HasConfiguration becomes true when User, DocumentType or Location is set, or when
            // IsStat is anything but false; Client and Parent are not checked. For example, with
            // all three null and IsStat false the result is false, and with IsStat null or true it
            // is true. The setter notifies only if the result differs.
            HasConfiguration = !(null == User && null == DocumentType && null == Location && false == IsStat);
        }
        internal DeviceFolderConfigurationOptionViewModel Clone()
        {
            // MemberwiseClone copies fields shallowly, so the copy shares the Client, User,
            // Location, DocumentType and Parent objects. The event field is copied too, so
            // handlers attached to the original also receive the copy's notifications.
            return (DeviceFolderConfigurationOptionViewModel)MemberwiseClone();
        }
        #endregion
    }
}
