// Stand-in for the App Center SDK's Microsoft.AppCenter.Crashes.dll. Only TrackError, which
// InSync's AnalyticsSubsystem calls; errors are written to the trace output and sent nowhere.
using System;
using System.Diagnostics;

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        /// <summary>
        /// Nothing is recorded unless Crashes was started and App Center is enabled.
        /// </summary>
        public static void TrackError(Exception exception)
        {
            if (!AppCenter.IsRecording(typeof(Crashes)))
            {
                return;
            }
            Trace.TraceError("AppCenter Crashes: {0}", exception);
        }
    }
}
