/*
 * Top folder of the workstation device. It keeps no dictations of its own; instead it sorts each
 * added file into a child folder keyed by that file's directory path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Solridex.InSync.Devices.Workstation
{
    internal class InSyncWorkstationRootFolder : IFolder
    {
        private InSyncWorkstationDevice device;
        List<InSyncWorkstationFolder> folders;
        List<InSyncWorkstationDictationInfo> dictations;

        public InSyncWorkstationRootFolder(InSyncWorkstationDevice device)
        {
            this.device = device;
            // Reads device.Id and device.Name, so the device must set both before constructing
            // this.
            Name = device.Id;
            DisplayName = device.Name;
            folders = new List<InSyncWorkstationFolder>();
            dictations = new List<InSyncWorkstationDictationInfo>();
        }

        public string Name { get; private set; }
        public string DisplayName { get; private set; }
        public IEnumerable<IFolder> Folders { get { return folders; } }
        public IEnumerable<IDictationInfo> Dictations { get { return dictations; } }
        public string LegacyDocumentType { get; set; }
        public int? LegacyLocation { get; set; }
        public bool? IsStat { get; set; }
        public bool HasLegacyConfiguration { get { return false; } }

        public void AddDictation(InSyncWorkstationDictationInfo workstationDictationInfo)
        {
            var directory = Path.GetDirectoryName(workstationDictationInfo.FilePath);

            // The comparison is ordinal and case-sensitive: C:\Dict\a.wav and C:\Dict\b.wav share
            // the folder C:\Dict, but a file under c:\dict would get a second folder.
            var folder = folders.Where(i => i.Name == directory);

            if (folder.Count() > 0)
            {
                folder.First().AddDictation(workstationDictationInfo);
                return;
            }

            // The first file from a directory not seen before creates that directory's folder.
            var newFolder = new InSyncWorkstationFolder(device, directory);
            newFolder.AddDictation(workstationDictationInfo);
            folders.Add(newFolder);
        }
    }
}
