/*
 * Presents audio files on the local workstation as a dictation device. AddDictation admits
 * existing files with a recognised MIME type, wraps each in a dictation info and hands it to the
 * root folder, which groups them into one subfolder per directory. Reads, size queries and deletes
 * take an IDictationInfo back, check through Cast that it was produced here, and then act directly
 * on its file path. Each public operation is bracketed by Start and Stop trace events, with Stop
 * in a finally block so it is logged even when the operation throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Solridex.InSync.Common;

namespace Solridex.InSync.Devices.Workstation
{
    /// <summary>
    /// An data structure for holding information about InSync Workstation devices.
    /// </summary>
    public class InSyncWorkstationDevice : IDevice, IDisposable
    {
        TraceSource traceSource;
        InSyncWorkstationRootFolder rootFolder;

        public InSyncWorkstationDevice(String id)
        {
            traceSource = new TraceSource(GetType().FullName);
            traceSource.TraceEvent(TraceEventType.Start, 0, "InSyncWorkstationDevice: {0}", id);

            try
            {
                // Id and Name must be assigned before the root folder is built, because its
                // constructor copies them as its Name and DisplayName.
                Id = id;
                Name = "InSync Workstation";
                TypeId = DeviceApiTypes.InSyncWorkstation;

                rootFolder = new InSyncWorkstationRootFolder(this);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }


        public void Dispose()
        {
        }

        #region IDevice Members

        public String Id { get; private set; }
        public String Name { get; private set; }
        public IEnumerable<String> DriveLetters { get; private set; }
        public int? TypeId { get; private set; }
        /// <summary>
        /// Evaluated afresh on every read against the current root folder; nothing is cached.
        /// </summary>
        public bool HasDictations { get { return DeviceManager.HasDictations(RootFolder); } }
        public IFolder RootFolder { get { return rootFolder; } }
        public bool IsLegacyConfigured { get { return false; } }
        public bool CanExplore { get { return false; } }
        public bool IsRegistered { get { return true; } }

        public String LegacyUser { get; set; }

        public Stream GetDictationFile(IDictationInfo dictationInfo)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "GetDictationFile");

            try
            {
                // Cast throws ArgumentNullException for null and ArgumentException for an info
                // from another device, before any file is touched.
                var inSyncWorkstationDictationInfo = dictationInfo.Cast();
                traceSource.TraceEvent(TraceEventType.Information, 0, "GetDictationFile, FilePath: {0}",
                    inSyncWorkstationDictationInfo.FilePath);

                // The caller owns the returned stream and must dispose it; FileShare.Read lets
                // other readers open the file meanwhile but blocks writers. The Stop trace fires
                // when this method returns, not when the stream is closed.
                return new FileStream(inSyncWorkstationDictationInfo.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        public long GetDictationSize(IDictationInfo dictationInfo)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "GetDictationSize");

            try
            {
                var inSyncWorkstationDictationInfo = dictationInfo.Cast();
                // FileInfo.Length throws FileNotFoundException if the file has disappeared since
                // it was added.
                return new FileInfo(inSyncWorkstationDictationInfo.FilePath).Length;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        public void DeleteDictation(IDictationInfo dictationInfo)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "DeleteDictation");

            try
            {
                var inSyncWorkstationDictationInfo = dictationInfo.Cast();
                traceSource.TraceEvent(TraceEventType.Information, 0, "DeleteDictation, filePath: {0}",
                    inSyncWorkstationDictationInfo.FilePath);

                // File.Delete does not throw when the file is already absent. The info object
                // remains in its folder's Dictations list.
                File.Delete(inSyncWorkstationDictationInfo.FilePath);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        public void SaveSettings()
        {

        }

        public void RegisterDevice()
        {

        }

        public void Repopulate()
        {

        }

        public void AddDictation(String filePath)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "AddDictation");

            try
            {
                // A path that does not exist is ignored, with no trace beyond Start and Stop.
                if (File.Exists(filePath))
                {
                    var audioType = filePath.ToMimeType();

                    // Upper-casing makes the check case-insensitive, so a result of
                    // audio/x-unknown also causes the file to be skipped.
                    if ("AUDIO/X-UNKNOWN" == audioType.ToUpperInvariant())
                    {
                        traceSource.TraceEvent(TraceEventType.Information, 0, "AddDictation, skipping filePath: {0}",
                            filePath);
                        return;
                    }

                    traceSource.TraceEvent(TraceEventType.Information, 0, "AddDictation, filePath: {0}",
                        filePath);

                    // The new info takes its DictationDate from the file's last write time at this
                    // moment.
                    var workstationDictationInfo = new InSyncWorkstationDictationInfo(filePath, audioType);
                    rootFolder.AddDictation(workstationDictationInfo);
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #endregion
    }
}
