using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Solridex.InSync.Subsystems.Operation
{
    /// <summary>
    /// Runs one operation at a time. An operation that should wait when busy queues behind the
    /// running one; any other operation is refused while one is running. Listeners are told when an
    /// operation starts and when it completes.
    /// </summary>
    public class OperationSubsystem
    {
        private TraceSource traceSource;
        private SemaphoreSlim semaphore;
        private HashSet<IOperationSubsystemSink> observers = new HashSet<IOperationSubsystemSink>();
        private Operation currentOperation;

        public OperationSubsystem()
        {
            traceSource = new TraceSource(GetType().FullName);
            semaphore = new SemaphoreSlim(1, 1);
        }

        /// <summary>
        /// Waits for the running operation to complete when the operation should wait when busy,
        /// otherwise throws OperationTransitionException at once. A listener that fails while the
        /// operation starts leaves no operation running.
        /// </summary>
        public async Task StartOperationAsync(Operation operation, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "StartOperationAsync: {0}", operation.Description);
            try
            {
                if (operation.ShouldWaitWhenBusy)
                {
                    await semaphore.WaitAsync(cancellationToken);
                }
                else if (!await semaphore.WaitAsync(TimeSpan.Zero, cancellationToken))
                {
                    throw new OperationTransitionException(
                        string.Format("Cannot start \"{0}\" while \"{1}\" is running.", operation.Description, currentOperation?.Description));
                }

                currentOperation = operation;
                try
                {
                    await Task.WhenAll(observers.ToList().Select(i => i.StartingOperationAsync(this, operation)));
                }
                catch
                {
                    currentOperation = null;
                    semaphore.Release();
                    throw;
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Only the running operation can be completed. The next waiting operation starts once the
        /// listeners have been told, even when one of them fails.
        /// </summary>
        public async Task CompleteOperationAsync(Operation operation)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "CompleteOperationAsync: {0}", operation.Description);
            try
            {
                if (!object.ReferenceEquals(currentOperation, operation))
                {
                    throw new OperationTransitionException(
                        string.Format("Cannot complete \"{0}\" because it is not running.", operation.Description));
                }

                try
                {
                    await Task.WhenAll(observers.ToList().Select(i => i.CompletingOperationAsync(this, operation)));
                }
                finally
                {
                    currentOperation = null;
                    semaphore.Release();
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        public void AddListener(IOperationSubsystemSink sink)
        {
            if (!observers.Add(sink))
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot add listener. It is already in queue.");
            }
        }

        public void RemoveListener(IOperationSubsystemSink sink)
        {
            if (!observers.Remove(sink))
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot remove listener. It does not exist in queue.");
            }
        }
    }
}
