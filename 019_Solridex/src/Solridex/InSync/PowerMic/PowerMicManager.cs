/*
 * Keeps the set of connected PowerMic devices and passes their events on to registered listeners.
 * InitializeAsync creates the USB device manager and subscribes to its connect event, then adds
 * the devices already attached. Each accepted device is wrapped in a PowerMic that is given this
 * manager as its sink. Button, scan and disconnect callbacks therefore come back through the
 * IPowerMicSink members. Every notification calls all listeners concurrently over a snapshot of
 * the listener set and waits for them together. The devices and observers sets are shared by all
 * of these paths, and a device leaves the set before it is disposed.
 */
using PIA.POWERMICCTRLLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Solridex.InSync.PowerMic
{
    using Microphones;

    public partial class PowerMicManager
        : IPowerMicSink
        , IMicrophoneManager
        , IDisposable
    {
        /// <summary>
        /// A HashSet holds a listener at most once; AddListener checks first only so it can log a
        /// warning for a duplicate.
        /// </summary>
        private HashSet<IMicrophoneManagerListener>     observers;
        /// <summary>
        /// The PowerMic objects the manager created and owns. Each one is disposed when it is taken
        /// out of this set.
        /// </summary>
        private HashSet<PowerMic>                       devices;

        /// <summary>
        /// Stays null until InitializeAsync runs, so device enumeration and connect events depend
        /// on InitializeAsync being called first.
        /// </summary>
        private USBDeviceMgr                            deviceManager;
        private readonly TraceSource                   traceSource;

        private bool                                    isDisposed;

        /// <summary>
        /// Button callbacks from a PowerMic are forwarded unchanged; the enum conversion and
        /// listener fan-out happen in OnMicrophoneButtonPressedAsync.
        /// </summary>
        async Task IPowerMicSink.OnPowerMicButtonPressedAsync(PowerMic device, PowerMicButtonFunction buttonFunction)
        {
            await OnMicrophoneButtonPressedAsync(device, buttonFunction);
        }

        async Task IPowerMicSink.OnPowerMicButtonReleasedAsync(PowerMic device, PowerMicButtonFunction buttonFunction)
        {
            await OnMicrophoneButtonReleasedAsync(device, buttonFunction);
        }

        /// <summary>
        /// Unlike the other sink callbacks, disconnect catches failures from removal or from
        /// listener notification. It logs the failure and then reports it to listeners as a
        /// disconnect failure instead of throwing back into the device.
        /// </summary>
        async Task IPowerMicSink.OnPowerMicDisconnectedAsync(PowerMic device)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(IPowerMicSink.OnPowerMicDisconnectedAsync));
            try
            {
                await RemoveDeviceAsync(device);
            }
            catch(Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(IPowerMicSink.OnPowerMicDisconnectedAsync), ex);
                await OnMicrophoneDisconnectFailedAsync();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        async Task IPowerMicSink.OnPowerMicScanStartedAsync(PowerMic device)
        {
            await OnMicrophoneScanStartedAsync(device);
        }

        /// <summary>
        /// The scanned data is passed to every listener as given, with no checking or parsing here.
        /// </summary>
        async Task IPowerMicSink.OnPowerMicScanFinishedAsync(PowerMic device, string data)
        {
            await OnMicrophoneScanFinishedAsync(device, data);
        }

        public PowerMicManager()
        {
            // The trace source is named after the runtime type, so a derived class logs under its
            // own full name.
            traceSource    = new TraceSource(GetType().FullName);
            devices         = new HashSet<PowerMic>();
            observers       = new HashSet<IMicrophoneManagerListener>();
        }

        public string Name => "PowerMic";

        /// <summary>
        /// Builds a new list on each call, so later adds and removes do not change a list a caller
        /// already holds. The PowerMic objects in it are still the shared ones.
        /// </summary>
        public List<IMicrophone> Microphones => devices.ToList<IMicrophone>();

        public async Task InitializeAsync()
        {
            deviceManager = new USBDeviceMgr();

            // The connect event is subscribed before attached devices are listed, so a device
            // plugged in during enumeration still gets reported.
            ConnectEvent(nameof(deviceManager.DeviceConnected), deviceManager_DeviceConnected);
            
            await PopulatePowerMicsAsync();
        }

        /// <summary>
        /// Iterates over a copy, because removing from the set while enumerating the set itself
        /// would throw. Each device has its own try, so one failing Dispose does not stop the rest
        /// from being removed. Listeners are not told about these removals.
        /// </summary>
        private void ClearPowerMics()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(PowerMicManager.ClearPowerMics));
            try
            {
                foreach(var powerMic in
                    devices.ToList())
                {
                    try
                    {
                        if(devices.Contains(powerMic))
                        {
                            devices.Remove(powerMic);
                            powerMic.Dispose();
                        }
                    }
                    catch(Exception ex)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(PowerMicManager.ClearPowerMics), ex);
                    }
                }
            }
            finally
            { 
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
        private async Task PopulatePowerMicsAsync()
        {
            /// this will iterate over any currently connected pedals.  
            /// without, this is a race condition. I observed cases where AddDevice wasn't called until after
            /// OnMicrophoneConnectedAsync implementations were called for newly connected devices
            foreach (IUSBDevice currentDevice in
                deviceManager.GetAttachedDevices())
                await AddDeviceAsync(currentDevice);
        }

        /// <summary>
        /// A null device or a null device object throws ArgumentNullException.
        /// deviceManager_DeviceConnected catches it and reports a connect failure.
        /// PopulatePowerMicsAsync does not catch it, so the exception ends that enumeration and
        /// propagates out of InitializeAsync.
        /// </summary>
        private async Task AddDeviceAsync(IUSBDevice pDevice)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(PowerMicManager.AddDeviceAsync));
            try
            {
                /// we only want objects of type PowerMic2Obj
                if (pDevice is null || pDevice.USBDeviceObject == null)
                    throw new ArgumentNullException("Device null");

                // Only the PowerMic2 and PowerMic2 scanner types create a device. Unknown,
                // VecPedal and any other type return without adding anything and without notifying
                // anyone.
                switch (pDevice.USBDeviceType)
                {
                    case USBDevicesType.usbdevUnknown:      break;

                    case USBDevicesType.usbdevPowerMic2:
                    case USBDevicesType.usbdevPowerMic2Scanner:
                        {
                            // If the device object is not a PowerMic2Obj, the device is logged and
                            // skipped rather than treated as an error.
                            if(!(pDevice.USBDeviceObject is PowerMic2Obj microphone))
                            {
                                traceSource.TraceEvent(TraceEventType.Information, 0, "Unknown PowerMic device object");
                                break;
                            }

                            var device = new PowerMic();
                            // The device is added to the set before listeners are notified, so a
                            // listener that reads Microphones from inside its connected handler
                            // already sees it.
                            device.Initialize(pDevice, microphone, this);
                            devices.Add(device);

                            await OnMicrophoneConnectedAsync(device);
                        }
                        break;

                    case USBDevicesType.usbdevVecPedal:     break;

                    default:                
                        break;
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private async Task RemoveDeviceAsync(PowerMic device)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(PowerMicManager.RemoveDeviceAsync));
            try
            {
                // Remove returns false for a device not in the set, for example a second
                // disconnect for the same device. In that case listeners are not notified and the
                // device is not disposed again.
                if (!devices.Remove(device))
                    return;

                // Listeners are notified before Dispose, so they can still use the device inside
                // their disconnected handler.
                await OnMicrophoneDisconnectedAsync(device);
                device.Dispose();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Adding a listener that is already registered changes nothing apart from logging a
        /// warning.
        /// </summary>
        public void AddListener(IMicrophoneManagerListener listener)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(PowerMicManager.AddListener));
            try
            {
                if (observers.Contains(listener))
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot add listener. It is already in queue.");
                    return;
                }

                observers.Add(listener);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        public void RemoveListener(IMicrophoneManagerListener listener)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(PowerMicManager.RemoveListener));
            try
            {
                // Removing a listener that is not registered is not an error; it is only logged as
                // a warning.
                if (!observers.Remove(listener))
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot remove listener. It does not exist in queue.");
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #region Microphone Event Notifications
        /// <summary>
        /// This handler is async void so it can serve as an event handler. No caller can observe
        /// its exceptions, so failures from AddDeviceAsync are caught here and reported to
        /// listeners as a connect failure.
        /// </summary>
        internal async void deviceManager_DeviceConnected(IUSBDevice pDevice)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(PowerMicManager.deviceManager_DeviceConnected));
            try
            {
                await 
                    AddDeviceAsync(pDevice);
            }
            catch(Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(PowerMicManager.deviceManager_DeviceConnected), ex);
                await 
                    OnMicrophoneConnectFailedAsync();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// ToList copies the listeners before the lazy Select is run by WhenAll. A listener that
        /// adds or removes listeners during the call then cannot break the enumeration. Each
        /// listener's method is started in turn, and all are awaited together. With no listeners,
        /// WhenAll completes at once. If any listener faults, the await rethrows once all tasks
        /// have finished.
        /// </summary>
        private async Task OnMicrophoneConnectedAsync(PowerMic device)
        {
            var tasks =
                     observers
                .ToList()
                    .Select(i => i.OnMicrophoneConnectedAsync(device));

            await Task.WhenAll(tasks);
        }

        private async Task OnMicrophoneDisconnectedAsync(PowerMic device)
        {
            var tasks =
                     observers
                .ToList()
                    .Select(i => i.OnMicrophoneDisconnectedAsync(device));

            await Task.WhenAll(tasks);
        }



        private async Task OnMicrophoneConnectFailedAsync()
        {
            var tasks =
                     observers
                .ToList()
                    .Select(i => i.OnMicrophoneConnectFailedAsync());

            await Task.WhenAll(tasks);
        }

        private async Task OnMicrophoneDisconnectFailedAsync()
        {
            var tasks =
                     observers
                .ToList()
                    .Select(i => i.OnMicrophoneDisconnectFailedAsync());

            await Task.WhenAll(tasks);
        }

        private async Task OnMicrophoneButtonPressedAsync(PowerMic device, PowerMicButtonFunction buttonFunction)
        {
            // The conversion runs once, before any listener is called. An unmapped button function
            // therefore throws here, and no listener receives a partial notification.
            var buttonFunctionToReport = buttonFunction.ToMicrophoneDeviceButtonFunction();

            var tasks =
                     observers
                .ToList()
                    .Select(i => i.OnMicrophoneButtonPressedAsync(device, buttonFunctionToReport));

            await Task.WhenAll(tasks);
        }

        private async Task OnMicrophoneButtonReleasedAsync(PowerMic device, PowerMicButtonFunction buttonFunction)
        {
            var buttonFunctionToReport = buttonFunction.ToMicrophoneDeviceButtonFunction();

            var tasks =
                     observers
                .ToList()
                    .Select(i => i.OnMicrophoneButtonReleasedAsync(device, buttonFunctionToReport));

            await Task.WhenAll(tasks);
        }

        private async Task OnMicrophoneScanStartedAsync(PowerMic device)
        {
            var tasks =
                     observers
                .ToList()
                    .Select(i => i.OnMicrophoneScanStartedAsync(device));

            await Task.WhenAll(tasks);
        }

        private async Task OnMicrophoneScanFinishedAsync(PowerMic device, string data)
        {
            var tasks =
                    observers
                .ToList()
                    .Select(i => i.OnMicrophoneScanFinishedAsync(device, data));

            await Task.WhenAll(tasks);
        }

        #endregion
    }
}
