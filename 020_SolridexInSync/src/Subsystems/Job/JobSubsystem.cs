/*
 * Tracks the single dictation that is currently active and broadcasts its activation and
 * deactivation to registered listeners. ActivateDictationAsync runs the listeners' activating
 * hooks, stores the dictation, then runs their activated hooks. DeactivateDictationAsync does the
 * reverse, then in the background asks every listener whether dictation can start and, if all
 * agree, tells them it can. Each broadcast calls every listener concurrently on a snapshot of the
 * listener set and waits for all of them. Failures are traced and rethrown as
 * InvalidOperationException, except in the background ready check, where they are only traced.
 */
using Solridex.InSync.ViewModels;
using Solridex.InSync.Subsystems.Operation;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;

namespace Solridex.InSync.Subsystems.Job
{

    public class JobSubsystem
    {

        /// <summary>
        /// Changes only between the two phases of each broadcast. During the activating and
        /// deactivating hooks it still holds the old value; during the activated and deactivated
        /// hooks it holds the new one.
        /// </summary>
        private RecordedDictationViewModel currentDictation = null;

        /// <summary>
        /// Named after the runtime type's full name, so trace listeners and switches can be
        /// configured for this class by that name.
        /// </summary>
        private TraceSource traceSource = null;

        public JobSubsystem()
        {
            traceSource = new TraceSource(this.GetType().FullName);
        }

        public void Initialize()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "Initialize");
            try
            {
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop);
            }
        }

        public RecordedDictationViewModel GetCurrentDictation()
        {
            return this.currentDictation;
        }

        /// <summary>
        /// If an activating hook fails, nothing is stored and the exception is wrapped. If an
        /// activated hook fails after the dictation was stored, the 'assigned' flag makes this
        /// method call DeactivateDictationAsync to undo the activation before wrapping. The
        /// cancellation token is passed only to the activating hooks.
        /// </summary>
        public async Task ActivateDictationAsync(RecordedDictationViewModel dictation, Operation.Operation operation, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "ActivateDictationAsync");
            var assigned = false;
            try
            {
                await this.OnDictationActivatingAsync(dictation, operation, cancellationToken);
                this.currentDictation = dictation;
                assigned = true;
                await this.OnDictationActivatedAsync(dictation);
            }
            catch(Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception during activation in {nameof(ActivateDictationAsync)}: {ex}");
                if (assigned)
                {
                    try
                    {
                        await this.DeactivateDictationAsync(operation);
                    }
                    catch(Exception cleanupEx)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception during deactivate in {nameof(ActivateDictationAsync)}: {cleanupEx}");
                    }
                }
                // The caught exception is only traced, not attached as the inner exception, so
                // callers see only this message.
                throw new InvalidOperationException("Unable to activate dictation");
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop);
            }
        }

        /// <summary>
        /// Deactivates whatever is current; if nothing is active, the hooks receive null. The order
        /// is: deactivating hooks, clear the field, deactivated hooks.
        /// </summary>
        public async Task DeactivateDictationAsync(Operation.Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "DeactivateDictationAsync");
            try
            {
                var dictation = this.currentDictation;

                await this.OnDictationDeactivatingAsync(dictation, operation);
                this.currentDictation = null;
                await this.OnDictationDeactivatedAsync(dictation);

                // The ready check runs on the thread pool and is not awaited, so this method
                // returns before listeners are asked. Its errors are traced inside
                // SendDictationReadyMessageAsync and never reach this caller. The check starts
                // only if both deactivation phases succeeded.
                Task.Run(async () => { await SendDictationReadyMessageAsync(); });
            }
            catch(Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception during deactivation in {nameof(DeactivateDictationAsync)}: {ex}");
                throw new InvalidOperationException("Unable to deactivate dictation");
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop);
            }
        }

        private async Task SendDictationReadyMessageAsync()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(SendDictationReadyMessageAsync));
            try
            {
                // OnReadyForDictation runs only when every listener reports ready. With no
                // listeners the check passes, and the broadcast reaches nobody.
                if (!await this.IsReadyForDictationAsync())
                {
                    return;
                }

                await this.OnReadyForDictation();
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(SendDictationReadyMessageAsync)}: {ex}");
                return;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop);
            }
        }

        /// <summary>
        /// The set's default equality decides what counts as a duplicate listener. The order in
        /// which listeners are called is not defined.
        /// </summary>
        private HashSet<IJobSubsystemListener> observers = new HashSet<IJobSubsystemListener>();

        public void AddListener(IJobSubsystemListener sink)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "AddListener");
            try
            {
                // HashSet.Add would ignore a duplicate anyway; this check only adds a warning
                // trace.
                if (this.observers.Contains(sink))
                {
                    this.traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot add listener. It is already in queue.");
                    return;
                }

                this.observers.Add(sink);

            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop);
            }
        }

        public void RemoveListener(IJobSubsystemListener sink)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "RemoveListener");
            try
            {
                // Removing a listener that is not registered changes nothing apart from the
                // warning trace.
                if (!this.observers.Remove(sink))
                {
                    this.traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot remove listener. It does not exist in queue.");
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop);
            }
        }

        /// <summary>
        /// ToList takes a snapshot, so a hook that adds or removes listeners does not modify the
        /// set while it is being enumerated. Every hook is started before any is awaited; if one
        /// faults, the await rethrows only after all of them have finished.
        /// </summary>
        private async Task OnDictationActivatingAsync(RecordedDictationViewModel dictation, Operation.Operation operation, CancellationToken cancellationToken)
        {
            await Task.WhenAll(this.observers.ToList().Select(i => i.OnDictationActivatingAsync(dictation, operation, cancellationToken)));
        }
        private async Task OnDictationDeactivatingAsync(RecordedDictationViewModel dictation, Operation.Operation operation)
        {
            await Task.WhenAll(this.observers.ToList().Select(i => i.OnDictationDeactivatingAsync(dictation, operation)));
        }

        private async Task OnDictationActivatedAsync(RecordedDictationViewModel dictation)
        {
            await Task.WhenAll(this.observers.ToList().Select(i => i.OnDictationActivatedAsync(dictation)));
        }
        private async Task OnDictationDeactivatedAsync(RecordedDictationViewModel dictation)
        {
            await Task.WhenAll(this.observers.ToList().Select(i => i.OnDictationDeactivatedAsync(dictation)));
        }

        private async Task<bool> IsReadyForDictationAsync()
        {
            // A single false makes the result false. A listener that throws faults the whole
            // check, and SendDictationReadyMessageAsync then traces the error and sends nothing.
            return (await Task.WhenAll(this.observers.ToList().Select(i => i.IsReadyForDictationAsync()))).All(i => i == true);
        }

        private async Task OnReadyForDictation()
        {
            await Task.WhenAll(this.observers.ToList().Select(i => i.OnReadyForDictationAsync()));
        }
    }
}
