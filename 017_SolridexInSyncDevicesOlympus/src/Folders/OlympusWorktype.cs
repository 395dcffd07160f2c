/*
 * Presents an Olympus device as a tree of folders: a root per device, an optional work type
 * branch, and one node per storage volume holding recorder or audio folders. The root builds its
 * children on first access, and saving walks the same tree downward, writing work type labels,
 * then each volume's folder settings, then each volume's legacy configuration files. Work type
 * labels are read from the device's worktype list into the work type nodes, which keep a possibly
 * truncated copy that is written back only on save. When the device has a legacy user, volumes
 * list no folders, and the legacy user configuration is taken from the first volume folder that
 * returns one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solridex.InSync.Devices.Olympus.Model;
using System.IO;

namespace Solridex.InSync.Devices.Olympus.Folders
{
    /// <summary>
    /// Leaf node for one work type slot; it has no subfolders or dictations, and its label doubles
    /// as the legacy document type.
    /// </summary>
    internal class OlympusWorktypeFolder : IFolder
    {
        private OlympusDevice device;
        /// <summary>
        /// Zero-based slot in the device's worktype list, the same number that appears in Name, so
        /// the third slot is named "Worktype 2".
        /// </summary>
        private UInt16 worktypeIndex;
        private string displayName;

        public OlympusWorktypeFolder(OlympusDevice device, UInt16 index, string name)
        {
            this.Name = String.Format("Worktype {0}", index);
            this.device = device;
            this.worktypeIndex = index;
            this.DisplayName = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Non-blank labels are cut to their first 16 characters, so "Correspondence Letter" (21
        /// characters) is stored as "Correspondence L"; null, empty or whitespace-only values are
        /// stored unchanged.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.displayName;
            }
            private set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    if (value.Length > 16) value = value.Substring(0, 16);

                    this.displayName = value;
                }
                else
                {
                    this.displayName = value;
                }
            }
        }

        public IEnumerable<IFolder> Folders
        {
            get { yield break; }
        }

        public IEnumerable<IDictationInfo> Dictations
        {
            get { yield break; }
        }

        /// <summary>
        /// Alias for DisplayName, so setting it goes through the same 16-character truncation, and
        /// it is the value OlympusWorktypes.SaveSettings writes back.
        /// </summary>
        public string LegacyDocumentType
        {
            get
            {
                return this.DisplayName;
            }
            set
            {
                this.DisplayName = value;
            }
        }

        public int? LegacyLocation { get; set; }

        public bool? IsStat { get; set; }

        /// <summary>
        /// True exactly when the label is non-blank, since it reads the same value as DisplayName.
        /// </summary>
        public bool HasLegacyConfiguration
        {
            get { return !string.IsNullOrWhiteSpace(this.LegacyDocumentType); }
        }
    }

    /// <summary>
    /// Branch node grouping the work type folders; it owns the folder array and pushes their edited
    /// labels back to the device.
    /// </summary>
    internal class OlympusWorktypes : IFolder
    {
        private OlympusDevice device;
        private OlympusWorktypeFolder[] folders;

        /// <summary>
        /// One folder per work type of the device's list. The name "Worktypes" is the one the
        /// view models look for.
        /// </summary>
        internal OlympusWorktypes(OlympusDevice device)
        {
            this.device = device;
            this.Name = "Worktypes";
            this.DisplayName = this.Name;

            var worktypeList = device.worktypeList;
            // The array length comes from the device's reported count, so a count of zero yields a
            // node with no children; labels are copied now, so later changes on the device are not
            // seen until a new instance is built.
            this.folders = new OlympusWorktypeFolder[worktypeList.NumOfWorktype];
            for (UInt16 index = 0; index < this.folders.Length; index++)
            {
                this.folders[index] = new OlympusWorktypeFolder(device, index, worktypeList[index]);
            }
        }

        /// <summary>
        /// Writes the work type labels back to the device; a blank label is written as empty.
        /// </summary>
        internal void SaveSettings()
        {
            var worktypeList = this.device.worktypeList;
            for (UInt16 index = 0; index < this.folders.Length; index++)
            {
                // Each slot is written at the same index it was read from, so the order matches
                // the device list.
                worktypeList[index] = this.folders[index].DisplayName ?? string.Empty;
            }
            worktypeList.Flush();
        }

        public string Name { get; private set; }
        public string DisplayName { get; private set; }

        public IEnumerable<IFolder> Folders
        {
            get
            {
                if (folders != null)
                {
                    foreach (var folder in folders)
                    {
                        yield return folder;
                    }
                }
            }
        }

        public IEnumerable<IDictationInfo> Dictations
        {
            get
            {
                yield break;
            }
        }

        public string LegacyDocumentType { get; set; }

        public int? LegacyLocation { get; set; }

        public bool? IsStat { get; set; }

        public bool HasLegacyConfiguration
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Top of the device's folder tree; work types and volumes are built on first access and then
    /// cached.
    /// </summary>
    internal class OlympusRootFolder : IFolder
    {
        private OlympusDevice device;
        private OlympusWorktypes worktypes;
        private List<OlympusVolume> volumes;

        internal OlympusRootFolder(OlympusDevice device)
        {
            this.device = device;
            this.DisplayName = device.Name;
            this.Name = device.Id;
            this.LegacyLocation = -2;
            this.IsStat = false;
        }

        public string Name { get; private set; }
        public string DisplayName { get; private set; }

        /// <summary>
        /// Reading this enumerates Volumes, which builds the volume list if it is still empty; it
        /// is true as soon as one volume holds a legacy type file.
        /// </summary>
        internal bool IsLegacyConfigured
        {
            get
            {
                foreach (var volume in this.Volumes)
                {
                    if (volume.IsLegacyConfigured) return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Volumes are asked in list order and the first non-null answer wins; null means no
        /// volume's folders returned a configuration.
        /// </summary>
        internal string GetLegacyUserConfiguration()
        {
            foreach (var volume in this.Volumes)
            {
                var config = volume.GetLegacyUserConfiguration();
                if (config != null) return config;
            }

            return null;
        }

        /// <summary>
        /// Created on first read and reused afterwards; SaveSettings on this class only saves work
        /// types if this getter has already run.
        /// </summary>
        internal OlympusWorktypes Worktypes
        {
            get
            {
                if (this.worktypes == null)
                {
                    this.Worktypes = new OlympusWorktypes(this.device);
                }

                return this.worktypes;
            }
            private set
            {
                this.worktypes = value;
            }
        }

        internal List<OlympusVolume> Volumes
        {
            get
            {
                // The list is rebuilt when empty as well as when null, so a device that reports no
                // volumes is queried again on every access.
                if (this.volumes == null || this.volumes.Count < 1)
                {
                    this.volumes = new List<OlympusVolume>();

                    foreach (var volume in this.device.GetVolumes())
                    {
                        var olyVol = new OlympusVolume(this.device, volume.VolumeNumber, volume.VolumeName);
                        this.volumes.Add(olyVol);
                    }
                }

                return this.volumes;
            }
            private set
            {
                this.Volumes = value;
            }
        }

        public IEnumerable<IFolder> Folders
        {
            get
            {
                // Work types come first, and only when the device has a worktype list; volumes
                // follow in the order the device returned them.
                if (this.device.HasWorktypeList)
                {
                    yield return this.Worktypes;
                }

                foreach (var volume in this.Volumes)
                {
                    yield return volume;
                }
            }
        }

        public IEnumerable<IDictationInfo> Dictations
        {
            get { return Enumerable.Empty<IDictationInfo>(); }
        }

        /// <summary>
        /// Order is work type labels, then every volume's folder settings, then every volume's
        /// legacy files. The last loop reads the field directly; the first loop's use of Volumes
        /// has filled it by then.
        /// </summary>
        internal void SaveSettings()
        {
            if (this.worktypes != null)
            {
                this.worktypes.SaveSettings();
            }

            foreach (var volume in this.Volumes)
            {
                volume.SaveSettings();
            }

            foreach (var volume in this.volumes)
            {
                volume.SaveLegacyConfiguration();
            }
        }

        public string LegacyDocumentType { get; set; }

        public int? LegacyLocation { get; set; }

        public bool? IsStat { get; set; }

        /// <summary>
        /// Depends only on the device having a legacy user, not on whether any volume holds legacy
        /// files, which IsLegacyConfigured checks instead.
        /// </summary>
        public bool HasLegacyConfiguration
        {
            get { return this.device.LegacyUser != null; }
        }
    }

    /// <summary>
    /// Node for one storage volume; its children are found by scanning the volume's root directory
    /// once, in the constructor.
    /// </summary>
    internal class OlympusVolume : IFolder
    {
        private OlympusDevice device;
        private uint volumeNumber;
        private string volume;
        private List<IOlympusVolumeFolder> folders;

        public OlympusVolume(OlympusDevice device, uint volumeNumber, string volumeName)
        {
            this.device = device;
            this.volumeNumber = volumeNumber;
            this.volume = volumeName;
            this.Name = String.Format("Volume {0}", volumeNumber);
            this.DisplayName = this.Name;
            this.folders = new List<IOlympusVolumeFolder>();

            // If the drive is not ready at construction the volume keeps no folders, and this
            // instance never rescans it.
            var drive = new DriveInfo(this.volume);
            if (drive.IsReady)
            {
                var root = drive.RootDirectory;
                var recFolders = root.GetDirectories("RECORDER", SearchOption.TopDirectoryOnly).OrderBy(i => i.Name);
                // A RECORDER directory takes precedence: when one is present, DSS* directories are
                // not used at all.
                if (recFolders.Count() > 0)
                {
                    foreach (var folder in recFolders)
                    {
                        this.folders.Add(new OlympusRecorderFolder(device, volumeNumber, folder.FullName));
                    }
                }
                else
                {
                    // DSS* directories are taken in name order up to the device's folder count and
                    // numbered from 1. With a count of 3 and directories DSS_A to DSS_E, DSS_A,
                    // DSS_B and DSS_C become folders 1, 2 and 3; a count of zero or less adds
                    // none.
                    UInt32 fc = 0;
                    int qty = device.GetVolumeFolderCount(this.volumeNumber);
                    foreach (var folder in root.GetDirectories("DSS*", SearchOption.TopDirectoryOnly).OrderBy(i => i.Name))
                    {
                        if (fc >= qty) break;
                        fc++;

                        this.folders.Add(new OlympusAudioFolder(device, volumeNumber, fc, folder.FullName));
                    }
                }
            }
        }

        public string Name { get; private set; }
        public string DisplayName { get; private set; }

        internal bool IsLegacyConfigured
        {
            get
            {
                // Compares top-level file names at the volume root, ignoring case, against the
                // three legacy type file names; a single match is enough.
                if (this.Files.Where(i => i.Name.ToUpperInvariant() == LegacyDeviceVolumeType.DS5000.FileName.ToUpperInvariant()
                                        || i.Name.ToUpperInvariant() == LegacyDeviceVolumeType.DS4000.FileName.ToUpperInvariant()
                                        || i.Name.ToUpperInvariant() == LegacyDeviceVolumeType.DS2.FileName.ToUpperInvariant()).Count() > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Folders are asked in scan order, so a RECORDER folder or the lowest-named DSS folder is
        /// consulted first.
        /// </summary>
        internal string GetLegacyUserConfiguration()
        {
            foreach (var folder in this.folders)
            {
                var config = folder.GetLegacyUserConfiguration();
                if (config != null) return config;
            }

            return null;
        }

        public IEnumerable<IFolder> Folders
        {
            get
            {
                if (this.folders != null)
                {
                    // Don't create worktype/derivative folders when using legacy file
                    if (this.device.LegacyUser != null) yield break;
                    
                    foreach (var folder in this.folders)
                    {
                        yield return folder;
                    }
                }
            }
        }

        public IEnumerable<IDictationInfo> Dictations
        {
            get { return Enumerable.Empty<IDictationInfo>(); }
        }

        internal void SaveLegacyConfiguration()
        {
            LegacyDeviceVolumeType deviceType;

            // Volumes of devices with a worktype list are marked with the DS5000 type file and all
            // others with DS4000; DS2 is only recognised, never written here.
            if (this.device.HasWorktypeList)
            {
                deviceType = LegacyDeviceVolumeType.DS5000;
            }
            else
            {
                deviceType = LegacyDeviceVolumeType.DS4000;
            }

            // Old type files are removed before the new one is created, and only then does each
            // folder write its own legacy configuration.
            DeviceManager.RemoveLegacyVolumeFiles(this.volume);
            DeviceManager.CreateLegacyVolumeFile(this.volume, deviceType);

            // Configure the legacy files in the folders and files
            foreach (var folder in this.folders)
            {
                folder.SaveLegacyConfiguration();
            }
        }

        internal void SaveSettings()
        {
            foreach (var folder in this.folders)
            {
                folder.SaveSettings();
            }
        }

        /// <summary>
        /// Returns no files when the drive is not ready, which makes IsLegacyConfigured false.
        /// </summary>
        private IEnumerable<FileInfo> Files
        {
            get
            {
                var drive = new DriveInfo(this.volume);
                if (drive.IsReady)
                {
                    var di = new DirectoryInfo(this.volume);
                    return di.GetFiles("*.*", SearchOption.TopDirectoryOnly);
                }
                else
                {
                    return Enumerable.Empty<FileInfo>();
                }
            }
        }


        public string LegacyDocumentType { get; set; }

        public int? LegacyLocation { get; set; }

        public bool? IsStat { get; set; }


        public bool HasLegacyConfiguration
        {
            get { return false; }
        }
    }
}
