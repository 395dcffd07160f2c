/*
 * Represents one directory of dictations beneath the workstation root folder. The root folder
 * creates it the first time a file from that directory is added, and later files from the same
 * directory are appended here.
 */
using System;
using System.Collections.Generic;

namespace Solridex.InSync.Devices.Workstation
{
    internal class InSyncWorkstationFolder : IFolder
    {
        private InSyncWorkstationDevice device;
        List<InSyncWorkstationFolder> folders;
        List<InSyncWorkstationDictationInfo> dictations;

        public InSyncWorkstationFolder(InSyncWorkstationDevice device, String path)
        {
            this.device = device;
            // Name holds the full directory path, and the root folder matches incoming files
            // against it, so it must stay exactly as it was passed in.
            Name = path;
            DisplayName = path;
            folders = new List<InSyncWorkstationFolder>();
            dictations = new List<InSyncWorkstationDictationInfo>();
        }

        public string Name { get; private set; }
        public string DisplayName { get; private set; }
        /// <summary>
        /// No shown code adds subfolders, so this list stays empty and the folder acts as a leaf.
        /// </summary>
        public IEnumerable<IFolder> Folders { get { return folders; } }
        public IEnumerable<IDictationInfo> Dictations { get { return dictations; } }
        public string LegacyDocumentType { get; set; }
        public int? LegacyLocation { get; set; }
        public bool? IsStat { get; set; }
        public bool HasLegacyConfiguration { get { return false; } }

        public void AddDictation(InSyncWorkstationDictationInfo workstationDictationInfo)
        {
            dictations.Add(workstationDictationInfo);
        }
    }
}
