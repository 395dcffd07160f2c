/*
 * Wraps one device folder and its device as a node in a tree for data binding. The node copies the
 * folder's name and display text, and turns each of the folder's dictations into a
 * DeviceDictationViewModel linked back to this node. Sub-folders and configuration options start
 * as empty collections; DeviceViewModel.Repopulate adds the sub-folders. Every property setter
 * raises PropertyChanged only when the value actually changes. Clone rebuilds the node recursively
 * while sharing the same underlying device and folder objects.
 */
using System;
using System.Collections.ObjectModel;

namespace Solridex.InSync.ViewModels
{
  #region References

  using Devices;
  using System.ComponentModel;

  #endregion

  #region DeviceFolderViewModel class

  public class DeviceFolderViewModel : INotifyPropertyChanged
  {
    #region Reference Objects

    /// <summary>
    /// Handed to each DeviceDictationViewModel the constructor creates. Clone shares it with the
    /// copy.
    /// </summary>
    internal IDevice deviceObject;

    /// <summary>
    /// DeviceViewModel reads its Folders to build the tree and writes its legacy document type and
    /// location in SaveSettings. Clone shares this object rather than copying it.
    /// </summary>
    internal IFolder folderObject;

    #endregion

    private Uri _FoldersUri;

    private Uri _OptionsUri;

    private int? _Id;

    private string _Name;

    private string _DisplayName;

    private string _Description;


    private ObservableCollection<DeviceFolderViewModel> _SubFolders;

    private ObservableCollection<DeviceDictationViewModel> _Dictations;

    /// <summary>
    /// Null for a root node and for a top-level copy made by Clone(null). Repopulate and Clone set
    /// it for sub-folders.
    /// </summary>
    private DeviceFolderViewModel _Parent;

    private ObservableCollection<DeviceFolderConfigurationOptionViewModel> _ConfigurationOptions;

    /// <summary>
    /// constructor
    /// </summary>
    private DeviceFolderViewModel() {}

    /// <summary>
    /// folderObject must be non-null, because its Name is read first. Its dictations are read right
    /// away, so a device read error surfaces during construction.
    /// </summary>
    public DeviceFolderViewModel(IDevice deviceObject, IFolder folderObject) {
      // Save Reference Object
      this.deviceObject = deviceObject;
      this.folderObject = folderObject;

      // Copy the variables from this object
      Name        = folderObject.Name;
      
      // A null or empty display name falls back to the folder name for both texts. For example,
      // Name "Inbox" with DisplayName "" gives DisplayName and Description "Inbox".
      if(string.IsNullOrEmpty(folderObject.DisplayName)) {
        DisplayName = Name;
        Description = Name;
      } else {
        DisplayName = folderObject.DisplayName;
        Description = folderObject.DisplayName;
      }

      SubFolders             = new ObservableCollection<DeviceFolderViewModel>();
      Dictations             = new ObservableCollection<DeviceDictationViewModel>();
      ConfigurationOptions   = new ObservableCollection<DeviceFolderConfigurationOptionViewModel>();

      // If reading dictations throws DictationReadException part way through, the dictations
      // already added are removed, so the folder shows none rather than a partial list. Other
      // exceptions propagate.
      try {
        foreach (IDictationInfo DictationInfo in folderObject.Dictations) {
          // Each dictation points back to this folder through Folder and takes its date from the
          // info object.
          DeviceDictationViewModel NewDictation = new DeviceDictationViewModel(deviceObject, DictationInfo) { Folder = this, DateDictated = DictationInfo.DictationDate };
          Dictations.Add(NewDictation);
        }
      } catch (DictationReadException) {
        Dictations.Clear();
      }
    }
    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Copying the delegate to a local before the null check means an unsubscribe on another thread
    /// cannot leave a null between the check and the call.
    /// </summary>
    private void OnPropertyChanged(string propertyName) {
      var Handler = PropertyChanged;
      if (Handler != null) {
        Handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion

    /// <summary>
    /// Deep-copies the view-model tree below this node. parent becomes the copy's Parent, so
    /// callers pass null for a top-level node. Dictations and options are copied through their own
    /// Clone methods.
    /// </summary>
    internal DeviceFolderViewModel Clone(DeviceFolderViewModel parent) {
      var NewDeviceFolderViewModel = new DeviceFolderViewModel {
        deviceObject = this.deviceObject,
        folderObject = this.folderObject,
        FoldersUri = this.FoldersUri,
        OptionsUri = this.OptionsUri,
        Id = this.Id,
        Name = this.Name,
        DisplayName = this.DisplayName,
        Description = this.Description,
        Parent = parent
      };

      ObservableCollection<DeviceFolderViewModel> NewSubFolders = new ObservableCollection<DeviceFolderViewModel>();
      foreach (var Folder in this.SubFolders) {
        // Passing the new node as parent keeps the copied sub-tree's Parent links inside the copy
        // instead of pointing back to the original nodes.
        var NewFolder = Folder.Clone(NewDeviceFolderViewModel);
        NewSubFolders.Add(NewFolder);
      }
      NewDeviceFolderViewModel.SubFolders = NewSubFolders;

      ObservableCollection<DeviceDictationViewModel> NewDictations = new ObservableCollection<DeviceDictationViewModel>();
      foreach (var Dictation in this.Dictations) {
        // The new folder, not this one, is handed to each dictation's Clone.
        var NewDictation = Dictation.Clone(NewDeviceFolderViewModel);
        NewDictations.Add(NewDictation);
      }
      NewDeviceFolderViewModel.Dictations = NewDictations;

      ObservableCollection<DeviceFolderConfigurationOptionViewModel> NewConfigurationOptions = new ObservableCollection<DeviceFolderConfigurationOptionViewModel>();
      foreach(var ConfigurationOption in this.ConfigurationOptions) {
        var NewConfigurationOption = ConfigurationOption.Clone();
        NewConfigurationOptions.Add(NewConfigurationOption);
      }
      NewDeviceFolderViewModel.ConfigurationOptions = NewConfigurationOptions;

      
      return NewDeviceFolderViewModel;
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


    public Uri OptionsUri {
      get { return _OptionsUri; }
      set {
        if (_OptionsUri != value) {
          _OptionsUri = value;
          OnPropertyChanged("OptionsUri");
        }
      }
    }


    /// <summary>
    /// Nullable comparison: setting null when the value is already null raises nothing.
    /// </summary>
    public int? Id {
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


    public string DisplayName {
      get { return _DisplayName; }
      set {
        if (_DisplayName != value) {
          _DisplayName = value;
          OnPropertyChanged("DisplayName");
        }
      }
    }


    public string Description {
      get { return _Description; }
      set {
        if (_Description != value) {
          _Description = value;
          OnPropertyChanged("Description");
        }
      }
    }
    /// <summary>
    /// Only replacing the whole collection raises PropertyChanged here. Adding items to the
    /// existing collection notifies through ObservableCollection's own events.
    /// </summary>
    public ObservableCollection<DeviceFolderViewModel> SubFolders {
      get { return _SubFolders; }
      set {
        if (_SubFolders != value) {
          _SubFolders = value;
          OnPropertyChanged("SubFolders");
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


    public DeviceFolderViewModel Parent {
      get { return _Parent; }
      set {
        if (_Parent != value) {
          _Parent = value;
          OnPropertyChanged("Parent");
        }
      }
    }


    /// <summary>
    /// SaveSettings in DeviceViewModel searches this collection for the option that belongs to the
    /// current client.
    /// </summary>
    public ObservableCollection<DeviceFolderConfigurationOptionViewModel> ConfigurationOptions {
      get { return _ConfigurationOptions; }
      set {
        if (_ConfigurationOptions != value) {
          _ConfigurationOptions = value;
          OnPropertyChanged("ConfigurationOptions");
        }
      }
    }
  }

  #endregion
}
