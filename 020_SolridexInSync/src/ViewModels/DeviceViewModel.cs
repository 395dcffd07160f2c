/*
 * Mirrors an IDevice for binding. The constructor copies its identity and flags, and reports
 * dictation read failures to the sink. OnConnected marks the device connected and calls
 * Repopulate. Repopulate refreshes the device, then walks its folders breadth-first to build
 * DeviceFolderViewModel nodes. It gathers all dictations into one flat list and notes the
 * sub-folders of a folder named "Worktypes". SaveSettings walks the same tree to write each
 * folder's legacy document type and location from one client's options, then sets the device's
 * legacy user and saves. Clone copies the folder tree and rebuilds the flat list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace Solridex.InSync.ViewModels
{
  #region References

  using Devices;
  using System.Collections;
  using System.ComponentModel;

  #endregion

  #region DeviceViewModel class

  public class DeviceViewModel : INotifyPropertyChanged
  {
    /// <summary>
    /// Only the constructor calls it. Instances made by Clone leave it null.
    /// </summary>
    private IDeviceViewModelSink sink;

    #region Reference Objects

    private IDevice _DeviceObject;

    #endregion

    private Uri _DeviceUri;

    private Uri _DictationsUri;

    private Uri _FoldersUri;

    private string _Id;

    private string _Name;

    /// <summary>
    /// False until OnConnected. Register and Repopulate return at once while it is false.
    /// </summary>
    private bool _IsConnected;

    private bool _IsConfigured;

    private bool _IsLegacyConfigured;

    private bool _IsIgnored;

    private bool _CanExplore;

    private bool _IsRegistered;

    private bool _HasDictations;

    private bool? _ShowsDictationLog;

    private bool? _PrintsDictationLog;

    /// <summary>
    /// After Repopulate, holds a single root node named "Device" whose SubFolders carry the rest of
    /// the tree.
    /// </summary>
    private ObservableCollection<DeviceFolderViewModel> _Folders;

    /// <summary>
    /// Flat list that holds the same dictation instances as the folder nodes, in breadth-first
    /// folder order.
    /// </summary>
    private ObservableCollection<DeviceDictationViewModel> _Dictations;

    /// <summary>
    /// Refers to the SubFolders collection of the folder named "Worktypes", the same instance
    /// rather than a copy. It keeps its previous value when no such folder is found.
    /// </summary>
    private ObservableCollection<DeviceFolderViewModel> _WorktypeFolders;

    private IEnumerable<string> _DriveLetters;

    private int? _TypeId;

    /// <summary>
    /// constructor
    /// </summary>
    private DeviceViewModel() {
    }

    /// <summary>
    /// deviceObject must be non-null. Folders and dictations start empty until OnConnected triggers
    /// Repopulate.
    /// </summary>
    public DeviceViewModel(IDeviceViewModelSink sink, IDevice deviceObject) {
      this.sink = sink;

      // Save Reference Object
      DeviceObject = deviceObject;

      // Copy the variables from this object
      Id = deviceObject.Id;
      TypeId = deviceObject.TypeId;
      DriveLetters = deviceObject.DriveLetters;
      Name = deviceObject.Name;
      CanExplore = deviceObject.CanExplore;
      IsRegistered = deviceObject.IsRegistered;
      // A DictationReadException is passed to the sink and treated as having no dictations. On
      // this path the sink must be non-null.
      try {
        HasDictations = deviceObject.HasDictations;
      } catch (DictationReadException ex) {
        this.sink.OnDictationReadFailed(ex);
        HasDictations = false;
      }
      // Defaults: the dictation log is shown but not printed.
      ShowsDictationLog = true;
      PrintsDictationLog = false;

      // IsConfigured always starts false here, while IsLegacyConfigured is taken from the device.
      IsConfigured = false;
      IsLegacyConfigured = deviceObject.IsLegacyConfigured;

      Folders = new ObservableCollection<DeviceFolderViewModel>();
      Dictations = new ObservableCollection<DeviceDictationViewModel>();
    }
    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName) {
      var Handler = PropertyChanged;
      if (Handler != null) {
        Handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion

    /// <summary>
    /// Walks breadth-first only the tree under the first entry of Folders, which is the root after
    /// Repopulate. With no folders, no folder is written, but LegacyUser is still set to null and
    /// the device still saves.
    /// </summary>
    public void SaveSettings(ClientViewModel CurrentClient) {
      DeviceFolderViewModel WorkTypeFolder = Folders.FirstOrDefault();
      Queue<DeviceFolderViewModel> FolderQueue = new Queue<DeviceFolderViewModel>();
      if (WorkTypeFolder != null) {
        FolderQueue.Enqueue(WorkTypeFolder);
      }
      string UserName = null;
      while (FolderQueue.Count != 0) {
        DeviceFolderViewModel CurrentFolder = FolderQueue.Dequeue();
        // Only the first option whose client Id equals CurrentClient.Id counts. Options with no
        // client are skipped.
        var CurrentFolderClient = CurrentFolder.ConfigurationOptions
          .Where(Option => Option.Client != null && Option.Client.Id == CurrentClient.Id).FirstOrDefault();
        if(CurrentFolderClient != null) {
          // The user comes from the first matching option in breadth-first order that has one, and
          // later folders cannot replace it. For example, if the root has no user, its first
          // sub-folder has user "A" and a deeper folder has "B", LegacyUser becomes "A".
          if(CurrentFolderClient.User != null && UserName == null) {
            UserName = CurrentFolderClient.User.UserName;
          }
          if (CurrentFolderClient.DocumentType != null) {
            // Copies the document type's short name. A missing document type clears the field
            // rather than keeping the old value.
            CurrentFolder.folderObject.LegacyDocumentType = CurrentFolderClient.DocumentType.ShortName;
          } else {
            CurrentFolder.folderObject.LegacyDocumentType = null;
          }
          if (CurrentFolderClient.Location != null) {
            CurrentFolder.folderObject.LegacyLocation = CurrentFolderClient.Location.LocationID;
          } else {
            CurrentFolder.folderObject.LegacyLocation = null;
          }
        } else {
          // A folder with no option for this client has both legacy values cleared.
          CurrentFolder.folderObject.LegacyDocumentType = null;
          CurrentFolder.folderObject.LegacyLocation = null;
        }

        foreach (var SubFolder in CurrentFolder.SubFolders) {
          FolderQueue.Enqueue(SubFolder);
        }
      }
      // The user is set before SaveSettings so the save includes it. The two flags are then read
      // back from the device to match its state after the save.
      DeviceObject.LegacyUser = UserName;
      DeviceObject.SaveSettings();
      IsLegacyConfigured = DeviceObject.IsLegacyConfigured;
      IsRegistered = DeviceObject.IsRegistered;
    }

    public void Register() {
      if (!IsConnected) return;

      DeviceObject.RegisterDevice();
    }

    /// <summary>
    /// Builds the tree into new local collections and assigns them only at the end. Bound views
    /// therefore switch from the old tree to the finished one, with one PropertyChanged per
    /// property.
    /// </summary>
    public void Repopulate() {
      if (!IsConnected) return;      
      

      // Runs first, so RootFolder and the folder lists read below reflect the refreshed device.
      DeviceObject.Repopulate();

      ObservableCollection<DeviceFolderViewModel> Folders = new ObservableCollection<DeviceFolderViewModel>();
      ObservableCollection<DeviceDictationViewModel> Dictations = new ObservableCollection<DeviceDictationViewModel>();

      Queue<DeviceFolderViewModel> FolderQueue = new Queue<DeviceFolderViewModel>();

      // Create Root Folder
      var RootFolder = new DeviceFolderViewModel(DeviceObject, DeviceObject.RootFolder) { Name = "Device", Description = DeviceObject.Name };
      // The root node's Name is replaced with "Device" and its Description with the device name,
      // overriding what its constructor copied.
      Folders.Add(RootFolder);

      // Populate Folders and Folder Queue
      if (DeviceObject.RootFolder != null) {
        FolderQueue.Enqueue(RootFolder);
      }

      // Step through the folder queue
      while (FolderQueue.Count != 0) {
        DeviceFolderViewModel CurrentFolder = FolderQueue.Dequeue();
        // Dictations were already built by each folder's constructor. Appending them as folders
        // leave the queue gives the order: root first, then each level from left to right.
        CurrentFolder.Dictations.ToList().ForEach(t => {
          Dictations.Add(t);
        });
        
        // Step through each subfolder of the current folder and add them to
        foreach (IFolder SubFolder in CurrentFolder.folderObject.Folders) {
          // Each sub-folder view is linked to its parent, added to the parent's SubFolders, and
          // queued so its own children are visited later.
          DeviceFolderViewModel SubFolderView = new DeviceFolderViewModel(DeviceObject, SubFolder) { Parent = CurrentFolder };
          CurrentFolder.SubFolders.Add(SubFolderView);
          FolderQueue.Enqueue(SubFolderView);
        }
        // Match is by exact, case-sensitive Name. If several folders share that name, the last one
        // reached breadth-first wins.
        if (CurrentFolder.Name == "Worktypes") {
          WorktypeFolders = CurrentFolder.SubFolders;
        }
      }

      this.Folders = Folders;
      this.Dictations = Dictations;
      // Recomputed from the rebuilt list, replacing the value read in the constructor or set on
      // disconnect.
      this.HasDictations = Dictations.Count > 0;
      this.IsRegistered = DeviceObject.IsRegistered;
      this.IsLegacyConfigured = DeviceObject.IsLegacyConfigured;
    }

    public void OnConnected() {
      this.IsConnected = true;

      Repopulate();
    }

    /// <summary>
    /// Only the flags change. Folders and Dictations keep the last built tree.
    /// </summary>
    public void OnDisconnected() {
      this.IsConnected = false;
      HasDictations = false;
    }

    /// <summary>
    /// Uses the private constructor, so sink is not set on the copy. DriveLetters is copied into a
    /// new list only when it is non-null. The folder tree is deep-cloned, and the flat dictation
    /// list is rebuilt from the cloned folders, so it holds the clones, not the originals.
    /// </summary>
    internal DeviceViewModel Clone() {
      var NewDeviceViewModel = new DeviceViewModel {
        DeviceObject = this.DeviceObject,
        Id = this.Id,
        Name = this.Name,
        IsConnected = this.IsConnected,
        IsConfigured = this.IsConfigured,
        IsLegacyConfigured = this.IsLegacyConfigured,
        IsIgnored = this.IsIgnored,
        CanExplore = this.CanExplore,
        HasDictations = this.HasDictations,
        ShowsDictationLog = this.ShowsDictationLog,
        PrintsDictationLog = this.PrintsDictationLog,
        TypeId = this.TypeId,
        DeviceUri = this.DeviceUri,
        DictationsUri = this.DictationsUri,
        FoldersUri = this.FoldersUri,
        IsRegistered = this.IsRegistered
      };
      List<string> NewDriveLetters = new List<string>();
      if (DriveLetters != null) {
        foreach (var DriveLetter in DriveLetters) {
          NewDriveLetters.Add(DriveLetter);
        }
        NewDeviceViewModel.DriveLetters = NewDriveLetters;
      }
      Queue<DeviceFolderViewModel> FolderQueue = new Queue<DeviceFolderViewModel>();

      var Folders = new ObservableCollection<DeviceFolderViewModel>();
      foreach (var Folder in this.Folders) {
        // Top-level folders get a null parent, matching the root built by Repopulate.
        var NewFolder = Folder.Clone(null);
        Folders.Add(NewFolder);
        FolderQueue.Enqueue(NewFolder);
      }
      NewDeviceViewModel.Folders = Folders;

      var Dictations = new ObservableCollection<DeviceDictationViewModel>();
      while (FolderQueue.Count != 0) {
        DeviceFolderViewModel CurrentFolder = FolderQueue.Dequeue();
        CurrentFolder.Dictations.ToList().ForEach(t => {
          Dictations.Add(t);
        });
        // Step through each subfolder of the current folder and add them to
        foreach (DeviceFolderViewModel SubFolder in CurrentFolder.SubFolders) {
          FolderQueue.Enqueue(SubFolder);
        }

        // Points the copy's WorktypeFolders at the cloned sub-folder collection, so the copy does
        // not share the original's collection.
        if(CurrentFolder.Name == "Worktypes") {
          NewDeviceViewModel.WorktypeFolders = CurrentFolder.SubFolders;
        }
      }
      NewDeviceViewModel.Dictations = Dictations;


      return NewDeviceViewModel;
    }

    #region Reference Objects

    /// <summary>
    /// The device that Register, Repopulate and SaveSettings act on.
    /// </summary>
    public IDevice DeviceObject {
      get { return _DeviceObject; }
      set {
        if (_DeviceObject != value) {
          _DeviceObject = value;
          OnPropertyChanged("DeviceObject");
        }
      }
    }

    #endregion

    public Uri DeviceUri {
      get { return _DeviceUri; }
      set {
        if (_DeviceUri != value) {
          _DeviceUri = value;
          OnPropertyChanged("DeviceUri");
        }
      }
    }


    public Uri DictationsUri {
      get { return _DictationsUri; }
      set {
        if (_DictationsUri != value) {
          _DictationsUri = value;
          OnPropertyChanged("DictationsUri");
        }
      }
    }


    public Uri FoldersUri {
      get { return _FoldersUri; }
      set {
        if (_FoldersUri != value) {
          _FoldersUri = value;
          OnPropertyChanged("FoldersUri");
        }
      }
    }


    public string Id {
      get { return _Id; }
      set {
        if (_Id != value) {
          _Id = value;
          OnPropertyChanged("Id");
        }
      }
    }


    public string Name {
      get { return _Name; }
      set {
        if (_Name != value) {
          _Name = value;
          OnPropertyChanged("Name");
        }
      }
    }


    public bool IsConnected {
      get { return _IsConnected; }
      set {
        if (_IsConnected != value) {
          _IsConnected = value;
          OnPropertyChanged("IsConnected");
        }
      }
    }


    public bool IsConfigured {
      get { return _IsConfigured; }
      set {
        if (_IsConfigured != value) {
          _IsConfigured = value;
          OnPropertyChanged("IsConfigured");
        }
      }
    }


    public bool IsLegacyConfigured {
      get { return _IsLegacyConfigured; }
      set {
        if (_IsLegacyConfigured != value) {
          _IsLegacyConfigured = value;
          OnPropertyChanged("IsLegacyConfigured");
        }
      }
    }


    public bool IsIgnored {
      get { return _IsIgnored; }
      set {
        if (_IsIgnored != value) {
          _IsIgnored = value;
          OnPropertyChanged("IsIgnored");
        }
      }
    }


    public bool CanExplore {
      get { return _CanExplore; }
      set {
        if (_CanExplore != value) {
          _CanExplore = value;
          OnPropertyChanged("CanExplore");
        }
      }
    }


    public bool IsRegistered {
      get { return _IsRegistered; }
      set {
        if (_IsRegistered != value) {
          _IsRegistered = value;
          OnPropertyChanged("IsRegistered");
        }
      }
    }


    /// <summary>
    /// Set from the device at construction, from the list count in Repopulate, and to false on
    /// disconnect or on a read failure.
    /// </summary>
    public bool HasDictations {
      get { return _HasDictations; }
      set {
        if (_HasDictations != value) {
          _HasDictations = value;
          OnPropertyChanged("HasDictations");
        }
      }
    }


    public bool? ShowsDictationLog {
      get { return _ShowsDictationLog; }
      set {
        if (_ShowsDictationLog != value) {
          _ShowsDictationLog = value;
          OnPropertyChanged("ShowsDictationLog");
        }
      }
    }


    public bool? PrintsDictationLog {
      get { return _PrintsDictationLog; }
      set {
        if (_PrintsDictationLog != value) {
          _PrintsDictationLog = value;
          OnPropertyChanged("PrintsDictationLog");
        }
      }
    }


    public ObservableCollection<DeviceFolderViewModel> Folders {
      get { return _Folders; }
      set {
        if (_Folders != value) {
          _Folders = value;
          OnPropertyChanged("Folders");
        }
      }
    }


    public ObservableCollection<DeviceDictationViewModel> Dictations {
      get { return _Dictations; }
      set {
        if (_Dictations != value) {
          _Dictations = value;
          OnPropertyChanged("Dictations");
        }
      }
    }

    public ObservableCollection<DeviceFolderViewModel> WorktypeFolders {
      get { return _WorktypeFolders; }
      set {
        if (_WorktypeFolders != value) {
          _WorktypeFolders = value;
          OnPropertyChanged("WorktypeFolders");
        }
      }
    }

    /// <summary>
    /// Holds the device's sequence as given. Only Clone copies it into a new list.
    /// </summary>
    public IEnumerable<string> DriveLetters {
      get { return _DriveLetters; }
      set {
        if (_DriveLetters != value) {
          _DriveLetters = value;
          OnPropertyChanged("DriveLetters");
        }
      }
    }


    public int? TypeId {
      get { return _TypeId; }
      set {
        if (_TypeId != value) {
          _TypeId = value;
          OnPropertyChanged("TypeId");
        }
      }
    }
  }

  #endregion
}
