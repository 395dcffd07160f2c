// Stand-in for the App Center SDK's Microsoft.AppCenter.Analytics.dll. Only TrackEvent, which
// InSync's AnalyticsSubsystem calls; events are written to the trace output and sent nowhere.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        /// <summary>
        /// Nothing is recorded unless Analytics was started and App Center is enabled.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.IsRecording(typeof(Analytics)))
            {
                return;
            }
            var text = properties == null ? string.Empty : string.Join(", ", properties.Select(i => i.Key + "=" + i.Value));
            Trace.TraceInformation("AppCenter Analytics: {0} {1}", name, text);
        }
    }
}
