/*
 * Represents a recorder volume's root folder, which holds no dictations itself and groups the
 * numbered audio folders found beneath it. The constructor builds the child list once. Saving
 * settings and legacy configuration is passed to each child in order, and the legacy user text is
 * read from the first child that has one.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using olydvmgr;

namespace Solridex.InSync.Devices.Olympus.Folders
{
	internal class OlympusRecorderFolder : IOlympusVolumeFolder 
	{
		private OlympusDevice device;
		private uint volumeNumber;
		private string folderPath;
		private List<OlympusAudioFolder> folders;

		public OlympusRecorderFolder(OlympusDevice device, uint volumeNumber, string folderPath)
		{
			this.device = device;
			this.volumeNumber = volumeNumber;
			this.folderPath = folderPath;
			this.Name = Path.GetFileName(folderPath);
			this.DisplayName = this.Name;

			this.folders = new List<OlympusAudioFolder>();
            
			var rootDirectory = new DirectoryInfo(folderPath);
			// Subdirectories matching FOLDER_* are sorted by name and numbered from 1, stopping at
			// the device's folder count; with a count of 3 and five such directories, only the
			// first three names become folders 1 to 3, and fewer directories give fewer folders.
			uint folderNumber = 0;

			var folderCount = device.GetVolumeFolderCount(this.volumeNumber);

			foreach (var i in rootDirectory.GetDirectories("FOLDER_*", SearchOption.TopDirectoryOnly).OrderBy(i => i.Name))
			{
				if (folderNumber >= folderCount)
				{
					break;
				}

				folderNumber++;
				folders.Add(new OlympusAudioFolder(device, this.volumeNumber, folderNumber, i.FullName));
			}
		}

		#region IOlympusVolumeFolder implementation
		public string Name { get; private set; }
		public string DisplayName { get; set; }
		public string GetLegacyUserConfiguration()
		{
		    // Children are queried in folder order and the first non-null text wins, so if folder
		    // 1's file is missing or blank, folder 2's text is used.
		    return this.folders
                .Select(audioFolder => audioFolder.GetLegacyUserConfiguration())
                .FirstOrDefault(configuration => configuration != null);
		}

		public void SaveLegacyConfiguration()
        {
            // Each child decides for itself; only the child numbered 1 writes anything.
            this.folders.ForEach(audioFolder => audioFolder.SaveLegacyConfiguration());
		}

		public void SaveSettings()
		{
		    foreach (var audioFolder in this.folders)
		    {
		        audioFolder.SaveSettings();
		    }
		}

		public IEnumerable<IFolder> Folders
		{
			get
			{
                if (this.folders != null)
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
				// There are no dictations in the root folder.
				return Enumerable.Empty<IDictationInfo>();
			}
		}

		private IEnumerable<FileInfo> Files
		{
			get
			{
				var directory = new DirectoryInfo(this.folderPath);
				return directory.GetFiles("*.*", SearchOption.TopDirectoryOnly);
			}
		}

		public string LegacyDocumentType { get; set; }
		public int? LegacyLocation { get; set; }
		public bool? IsStat { get; set; }
		/// <summary>
		/// The root never reports a legacy configuration, so the legacy properties above only store
		/// whatever is assigned to them.
		/// </summary>
		public bool HasLegacyConfiguration
		{
			get { return false; }
		}
		#endregion
	}
}
