/*
 * Wraps a caller's work between StartOperationAsync and CompleteOperationAsync on the operation
 * subsystem, so an operation that was started is also completed even when the work throws. If
 * starting fails, the work never runs and completion is not attempted. An exception from the work
 * is held until completion has finished and is then rethrown. An exception from completion itself
 * propagates instead.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Solridex.InSync.Subsystems.Operation;

namespace Solridex.InSync
{
    public static class OperationSubsystemExtensions
    {
        public static async Task ExecuteAsync(
            this OperationSubsystem operationSubsystem,
            Operation operation,
            Func<Operation, Task> func)
        {
            try
            {
                await operationSubsystem.StartOperationAsync(operation, CancellationToken.None);
            }
            catch
            {
                throw;
            }

            // Captured rather than allowed to propagate, so the completion step below still runs.
            Exception funcException = null;
            try
            {
                await func(operation);
            }
            catch (Exception exception)
            {
                funcException = exception;
            }

            try
            {
                await operationSubsystem.CompleteOperationAsync(operation);
            }
            catch { throw; }

            if (funcException != null) { throw funcException; }
        }

        public static async Task<T> ExecuteAsync<T>(
            this OperationSubsystem operationSubsystem,
            Operation operation,
            Func<Operation, Task<T>> func)
        {
            try
            {
                await operationSubsystem.StartOperationAsync(operation, CancellationToken.None);
            }
            catch
            {
                throw;
            }

            Exception funcException = null;
            T result;
            try
            {
                result = await func(operation);
            }
            catch (Exception exception)
            {
                funcException = exception;
                // This value is never returned, because the held exception is rethrown first.
                result = default(T);
            }

            try
            {
                await operationSubsystem.CompleteOperationAsync(operation);
            }
            catch { throw; }

            if (funcException != null) { throw funcException; }

            return result;
        }
    }
}
