namespace Solridex.InSync.Subsystems.Operation
{
    /// <summary>
    /// One unit of user-visible work run through the OperationSubsystem. Description names it in
    /// traces and status; ShouldWaitWhenBusy decides whether it queues behind a running operation
    /// or is refused with an OperationTransitionException.
    /// </summary>
    public class Operation
    {
        public string Description { get; set; }

        public bool ShouldWaitWhenBusy { get; set; }
    }
}
