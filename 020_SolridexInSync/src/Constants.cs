namespace Solridex.InSync
{
    /// <summary>
    /// Values shared by the subsystems' trace output.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Event ids passed to TraceSource.TraceEvent.
        /// </summary>
        public static class TraceEventId
        {
            public const int None = 0;
        }
    }
}
