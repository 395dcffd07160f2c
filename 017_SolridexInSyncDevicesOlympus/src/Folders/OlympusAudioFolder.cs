/*
 * Represents one numbered audio folder on a recorder volume and turns the files directly inside it
 * into dictation records. The constructor reads the folder's display name from the owning device,
 * and SaveSettings writes it back after the DisplayName setter has cut it to at most 16
 * characters. Dictations opens the DSS header library for one whole scan, reads each recognised
 * audio file's header through GetOlympusDictationInfo, and closes the library in a finally block.
 * The legacy user text is kept in a plain file inside the folder; every folder can read it, but
 * only folder 1 writes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DSS.DssFormat;
using Solridex.InSync.Common;

namespace Solridex.InSync.Devices.Olympus.Folders
{
	internal class OlympusAudioFolder : IOlympusVolumeFolder
	{
		#region Member Variables

		private OlympusDevice device;
		private uint volumeNumber;
		private uint folderNumber;
		private string folderPath;
		private string displayName;
		/// <summary>
		/// Used only when the device has a worktype list; otherwise LegacyDocumentType reads and
		/// writes DisplayName instead of this field.
		/// </summary>
		private string legacyDocumentType;

		#endregion

		public OlympusAudioFolder(OlympusDevice device, uint volumeNumber, uint folderNumber, string folderPath)
		{
			this.device = device;
			this.volumeNumber = volumeNumber;
			this.folderNumber = folderNumber;
			this.folderPath = folderPath;
			// Name is fixed as "Folder" plus the number, for example "Folder 2", while DisplayName
			// comes from the device.
			this.Name = string.Format("Folder {0}", folderNumber);
		    this.DisplayName = this.device.GetVolumeFolderName(this.volumeNumber, this.folderNumber);
		}

		#region IDssFolder implementation

		public string Name { get; private set; }

		public string DisplayName
		{
            get
            {
                return this.displayName;
            }

            private set
            {
                // A non-blank name longer than 16 characters is cut, so "Cardiology Dictations A"
                // becomes "Cardiology Dicta"; null, empty or whitespace values are stored
                // unchanged.
                if (!string.IsNullOrWhiteSpace(value))
                    {
                        if (value.Length > 16)
                        {
                            value = value.Substring(0, 16);
                        }

                        this.displayName = value;
                    }
                else
                {
                    this.displayName = value;
                }

            }
		}

		public string GetLegacyUserConfiguration()
		{
            // Returns the trimmed file text, or null when the file is missing or holds only
            // whitespace, so callers can treat null as having no configuration in this folder.
            string solridexFile = Path.Combine(this.folderPath, LegacyDeviceTextType.Solridex.FileName);
            if (File.Exists(solridexFile))
            {
                string user = File.ReadAllText(solridexFile);

                if (!string.IsNullOrWhiteSpace(user))
                {
                    return user.Trim();
                }
            }

            return null;
		}

        public void SaveLegacyConfiguration()
        {
			// We save this only in the first folder, since the User configuration is common to all folders
			if (this.folderNumber == 1)
			{
				// Existing legacy files are removed before writing, so the folder is left with
				// only the new user file; a null LegacyUser is written as just "\n".
				DeviceManager.RemoveLegacyDirectoryFiles(this.folderPath);
				var userConfiguration = this.device.LegacyUser ?? string.Empty;
				userConfiguration += "\n"; // The recorder would save line-feed
				DeviceManager.CreateLegacyDirectoryFile(this.folderPath, LegacyDeviceTextType.Solridex, userConfiguration);
			}
        }

		public void SaveSettings()
		{
			// A null or whitespace DisplayName is sent to the device as an empty string.
			if (!string.IsNullOrWhiteSpace(this.DisplayName))
			{
				this.device.SetFolderName(this.volumeNumber, this.folderNumber, this.DisplayName);
				return;
			}
			this.device.SetFolderName(this.volumeNumber, this.folderNumber, string.Empty);
		}

		public IEnumerable<IFolder> Folders
		{
			get { return Enumerable.Empty<IFolder>(); }
		}

        public IEnumerable<IDictationInfo> Dictations
        {
            get
            {
                var dictations = new List<IDictationInfo>();

                // Initialisation covers the whole scan, and DssHeaderFinalize in the finally runs
                // whether the scan succeeds, throws, or initialisation failed.
                DssHeaderResult result = DssHeaderControl.DssHeaderInitialize();

                try
                {
                    if (result == DssHeaderResult.DSS_Normal)
                    {
                        var folder = new DirectoryInfo(this.folderPath);
                        // Subfolders are not searched; files whose media type is not one of the
                        // four audio types give null and are left out.
                        var files = folder.GetFiles("*.*", SearchOption.TopDirectoryOnly);

                        foreach (var file in files)
                        {
                            OlympusDictationInfo dictationInfo = GetOlympusDictationInfo(file.FullName);

                            if (dictationInfo != null)
                            {
                                dictations.Add(dictationInfo);
                            }
                        }
                    }
                    else
                    {
                        throw new DictationReadException("An unexpected error occured while retrieving dictations from the Olympus Device. Please make sure you have DSS Player installed.");
                    }
                }
                finally
                {
                    DssHeaderControl.DssHeaderFinalize();
                }

                return dictations;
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

        private static OlympusDictationInfo GetOlympusDictationInfo(string filePath)
        {
            OlympusDictationInfo dictationInfo = null;

            string mediaType = filePath.ToMimeType();
            // Upper-casing makes the type check case-insensitive, while MediaType keeps the casing
            // returned by ToMimeType.
            string upperMediaType = mediaType.ToUpperInvariant();
            if (upperMediaType == "AUDIO/X-DSS" || upperMediaType == "AUDIO/X-DS2" || upperMediaType == "AUDIO/MPEG" || upperMediaType == "AUDIO/X-MS-WMA")
            {
                using (DssHeaderControl headerControl = DssHeaderControl.GetHeaderControl(filePath))
                {
                    DssHeaderInfo headerInfo;
                    DssOptionalInfo optionalInfo;

                    headerControl.GetHeaderInfo(out headerInfo);
                    headerControl.GetOptionalHeaderInfo(out optionalInfo);

                    // A dictation is urgent when the header priority is emergency or the notes are
                    // exactly "STAT", compared case-sensitively.
                    bool isStat = (headerControl.PriorityStatus == DssPriorityStatus.DSS_PRIORITY_EMERGENCY) || (headerControl.Notes == "STAT");

                    DateTime recordingStartDateTime = headerControl.RecStartDateTime;
                    // A missing start time (DateTime.MinValue) falls back to the file's last write
                    // time and then to the current time, so the recorded date is never
                    // DateTime.MinValue.
                    if (recordingStartDateTime.Equals(DateTime.MinValue))
                    {
                        recordingStartDateTime = File.GetLastWriteTime(filePath);
                    }
                    if (recordingStartDateTime.Equals(DateTime.MinValue))
                    {
                        recordingStartDateTime = DateTime.Now;
                    }

                    string docType = headerControl.WorkTypeID;
                    string user = headerControl.AuthorID;

					// The DateTime converts implicitly to the DateTimeOffset? property, using the
					// local offset unless its Kind is UTC.
					dictationInfo = new OlympusDictationInfo
					{
						FilePath = filePath,
						MediaType = mediaType,
						DictationDate = recordingStartDateTime,
						IsStat = isStat,
						User = user,
						DocumentType = docType,
						Location = null
					};
                }
            }
            return dictationInfo;
        }
        #region Legacy

        public string LegacyDocumentType
        {
            get
            {
                // HasWorktypeList is checked on every read and write; without a list, the document
                // type is the display name and is limited to 16 characters.
                return this.device.HasWorktypeList ? legacyDocumentType : this.DisplayName;
            }

            set
            {
                if (this.device.HasWorktypeList)
                {
                    legacyDocumentType = value;
                }
                else
                {
                    this.DisplayName = value;
                }
            }
        }

        public int? LegacyLocation { get; set; }

        public bool? IsStat { get; set; }

        public bool HasLegacyConfiguration
        {
            get
            {
                // True whenever the effective document type, from the field or the display name,
                // is non-blank.
                return !string.IsNullOrWhiteSpace(this.LegacyDocumentType);
            }
        }
        #endregion
        #endregion
    }
}
