/*
 * Declares callbacks around an operation: awaited start and completion, with synchronous status
 * text between them, each naming the reporting subsystem.
 */
using System.Threading.Tasks;

namespace Solridex.InSync.Subsystems.Operation
{
    public interface IOperationSubsystemSink
    {
        Task StartingOperationAsync(OperationSubsystem operationSubsystem, Operation operation);
        void UpdatedOperationStatus(OperationSubsystem operationSubsystem, Operation operation, string status);
        Task CompletingOperationAsync(OperationSubsystem operationSubsystem, Operation operation);
    }
}
