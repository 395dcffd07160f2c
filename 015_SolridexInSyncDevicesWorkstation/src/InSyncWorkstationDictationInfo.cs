/*
 * Holds one workstation audio file's path, media type and last write time as a dictation record,
 * created by the device each time a file is added.
 */
using System;
using System.IO;

namespace Solridex.InSync.Devices.Workstation
{
    internal class InSyncWorkstationDictationInfo : IDictationInfo
    {
        public InSyncWorkstationDictationInfo(String filePath, String mediaType)
        {
            FilePath = filePath;
            MediaType = mediaType;
            // The local last write time converts implicitly to a DateTimeOffset carrying the local
            // offset.
            DictationDate = File.GetLastWriteTime(filePath);
        }

        public String FilePath { get; internal set; }

        public String Name { get { return Path.GetFileName(FilePath); } }

        public String MediaType { get; internal set; }

        public String DocumentType { get; internal set; }
        public String Location { get; internal set; }
        public String User { get; internal set; }
        public Boolean IsStat { get; internal set; }

        public DateTimeOffset? DictationDate { get; internal set; }

        public String Barcode { get; internal set; }
        public String PatientID { get; internal set; }


        public IDictationInfo Clone()
        {
            // MemberwiseClone makes a shallow copy; every field is a string or a value type.
            return (IDictationInfo)MemberwiseClone();
        }
    }
}
