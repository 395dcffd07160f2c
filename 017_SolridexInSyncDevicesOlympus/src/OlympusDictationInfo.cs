/*
 * Holds the metadata for one dictation file; Name is derived from FilePath each time it is read.
 */
using System;
using System.IO;

namespace Solridex.InSync.Devices.Olympus
{
	internal class OlympusDictationInfo : IDictationInfo
	{
        #region IDictationInfo Members
        public string FilePath { get; internal set; }

        public string Name { get { return Path.GetFileName(this.FilePath); } }

		public string MediaType { get; internal set; }

		public string DocumentType { get; internal set; }

		public string User { get; internal set; }

        public bool IsStat { get; internal set; }

        public string Location { get; internal set; }

        public DateTimeOffset? DictationDate { get; internal set; }

        public string Barcode { get; internal set; }

        public string PatientID { get; internal set; }

        public IDictationInfo Clone()
        {
            // The shallow copy does not depend on the original afterwards, because every field is
            // a string, a bool or a nullable value.
            return (IDictationInfo)this.MemberwiseClone();
        }
		#endregion
	}
}
