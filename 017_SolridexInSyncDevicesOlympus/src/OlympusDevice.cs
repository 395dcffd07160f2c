/*
 * Wraps one connected Olympus recorder, given as a COM device object, as an IDevice. The
 * constructor works out a device Id, tags each ready volume with that Id and an API key through
 * DeviceManager, and fetches the optional configuration objects through Guids, where each one
 * missing stays null. It then calls Repopulate to build the root folder. Dictation reads, sizes
 * and deletes go straight to the file paths on the mounted volumes. SaveSettings writes the clock,
 * recording format and user back to the configuration objects and then saves the folder tree,
 * while Dispose releases the COM objects.
 */
using System;
using System.IO;
using Solridex.InSync.Devices;
using Solridex.InSync.Devices.Olympus.Model;
using olydvmgr;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Solridex.InSync.Devices.Olympus.Folders;
using System.Collections.Generic;
using System.Linq;
using Solridex.InSync.Common;

namespace Solridex.InSync.Devices.Olympus
{
    internal class OlympusDevice : IDevice, IDisposable
    {
        public string Id { get; private set; }

        public string Name { get; private set; }

        public IEnumerable<string> DriveLetters { get; private set; }

        public int? TypeId { get; private set; }

        /// <summary>
        /// Asks DeviceManager to inspect RootFolder, so the answer reflects the folder tree built
        /// by the most recent Repopulate.
        /// </summary>
        public bool HasDictations { get { return DeviceManager.HasDictations(RootFolder); } }

        /// <summary>
        /// Reads rootFolder directly; the constructor ends by calling Repopulate, so the field is
        /// set once construction succeeds.
        /// </summary>
        public bool IsLegacyConfigured { get { return rootFolder.IsLegacyConfigured; } }
        public bool CanExplore { get { return false; } }
        public bool IsRegistered { get { return true; } }

        /// <summary>
        /// Filled by Repopulate and written back as the recorder's UserID by SaveSettings, which
        /// falls back to "Olympus" when it is null.
        /// </summary>
        public string LegacyUser { get; set; }

        /// <summary>
        /// Owned by this instance and released in Dispose; every configuration object below comes
        /// from it.
        /// </summary>
        private COLDMDevice deviceObject;
        private StorageOperationModel storageOperation;
        /// <summary>
        /// The fields from here down to folderTableInfo are fetched through Guids in the
        /// constructor and stay null when a lookup fails, so users of each field must handle null.
        /// </summary>
        private COLDMDVRConfiguration dvrConfiguration;
        private COLDMOlympusDeviceInfo deviceInfo;
        private COLDMRecorderCoreInfo recorderCoreInfo;
        /// <summary>
        /// Internal so other classes in the assembly can read it; HasWorktypeList reports whether
        /// it was obtained.
        /// </summary>
        internal COLDMWorktypeList worktypeList;
        private COLDMAuthorProfileList authorList;
        private COLDMRecordSupportInfo recordSupportInfo;
        private COLDMDictationSetting dictationSetting;
        private COLDMBasicRecordingSetting basicRecordingSetting;
        private COLDMVoiceRecordInfo voiceRecordInfo;
        private COLDMGeneralMenuInfo generalMenuInfo;
        private COLDMBasicGeneralSetting basicGeneralSetting;
        private COLDMAdvancedGeneralSetting advancedGeneralSetting;
        private COLDMFolderTableInfo folderTableInfo;
        private TraceSource traceSource;
        private OlympusRootFolder rootFolder;

        
        /// <summary>
        /// The device object must be non-null, because its DeviceHandle is read for the start trace
        /// before the try block.
        /// </summary>
        internal OlympusDevice(COLDMDevice deviceObject)
        {
            traceSource = new TraceSource(GetType().FullName);
            traceSource.TraceEvent(TraceEventType.Start, 0, "OlympusDevice", deviceObject.DeviceHandle);
            try
            {
                
                this.deviceObject = deviceObject;

                // The storage operation's volume list feeds both the Id fallback and the
                // drive-letter claim below.
                var storageOperationObject = Guids.GetStorageOperation(this.deviceObject);
                storageOperation = new StorageOperationModel(storageOperationObject);

                // Used as the Id prefix and as the API key written to each claimed drive.
                var apiKeyPre = "Olympus";
                var id = deviceObject.VenderID;
                var name = deviceObject.Product;
                var productId = deviceObject.ProductID;
                var version = deviceObject.Version;
                var manufacturer = deviceObject.Manufacture;

                Name = "Olympus " + name;
                var serialNumber = deviceObject.SerialNumber;
                // A missing serial or one of nine zeros is treated as absent. Each volume is tried
                // in turn for a stored disk drive serial, stopping at the first non-empty one, and
                // a serial is generated only when none yields one.
                if (string.IsNullOrEmpty(serialNumber) || serialNumber == "000000000")
                {
                    foreach (var volume in storageOperation.Volumes)
                    {
                        Id = DeviceManager.GetDiskDriveSerial(volume.VolumeName);
                        if (!string.IsNullOrEmpty(Id)) { break; }
                    }
                    if (string.IsNullOrEmpty(Id))
                    {
                        var sc_apiKeyPre = "Olympus";
                        Id = DeviceManager.GenerateSerialNumber(sc_apiKeyPre);
                    }
                }
                else
                {
                    // Uses the raw product name, not the prefixed Name. For example, vendor 7,
                    // product P, serial 123 and version 2 give "Olympus.7.P.123.2".
                    Id = string.Format("{0}.{1}.{2}.{3}.{4}", apiKeyPre, id, name, serialNumber, version);
                }
                TypeId = DeviceApiTypes.Olympus;
                var driveLetters = new List<string>();
                // Only volumes whose DriveInfo reports ready are tagged and listed. Any failure
                // here aborts construction with an InvalidOperationException that wraps the cause.
                foreach (var volume in storageOperation.Volumes)
                {
                    try
                    {
                        var volumeName = volume.VolumeName;
                        var driveInfo = new DriveInfo(volumeName);
                        if (driveInfo.IsReady)
                        {
                            DeviceManager.SetDiskDriveAPI(volumeName, apiKeyPre);
                            DeviceManager.SetDiskDriveSerial(volumeName, Id);
                            driveLetters.Add(volumeName);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidOperationException("Cannot claim Olympus volumes", ex);
                    }
                }
                DriveLetters = driveLetters;

                // Lookups are nested: deviceInfo is only sought when the DVR configuration exists,
                // and the rest only when deviceInfo exists. The inner results are not checked, so
                // later code tells what is available by testing the fields for null.
                if (Guids.TryGetDVRConfiguration(this.deviceObject, out dvrConfiguration))
                {
                    var dvrSerialId = dvrConfiguration.SerialID;
                    if (Guids.TryGetOlympusDeviceInfo(dvrConfiguration, out deviceInfo))
                    {
                        Guids.TryGetRecorderCoreInfo(deviceInfo, out recorderCoreInfo);
                        Guids.TryGetWorktypeList(deviceInfo, out worktypeList);
                        Guids.TryGetFolderTableInfo(deviceInfo, out folderTableInfo);
                        Guids.TryGetAuthorProfileList(deviceInfo, out authorList);
                        Guids.TryGetDictationSetting(deviceInfo, out dictationSetting);
                        Guids.TryGetRecordSupportInfo(deviceInfo, out recordSupportInfo);
                        Guids.TryGetBasicRecordingSetting(deviceInfo, out basicRecordingSetting);
                        Guids.TryGetVoiceRecordInfo(deviceInfo, out voiceRecordInfo);
                        Guids.TryGetGeneralMenuInfo(deviceInfo, out generalMenuInfo);
                        Guids.TryGetBasicGeneralSetting(deviceInfo, out basicGeneralSetting);
                        Guids.TryGetAdvancedGeneralSetting(deviceInfo, out advancedGeneralSetting);
                    }
                }

                // Runs last because Repopulate builds the root folder from this instance and reads
                // dvrConfiguration to choose the legacy user.
                Repopulate();
            }
            finally { traceSource.TraceEvent(TraceEventType.Stop, 0); }
        }

        #region IDisposable Members



        /// <summary>
        /// The device object is released unconditionally. The storage operation is disposed but not
        /// nulled, and each optional COM object is released only when it was obtained, then
        /// cleared.
        /// </summary>
        public void Dispose()
        {
            Marshal.ReleaseComObject(deviceObject);
            deviceObject = null;
            if (storageOperation != null)
            {
                storageOperation.Dispose();
            }
            if (dvrConfiguration != null)
            {
                Marshal.ReleaseComObject(dvrConfiguration);
                dvrConfiguration = null;
            }
            if (deviceInfo != null)
            {
                Marshal.ReleaseComObject(deviceInfo);
                deviceInfo = null;
            }
            if (recorderCoreInfo != null)
            {
                Marshal.ReleaseComObject(recorderCoreInfo);
                recorderCoreInfo = null;
            }
            if (worktypeList != null)
            {
                Marshal.ReleaseComObject(worktypeList);
                worktypeList = null;
            }
            if (authorList != null)
            {
                Marshal.ReleaseComObject(authorList);
                authorList = null;
            }
            if (recordSupportInfo != null)
            {
                Marshal.ReleaseComObject(recordSupportInfo);
                recordSupportInfo = null;
            }
            if (dictationSetting != null)
            {
                Marshal.ReleaseComObject(dictationSetting);
                dictationSetting = null;
            }
            if (basicRecordingSetting != null)
            {
                Marshal.ReleaseComObject(basicRecordingSetting);
                basicRecordingSetting = null;
            }
            if (voiceRecordInfo != null)
            {
                Marshal.ReleaseComObject(voiceRecordInfo);
                voiceRecordInfo = null;
            }
            if (folderTableInfo != null)
            {
                Marshal.ReleaseComObject(folderTableInfo);
                folderTableInfo = null;
            }
            if (generalMenuInfo != null)
            {
                Marshal.ReleaseComObject(generalMenuInfo);
                generalMenuInfo = null;
            }
            if (basicGeneralSetting != null)
            {
                Marshal.ReleaseComObject(basicGeneralSetting);
                basicGeneralSetting = null;
            }
            if (advancedGeneralSetting != null)
            {
                Marshal.ReleaseComObject(advancedGeneralSetting);
                advancedGeneralSetting = null;
            }
        }
        #endregion

        #region IDevice Members

        /// <summary>
        /// True only when the constructor obtained the worktype list and Dispose has not cleared
        /// it.
        /// </summary>
        public bool HasWorktypeList { get { return (worktypeList != null); } }

        /// <summary>
        /// Cast turns the generic info into the Olympus one carrying a file path. The stream opens
        /// the file read-only and lets others read it too, and the caller must dispose it.
        /// </summary>
        public Stream GetDictationFile(IDictationInfo dictationInfo)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "GetDictationFile");
            try
            {
                var _dictationInfo = dictationInfo.Cast();
                traceSource.TraceEvent(TraceEventType.Information, 0, "GetDictationFile FilePath: {0}", _dictationInfo.FilePath);
                return new FileStream(_dictationInfo.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            finally { traceSource.TraceEvent(TraceEventType.Stop, 0); }
        }

        /// <summary>
        /// Takes the length from the file system entry, not from device metadata.
        /// </summary>
        public long GetDictationSize(IDictationInfo dictationInfo)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "GetDictationSize");
            try
            {
                return new FileInfo(dictationInfo.Cast().FilePath).Length;
            }
            finally { traceSource.TraceEvent(TraceEventType.Stop, 0); }
        }

        /// <summary>
        /// Deletes the file on the mounted volume. File.Delete does not throw when the file is
        /// already gone.
        /// </summary>
        public void DeleteDictation(IDictationInfo dictationInfo)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "DeleteDictation");
            try
            {
                var _dictationInfo = dictationInfo.Cast();
                traceSource.TraceEvent(TraceEventType.Information, 0, "DeleteDictation FilePath: {0}", _dictationInfo.FilePath);
                File.Delete(_dictationInfo.FilePath);
            }
            finally { traceSource.TraceEvent(TraceEventType.Stop, 0); }
        }

        /// <summary>
        /// Replaces the root folder with a fresh OlympusRootFolder, discarding the previous tree.
        /// The legacy user prefers the DVR configuration's UserID; without that configuration it is
        /// read from the new root folder.
        /// </summary>
        public void Repopulate()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "Refresh");
            try
            {
                // Must be assigned before GetLegacyUserConfiguration is called on it in the else
                // branch.
                rootFolder = new OlympusRootFolder(this);
                string legacyUser = null;
                if (dvrConfiguration != null)
                {
                    legacyUser = dvrConfiguration.UserID;
                }
                else
                {
                    legacyUser = rootFolder.GetLegacyUserConfiguration();
                }
                LegacyUser = legacyUser;
            }
            finally { traceSource.TraceEvent(TraceEventType.Stop, 0); }
        }

        /// <summary>
        /// Nothing to do, since IsRegistered always reports true for this device type.
        /// </summary>
        public void RegisterDevice()
        {
        }

        /// <summary>
        /// Needs the DVR configuration, which is used without a null check for the clock and the
        /// user ID.
        /// </summary>
        public void SaveSettings()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "SaveSettings");
            try
            {
                // Sets the recorder's clock to the PC's local time.
                dvrConfiguration.DateAndTime = DateTime.Now;

                var volumesStandard = false;
                var volumesRemovable = false;

                // RecMode bit 0x2 sets volumesStandard and bit 0x4 sets volumesRemovable. For
                // example, 6 sets both and 2 only the first. Without recordSupportInfo both stay
                // false.
                if (recordSupportInfo != null)
                {
                    volumesStandard = ((recordSupportInfo.RecMode & 0x2) == 0x2);
                    volumesRemovable = ((recordSupportInfo.RecMode & 0x4) == 0x4);
                }

                if (dictationSetting != null)
                {
                    // SupportDSSMode bit 0x1 makes DS2 writing possible with standard volumes, and
                    // bit 0x2 allows DSS writing with removable volumes, which takes precedence.
                    // For example, 3 with RecMode 6 gives writeDSS, so DSSModeSetting 1 and format
                    // 6. Bit 0x1 alone with RecMode 2 gives writeDS2, so 0 and 0. When neither
                    // holds, the mode and format keep their old values, but the lock is still
                    // cleared and flushed.
                    var supportsDSS = ((recorderCoreInfo.SupportDSSMode & 0x1) == 0x1);
                    var writeDSS = ((recorderCoreInfo.SupportDSSMode & 0x2) == 0x2) && volumesRemovable;

                    var writeDS2 = supportsDSS && volumesStandard;

                    if (writeDSS)
                    {
                        dictationSetting.DSSModeSetting = 1; // WriteDSS
                    }
                    else if (writeDS2)
                    {
                        dictationSetting.DSSModeSetting = 0; // WriteDS2
                    }
                    dictationSetting.DSSModeLockSetting = 0;
                    dictationSetting.Flush();
                    // The recording format follows the same choice and goes to
                    // basicRecordingSetting when present, otherwise to voiceRecordInfo. Each
                    // object is flushed after its change.
                    if (basicRecordingSetting != null)
                    {
                        if (writeDSS)
                        {
                            basicRecordingSetting.RecordingFormatSetting = 6;
                        }
                        else if (writeDS2)
                        {
                            basicRecordingSetting.RecordingFormatSetting = 0;
                        }
                        basicRecordingSetting.Flush();
                    }
                    else if (voiceRecordInfo != null)
                    {
                        if (writeDSS)
                        {
                            voiceRecordInfo.RecMode = 6;
                        }
                        else if (writeDS2)
                        {
                            voiceRecordInfo.RecMode = 0;
                        }
                        voiceRecordInfo.Flush();
                    }
                }
                else if (basicRecordingSetting != null)
                {
                    // Without a dictation setting, only format 0 is written, and only when
                    // standard volumes are supported.
                    if (volumesStandard)
                    {
                        basicRecordingSetting.RecordingFormatSetting = 0;
                        basicRecordingSetting.Flush();
                    }
                }
                else if (voiceRecordInfo != null)
                {
                    if (volumesStandard)
                    {
                        voiceRecordInfo.RecMode = 0;
                        voiceRecordInfo.Flush();
                    }
                }

                dvrConfiguration.UserID = LegacyUser ?? "Olympus";

                // Saves the folder tree after the recorder objects have been updated.
                rootFolder.SaveSettings();
            }
            finally { traceSource.TraceEvent(TraceEventType.Stop, 0); }
        }

        /// <summary>
        /// Each Repopulate replaces this object, so a reference taken earlier keeps pointing at the
        /// old tree.
        /// </summary>
        public IFolder RootFolder
        {
            get
            {
                return rootFolder;            
            }
        }

        #endregion

        #region OLD

        /// <summary>
        /// The volume argument is only traced. The limit comes from the core info's maximum voice
        /// folder count, then from the folder table's template count, and the method throws when
        /// neither object was obtained.
        /// </summary>
        public int GetVolumeFolderCount(uint volume)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "GetVolumeFolderCount, volume: {0}", volume);
            try
            {
                if (recorderCoreInfo != null)
                {
                    return recorderCoreInfo.NumOfMaxVoiceFolder;
                }
                else if (folderTableInfo != null)
                {
                    return folderTableInfo.NumOfMaxFolderNameTemplate;
                }
                else { throw new InvalidOperationException("Folder count cannot be obtained."); }
            }
            finally { traceSource.TraceEvent(TraceEventType.Stop, 0); }
        }

        /// <summary>
        /// The name of a folder from the folder table; the volume argument is only traced, and it
        /// is null when the recorder has no folder table.
        /// </summary>
        public string GetVolumeFolderName(uint volume, uint folder)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "GetVolumeFolderName, volume: {0}, folder: {1}", volume, folder);
            try
            {
                if (folderTableInfo != null)
                {
                    return folderTableInfo[folder];
                }
                return null;
            }
            finally { traceSource.TraceEvent(TraceEventType.Stop, 0); }
        }

        /// <summary>
        /// Writes a folder name to the folder table, when the recorder has one.
        /// </summary>
        public void SetFolderName(uint volume, uint folder, string name)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "SetFolderName, volume: {0}, folder: {1}", volume, folder);
            try
            {
                if (folderTableInfo != null)
                {
                    folderTableInfo[folder] = name;
                    folderTableInfo.Flush();
                }
            }
            finally { traceSource.TraceEvent(TraceEventType.Stop, 0); }
        }

        /// <summary>
        /// Starts from the ready volumes and narrows them to the active medium when the recorder
        /// reports media support and an active medium. For example, SupportMediaChange 3,
        /// EnableRemovableMediaSetting 0 and ActiveMediaSetting 1, with ready volumes 0 and 1,
        /// return only volume 1. If the narrowing leaves nothing, all ready volumes are returned.
        /// </summary>
        public IEnumerable<StorageOperationVolumeModel> GetVolumes()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "GetVolumes");
            try
            {
                var result = new List<StorageOperationVolumeModel>();
                foreach (var volume in this.storageOperation.Volumes)
                {
                    var driveInfo = new DriveInfo(volume.VolumeName);
                    if (driveInfo.IsReady)
                    {
                        result.Add(volume);
                    }
                }
                bool sdCardEnabled;
                try
                {
                    if (advancedGeneralSetting != null)
                    {
                        // A setting of 0 counts as enabled. A missing setting or a read failure is
                        // also treated as enabled.
                        sdCardEnabled = (advancedGeneralSetting.EnableRemovableMediaSetting == 0);
                    }
                    else { sdCardEnabled = true; }
                }
                catch (Exception ex)
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "Could not determine if SD card is enabled: {0}", ex);
                    sdCardEnabled = true;
                }
                bool internalVolumesSupported, externalVolumesSupported;
                try
                {
                    // If recorderCoreInfo is null, the exception is caught and both flags become
                    // false, so no narrowing happens.
                    internalVolumesSupported = (recorderCoreInfo.SupportMediaChange & 0x1) == 0x1;
                    externalVolumesSupported = ((recorderCoreInfo.SupportMediaChange & 0x2) == 0x2) && sdCardEnabled;
                }
                catch (Exception ex)
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "Could not determine supported media: {0}", ex);
                    internalVolumesSupported = false;
                    externalVolumesSupported = false;
                }
                if (internalVolumesSupported || externalVolumesSupported)
                {
                    byte? activeMedia;
                    try
                    {
                        // The basic general setting is preferred over the general menu info. With
                        // neither, or on a read failure, activeMedia is null and the ready list is
                        // returned unfiltered.
                        if (basicGeneralSetting != null)
                        {
                            activeMedia = basicGeneralSetting.ActiveMediaSetting;
                        }
                        else if (generalMenuInfo != null)
                        {
                            activeMedia = generalMenuInfo.ActiveMediaSetting;
                        }
                        else { throw new InvalidOperationException("No Active Media Setting"); }
                    }
                    catch (Exception ex)
                    {
                        traceSource.TraceEvent(TraceEventType.Information, 0, "Could not determine active media: {0}", ex);
                        activeMedia = null;
                    }
                    if (activeMedia.HasValue)
                    {
                        List<StorageOperationVolumeModel> usefulVolumes = new List<StorageOperationVolumeModel>();
                        foreach (var volume in result)
                        {
                            if (volume.VolumeNumber == activeMedia)
                            {
                                // Only volume numbers 0 and 1 are recognised, 0 needing internal
                                // support and 1 external support; any other number is never added.
                                switch (volume.VolumeNumber)
                                {
                                    case 0:
                                        if (internalVolumesSupported)
                                        {
                                            usefulVolumes.Add(volume);
                                        }
                                        break;
                                    case 1:
                                        if (externalVolumesSupported)
                                        {
                                            usefulVolumes.Add(volume);
                                        }
                                        break;
                                }                                
                            }
                        }
                        if (usefulVolumes.Count() > 0)
                        {
                            return usefulVolumes;
                        }
                    }
                }
                return result;
            }
            finally { traceSource.TraceEvent(TraceEventType.Stop, 0); }
        }

        #endregion
    }
}
