/*
 * Declares upload callbacks: progress counts, per-file status, a started notice, completion of
 * each dictation, and completion of a batch with lists of failed and uploaded dictations plus
 * flags for errors and for showing or printing the dictation log.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solridex.InSync.Subsystems.UploadManagement
{
    public interface IUploadListenerSink
    {
        Task OnUploadProgressChangedAsync(int dictationsToUpload, DateTime lastUpload, bool hasUploaded, bool isUploading);
        Task OnUploadFileStatusChangedAsync(string uploadFileName, string archiveFileName);
        void OnUploadsStarted();
        Task OnUploadsCompletedAsync(List<string> failedDictations, List<string> uploadedDictations, bool hasInactiveClient, bool hasConnectionError, bool displayDictationLog, bool printDictationLog);
        Task OnUploadCompletedAsync(string trackDictation);
        void OnUploadsFailed();
        void OnUploadsInProgress();
    }
}
