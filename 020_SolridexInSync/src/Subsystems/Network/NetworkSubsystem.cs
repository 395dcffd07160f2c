/*
 * Tracks whether the machine has a network connection and passes each change of that state to the
 * registered listeners on the WPF dispatcher given to Initialize. The constructor and Initialize
 * each take a snapshot from NetworkInterface. After Initialize, every NetworkAvailabilityChanged
 * event is queued onto that dispatcher, where NetworkStatus is compared, updated and broadcast, so
 * status changes and notifications happen on the dispatcher thread. Initialize must run before any
 * event can be handled, and Dispose unsubscribes.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using Solridex.InSync.Common;

namespace Solridex.InSync.Subsystems.Network
{
    /// <summary>
    /// Follows whether a network connection is available and tells the listeners on the
    /// application's dispatcher whenever that changes.
    /// </summary>
    public class NetworkSubsystem
    {
        private TraceSource traceSource;
        private Dispatcher appDispatcher;
        /// <summary>
        /// A HashSet, so a listener added twice is held once and told once.
        /// </summary>
        private HashSet<INetworkSubsystemListener> observers = new HashSet<INetworkSubsystemListener>();

        public NetworkSubsystem()
        {
            traceSource = new TraceSource(GetType().FullName);
            // Gives a status readable before Initialize; Initialize takes it again.
            NetworkStatus = GetNetworkStatus();
        }

        public InternetStatus NetworkStatus { get; private set; }

        public void Initialize(Dispatcher appDispatcher)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "Initialize");
            try
            {
                this.appDispatcher = appDispatcher;
                // Refreshed because availability may have changed since construction, and events
                // raised before the subscription below are never seen.
                NetworkStatus = GetNetworkStatus();
                // Subscribed only after appDispatcher is set, because the handler needs it.
                NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        public void Dispose()
        {
            NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
        }

        public void AddListener(INetworkSubsystemListener sink)
        {
            if (!observers.Add(sink))
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot add listener. It is already in queue.");
            }
        }

        public void RemoveListener(INetworkSubsystemListener sink)
        {
            if (!observers.Remove(sink))
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot remove listener. It does not exist in queue.");
            }
        }

        private static InternetStatus GetNetworkStatus()
        {
            return NetworkInterface.GetIsNetworkAvailable() ? InternetStatus.Active : InternetStatus.Unavailable;
        }

        /// <summary>
        /// Raised on a thread-pool thread; listeners are called on the dispatcher, and only when
        /// the status really changed.
        /// </summary>
        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // InvokeAsync queues the work without blocking the thread-pool thread that raised the
            // event.
            appDispatcher.InvokeAsync(() =>
            {
                var status = e.IsAvailable ? InternetStatus.Active : InternetStatus.Unavailable;
                // Repeated events with the same availability, for example two in a row reporting
                // Active, notify nobody.
                if (status == NetworkStatus)
                {
                    return;
                }

                NetworkStatus = status;
                traceSource.TraceEvent(TraceEventType.Information, 0, "Network status: {0}", status);
                // The ToList copy lets a listener add or remove listeners during its callback
                // without breaking the enumeration.
                observers.ToList().ForEach(i => i.NetworkStatusChanged(status));
            });
        }
    }
}
