// Stand-in for the App Center SDK's Microsoft.AppCenter.dll (App Center is an outside analytics
// and crash reporting service that no package registry here serves). It holds only what InSync's
// AnalyticsSubsystem calls: enabling, the log level and starting the services. It keeps that
// state locally and sends nothing anywhere; events are only written to the trace output.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Info = 4
    }

    public static class AppCenter
    {
        private static readonly HashSet<Type> startedServices = new HashSet<Type>();
        private static bool isEnabled = true;

        public static LogLevel LogLevel { get; set; } = LogLevel.Info;

        /// <summary>
        /// Disabling stops every started service from recording until it is enabled again.
        /// </summary>
        public static Task SetEnabledAsync(bool enabled)
        {
            isEnabled = enabled;
            return Task.CompletedTask;
        }

        /// <summary>
        /// The app secret is not sent anywhere; a blank one starts nothing, as in the SDK.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            if (string.IsNullOrWhiteSpace(appSecret))
            {
                Trace.TraceWarning("AppCenter: an app secret is required to start services.");
                return;
            }
            lock (startedServices)
            {
                foreach (var service in services)
                {
                    startedServices.Add(service);
                }
            }
            Trace.TraceInformation("AppCenter: started {0}", string.Join(", ", services.Select(i => i.Name)));
        }

        /// <summary>
        /// True once the service was started and while App Center is enabled.
        /// </summary>
        internal static bool IsRecording(Type service)
        {
            lock (startedServices)
            {
                return isEnabled && startedServices.Contains(service);
            }
        }
    }
}
