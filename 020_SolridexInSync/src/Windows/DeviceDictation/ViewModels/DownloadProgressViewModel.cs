/*
 * View model that steps through a queue of device dictations and keeps the document types,
 * locations and users offered for the current user and client in step with the selection. Setting
 * CurrentDictation, CurrentClient or CurrentUser goes through OnPropertyChanged, which raises the
 * event and then cascades. A new dictation gets its change handler moved onto it and its client
 * copied into CurrentClient, and a client or user change rebuilds the three available lists. First
 * and Next move an index into DictationsQueue, and CurrentIndexChanged turns that index into a
 * dictation, or into null when it falls outside the queue. The other properties hold device,
 * default and session values and only raise notifications.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.ViewModels;

#endregion Using Directives

namespace Solridex.InSync.Windows.DeviceDictation.ViewModels
{
    public class DownloadProgressViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set from the constructor argument.
        /// </summary>
        public CacheManagementSubsystem cacheManagementSubsystem;

        /// <summary>
        /// Null until First or Next runs. Next can push it past the end of the queue, which leaves
        /// CurrentDictation null.
        /// </summary>
        private int? currentIndex;
        private DeviceViewModel _OriginalDevice;
        private DeviceViewModel _Device;
        /// <summary>
        /// The dictation that was current before the last change. The CurrentDictation setter
        /// records it so OnPropertyChanged can detach the handler from it.
        /// </summary>
        private DeviceDictationViewModel _lastCurrentDictation;
        private DeviceDictationViewModel _CurrentDictation;
        private ClientViewModel _CurrentClient;
        private ObservableCollection<DeviceDictationViewModel> _DictationsQueue;
        private ObservableCollection<UserViewModel> _AvailableUsers;
        private ObservableCollection<LocationViewModel> _AvailableLocations;
        private ObservableCollection<DocumentTypeViewModel> _AvailableDocumentTypes;
        private Uri _SelectedClientId;  
        private ObservableCollection<UserSessionViewModel> _UserSessions;
        private ClientViewModel _DefaultClient;
        private LocationViewModel _DefaultLocation;
        private UserViewModel _DefaultUser;
        private DocumentTypeViewModel _DefaultDocumentType;
        private DefaultDictationDownloadAction? _DefaultDictationDownloadAction;
        private UserSessionViewModel _CurrentUser;
        private bool? _HasInactiveClient;

        public DownloadProgressViewModel(CacheManagementSubsystem cache)
        {
            cacheManagementSubsystem = cache;
            // The collections are created here through their setters, so UpdateAvailableLists can
            // clear and fill them without null checks. No one can be subscribed yet, so these
            // notifications reach no listener.
            HasInactiveClient = false;
            DefaultDictationDownloadAction = null;
            UserSessions = new ObservableCollection<UserSessionViewModel>();
            AvailableLocations = new ObservableCollection<LocationViewModel>();
            AvailableUsers = new ObservableCollection<UserViewModel>();
            AvailableDocumentTypes = new ObservableCollection<DocumentTypeViewModel>();
            DictationsQueue = new ObservableCollection<DeviceDictationViewModel>();
        }

        /// <summary>
        /// Keeps CurrentClient in step when the client is changed on the dictation itself. Setting
        /// CurrentClient then rebuilds the available lists through OnPropertyChanged.
        /// </summary>
        private void CurrentDictation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Client")
                CurrentClient = CurrentDictation.Client;
        }

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Listeners are notified before the cascades below run. A dictation change therefore
        /// raises "CurrentDictation" and then, from the nested CurrentClient set, "CurrentClient".
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
            if (propertyName == "CurrentUser")
            {
                UpdateAvailableLists();
            }
            if (propertyName == "CurrentDictation")
            {
                if (_lastCurrentDictation != null)
                {
                    // Without this, an earlier dictation would keep pushing its client into
                    // CurrentClient, and handlers would pile up as the queue is walked.
                    _lastCurrentDictation.PropertyChanged -= CurrentDictation_PropertyChanged;
                }
                if (CurrentDictation != null)
                {
                    CurrentDictation.PropertyChanged += CurrentDictation_PropertyChanged;
                    // The CurrentClient setter does nothing when the new dictation has the same
                    // client instance. In that case the lists are not rebuilt.
                    CurrentClient = CurrentDictation.Client;
                }
                else
                    CurrentClient = null;
            }

            if (propertyName == "CurrentClient")
            {
                UpdateAvailableLists();
            }
        }

        /// <summary>
        /// All three lists are cleared first, so they stay empty when there is no current user, no
        /// current client, or a client whose Id is null. Each of the user's lists is filtered to
        /// the current client, and an item is skipped when one with the same Id is already present.
        /// For example, a user with two document types for client X sharing one Id and one for
        /// client Y, with X current, ends with one entry.
        /// </summary>
        private void UpdateAvailableLists()
        {
            AvailableDocumentTypes.Clear();
            AvailableLocations.Clear();
            AvailableUsers.Clear();
            if (CurrentUser != null)
            {
                var user = CurrentUser.User;
                // Adds the current user's session to UserSessions only if no session with the same
                // User.Id is there yet. Sessions are never removed here.
                if (UserSessions.Where(i => i.User.Id == user.Id).Count() < 1)
                {
                    UserSessions.Add(CurrentUser);
                }
                if (CurrentClient != null && CurrentClient.Id != null)
                {
                    var clientId = CurrentClient.Id;
                    foreach (var item in user.AvailableDocumentTypes.Where(i => i.Client.Id != null && i.Client.Id == clientId))
                    {
                        if (AvailableDocumentTypes.Where(i => i.Id == item.Id).Count() < 1)
                        {
                            AvailableDocumentTypes.Add(item);
                        }
                    }
                    foreach (var item in user.AvailableLocations.Where(i => i.Client.Id != null && i.Client.Id == clientId))
                    {
                        if (AvailableLocations.Where(i => i.Id == item.Id).Count() < 1)
                        {
                            AvailableLocations.Add(item);
                        }
                    }
                    foreach (var item in user.AvailableUsers.Where(i => i.Client.Id != null && i.Client.Id == clientId))
                    {
                        if (AvailableUsers.Where(i => i.Id == item.Id).Count() < 1)
                        {
                            AvailableUsers.Add(item);
                        }
                    }
                }
            }
        }

        private void CurrentIndexChanged()
        {
            // Null, negative or too-large indexes all give null. For example, with a queue of two
            // dictations, index 2 clears the selection.
            if (currentIndex == null || currentIndex < 0 || DictationsQueue == null ||
                currentIndex >= DictationsQueue.Count())
                CurrentDictation = null;
            else
                CurrentDictation = DictationsQueue[currentIndex.Value];
        }

        public void First()
        {
            // On an empty queue this sets CurrentDictation to null.
            currentIndex = 0;
            CurrentIndexChanged();
        }

        public void Next()
        {
            // Calling Next before First selects the first dictation. Past the end the index keeps
            // growing without wrapping: with three items, four calls give indexes 0, 1, 2 and 3,
            // and the last leaves CurrentDictation null.
            if (currentIndex == null)
                currentIndex = 0;
            else
                currentIndex = currentIndex + 1;
            CurrentIndexChanged();
        }


        /// <summary>
        /// Every setter below compares, assigns and then notifies, so assigning the value already
        /// held raises nothing.
        /// </summary>
        public DeviceViewModel OriginalDevice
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

        public DeviceDictationViewModel CurrentDictation
        {
            get { return _CurrentDictation; }
            set
            {
                if (_CurrentDictation != value)
                {
                    // The previous value must be saved before the field changes, or
                    // OnPropertyChanged could not unsubscribe from it.
                    _lastCurrentDictation = _CurrentDictation;
                    _CurrentDictation = value;
                    OnPropertyChanged("CurrentDictation");
                }
            }
        }

        /// <summary>
        /// Can be set directly, but the next dictation change, or a Client change on the current
        /// dictation, overwrites it.
        /// </summary>
        public ClientViewModel CurrentClient
        {
            get { return _CurrentClient; }
            set
            {
                if (_CurrentClient != value)
                {
                    _CurrentClient = value;
                    OnPropertyChanged("CurrentClient");
                }
            }
        }

        /// <summary>
        /// Replacing the queue leaves currentIndex and CurrentDictation as they are. Only the next
        /// First or Next reads the new collection.
        /// </summary>
        public ObservableCollection<DeviceDictationViewModel> DictationsQueue
        {
            get { return _DictationsQueue; }
            set
            {
                if (_DictationsQueue != value)
                {
                    _DictationsQueue = value;
                    OnPropertyChanged("DictationsQueue");
                }
            }
        }

        /// <summary>
        /// UpdateAvailableLists clears and refills whatever instance this holds rather than
        /// replacing it, so a bound view sees item changes on the same collection.
        /// </summary>
        public ObservableCollection<UserViewModel> AvailableUsers
        {
            get { return _AvailableUsers; }
            set
            {
                if (_AvailableUsers != value)
                {
                    _AvailableUsers = value;
                    OnPropertyChanged("AvailableUsers");
                }
            }
        }

        public ObservableCollection<LocationViewModel> AvailableLocations
        {
            get { return _AvailableLocations; }
            set
            {
                if (_AvailableLocations != value)
                {
                    _AvailableLocations = value;
                    OnPropertyChanged("AvailableLocations");
                }
            }
        }

        public ObservableCollection<DocumentTypeViewModel> AvailableDocumentTypes
        {
            get { return _AvailableDocumentTypes; }
            set
            {
                if (_AvailableDocumentTypes != value)
                {
                    _AvailableDocumentTypes = value;
                    OnPropertyChanged("AvailableDocumentTypes");
                }
            }
        }

        /// <summary>
        /// Only raises a notification. It does not change CurrentClient or the available lists.
        /// </summary>
        public Uri SelectedClientId
        {
            get { return _SelectedClientId; }
            set
            {
                if (_SelectedClientId != value)
                {
                    _SelectedClientId = value;
                    OnPropertyChanged("SelectedClientId");
                }
            }
        }

        /// <summary>
        /// UpdateAvailableLists appends the current user's session here when no session with the
        /// same user Id exists.
        /// </summary>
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

        /// <summary>
        /// The Default* properties only store a value and notify; nothing in this class reads them.
        /// </summary>
        public ClientViewModel DefaultClient
        {
            get { return _DefaultClient; }
            set
            {
                if (_DefaultClient != value)
                {
                    _DefaultClient = value;
                    OnPropertyChanged("DefaultClient");
                }
            }
        }

        public LocationViewModel DefaultLocation
        {
            get { return _DefaultLocation; }
            set
            {
                if (_DefaultLocation != value)
                {
                    _DefaultLocation = value;
                    OnPropertyChanged("DefaultLocation");
                }
            }
        }

        public UserViewModel DefaultUser
        {
            get { return _DefaultUser; }
            set
            {
                if (_DefaultUser != value)
                {
                    _DefaultUser = value;
                    OnPropertyChanged("DefaultUser");
                }
            }
        }

        public DocumentTypeViewModel DefaultDocumentType
        {
            get { return _DefaultDocumentType; }
            set
            {
                if (_DefaultDocumentType != value)
                {
                    _DefaultDocumentType = value;
                    OnPropertyChanged("DefaultDocumentType");
                }
            }
        }

        /// <summary>
        /// Nullable. The constructor's assignment of null matches the field's starting value, so it
        /// raises no notification.
        /// </summary>
        public DefaultDictationDownloadAction? DefaultDictationDownloadAction
        {
            get { return _DefaultDictationDownloadAction; }
            set
            {
                if (_DefaultDictationDownloadAction != value)
                {
                    _DefaultDictationDownloadAction = value;
                    OnPropertyChanged("DefaultDictationDownloadAction");
                }
            }
        }

        /// <summary>
        /// A change rebuilds the available lists for the current client, and may add this session
        /// to UserSessions.
        /// </summary>
        public UserSessionViewModel CurrentUser
        {
            get { return _CurrentUser; }
            set
            {
                if (_CurrentUser != value)
                {
                    _CurrentUser = value;
                    OnPropertyChanged("CurrentUser");
                }
            }
        }

        /// <summary>
        /// Starts false from the constructor and is null only if a caller assigns null.
        /// </summary>
        public bool? HasInactiveClient
        {
            get { return _HasInactiveClient; }
            set
            {
                if (_HasInactiveClient != value)
                {
                    _HasInactiveClient = value;
                    OnPropertyChanged("HasInactiveClient");
                }
            }
        }

    }
}
