using System.Diagnostics;

namespace Solridex.InSync
{
    public static class TraceSourceExtensions
    {
        /// <summary>
        /// Traces an event with no id and no message, as the closing Stop of a Start/Stop pair.
        /// </summary>
        public static void TraceEvent(this TraceSource traceSource, TraceEventType eventType)
        {
            traceSource.TraceEvent(eventType, Constants.TraceEventId.None);
        }
    }
}
