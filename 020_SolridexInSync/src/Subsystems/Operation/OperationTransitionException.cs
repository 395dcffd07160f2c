using System;

namespace Solridex.InSync.Subsystems.Operation
{
    /// <summary>
    /// Raised when an operation cannot be started because another one is running and the new
    /// operation does not wait, or when an operation that is not the running one is completed.
    /// </summary>
    public class OperationTransitionException : InvalidOperationException
    {
        public OperationTransitionException(string message)
            : base(message)
        {
        }
    }
}
