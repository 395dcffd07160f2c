/*
 * Declares the hooks for a dictation's lifecycle: paired activating/activated and
 * deactivating/deactivated calls, plus a readiness check and its notification.
 */
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.ViewModels;
using System.Threading;
using System.Threading.Tasks;

namespace Solridex.InSync.Subsystems.Job
{
    public interface IJobSubsystemListener
    {
        /// <summary>
        /// Operation.Operation is fully qualified because, inside Solridex.InSync.Subsystems.Job, a
        /// bare Operation resolves to the sibling namespace. This is the only step that can be
        /// cancelled.
        /// </summary>
        Task OnDictationActivatingAsync(RecordedDictationViewModel dictation, Operation.Operation operation, CancellationToken cancellationToken);
        Task OnDictationActivatedAsync(RecordedDictationViewModel dictation);
        Task OnDictationDeactivatingAsync(RecordedDictationViewModel dictation, Operation.Operation operation);
        Task OnDictationDeactivatedAsync(RecordedDictationViewModel dictation);
        Task<bool> IsReadyForDictationAsync();
        Task OnReadyForDictationAsync();
    }
}
