namespace Solridex.InSync.ServiceProxy
{
    /// <summary>
    /// Outcome of fetching a stored item; ConnectionFailure separates unreachable service from
    /// refusal.
    /// </summary>
    public enum ContainerStatus
    {
        Success,
        Failure,
        NotFound,
        ConnectionFailure,
        /// <summary>
        /// The service refused the session token (401).
        /// </summary>
        SessionTokenError
    }
}
