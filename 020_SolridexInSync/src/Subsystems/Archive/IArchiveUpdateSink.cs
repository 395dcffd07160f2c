/*
 * Reports how an archive update ended. A completed update passes the archived dictations and a
 * search cancellation token; a failed or cancelled update passes nothing.
 */
using System.Collections.Generic;
using System.Threading;

namespace Solridex.InSync.Subsystems.Archive
{
    public interface IArchiveUpdateSink
    {
        void OnUpdateComplete(IEnumerable<InSyncDictationInfo> archivedDictations, CancellationToken searchCancellationToken);
        void OnUpdateFailed();
        void OnUpdateCancelled();
    }
}
