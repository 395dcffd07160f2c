/*
 * Keeps a dictionary of the attached SpeechMike devices, each wrapped in a SpeechMikeMicrophone,
 * and tells every registered listener when one connects or disconnects or when one of its buttons
 * is pressed or released. InitializeAsync creates the library's device manager, hooks arrival and
 * removal, then adds the devices already listed. Arrival and removal go through AddDeviceAsync and
 * RemoveDeviceAsync, which store or drop the microphone, hook or unhook its button events and then
 * notify through NotifyAsync. Button codes arrive as int and are cast through
 * SpeechMikeDeviceButton into MicrophoneDeviceButtonFunction without changing their number.
 */
using SpeechMikeSdk;
using Solridex.InSync.Microphones;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Solridex.InSync.SpeechMike
{
    /// <summary>
    /// Finds SpeechMike microphones through the SpeechMike device library and reports their events
    /// on the thread the library calls back on.
    /// </summary>
    public class SpeechMikeManager : IMicrophoneManager
    {
        private readonly TraceSource traceSource;
        /// <summary>
        /// A set, so a listener added twice is still notified once; the second add is only traced.
        /// </summary>
        private readonly HashSet<IMicrophoneManagerListener> observers = new HashSet<IMicrophoneManagerListener>();
        /// <summary>
        /// Keyed by the library's device object, so the button handlers can find the microphone to
        /// pass to listeners.
        /// </summary>
        private readonly Dictionary<SpeechMikeDevice, SpeechMikeMicrophone> devices = new Dictionary<SpeechMikeDevice, SpeechMikeMicrophone>();
        private SpeechMikeDeviceManager deviceManager;
        private bool isDisposed;

        public SpeechMikeManager()
        {
            traceSource = new TraceSource(GetType().FullName);
        }

        public List<IMicrophone> Microphones => devices.Values.ToList<IMicrophone>();

        /// <summary>
        /// The library's events are hooked before the attached microphones are listed, so one
        /// plugged in between is still added, once.
        /// </summary>
        public async Task InitializeAsync()
        {
            deviceManager = new SpeechMikeDeviceManager();
            deviceManager.DeviceArrived += deviceManager_DeviceArrived;
            deviceManager.DeviceRemoved += deviceManager_DeviceRemoved;

            // Devices are added one after another, each waiting for its connect notifications;
            // unlike in the event handlers, a failure here is not caught and ends InitializeAsync
            // with that exception.
            foreach (var device in deviceManager.GetDevices())
                await AddDeviceAsync(device);
        }

        public void AddListener(IMicrophoneManagerListener listener)
        {
            if (!observers.Add(listener))
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot add listener. It is already in queue.");
        }

        public void RemoveListener(IMicrophoneManagerListener listener)
        {
            if (!observers.Remove(listener))
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Cannot remove listener. It does not exist in queue.");
        }

        /// <summary>
        /// Unhooks the library and forgets the microphones without notifying listeners.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed) return;

            if (deviceManager != null)
            {
                deviceManager.DeviceArrived -= deviceManager_DeviceArrived;
                deviceManager.DeviceRemoved -= deviceManager_DeviceRemoved;
                deviceManager = null;
            }
            foreach (var device in devices.Keys)
            {
                device.ButtonPressed -= device_ButtonPressed;
                device.ButtonReleased -= device_ButtonReleased;
            }
            devices.Clear();

            isDisposed = true;
        }

        /// <summary>
        /// The handlers below are async void because they are the library's event handlers; every
        /// failure is caught and traced here.
        /// </summary>
        private async void deviceManager_DeviceArrived(SpeechMikeDevice device)
        {
            try
            {
                await AddDeviceAsync(device);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(deviceManager_DeviceArrived)}: {ex}");
                // If a listener's connect notification failed, the microphone is already stored
                // and hooked, since AddDeviceAsync does that before notifying.
                await NotifyAsync(i => i.OnMicrophoneConnectFailedAsync());
            }
        }

        private async void deviceManager_DeviceRemoved(SpeechMikeDevice device)
        {
            try
            {
                await RemoveDeviceAsync(device);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(deviceManager_DeviceRemoved)}: {ex}");
                await NotifyAsync(i => i.OnMicrophoneDisconnectFailedAsync());
            }
        }

        private async void device_ButtonPressed(SpeechMikeDevice device, int button)
        {
            try
            {
                // devices[device] is looked up inside each listener's call, so with no listeners
                // it never runs; an unknown device throws there and is only traced. Code 0,
                // Backward, reaches listeners as MicrophoneDeviceButtonFunction value 0.
                await NotifyAsync(i => i.OnMicrophoneButtonPressedAsync(devices[device], (MicrophoneDeviceButtonFunction)(SpeechMikeDeviceButton)button));
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(device_ButtonPressed)}: {ex}");
            }
        }

        private async void device_ButtonReleased(SpeechMikeDevice device, int button)
        {
            try
            {
                await NotifyAsync(i => i.OnMicrophoneButtonReleasedAsync(devices[device], (MicrophoneDeviceButtonFunction)(SpeechMikeDeviceButton)button));
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(device_ButtonReleased)}: {ex}");
            }
        }

        private async Task AddDeviceAsync(SpeechMikeDevice device)
        {
            // The guard keeps one microphone and one pair of button hooks per device, so a device
            // that is both listed and reported as arrived sends each press once.
            if (devices.ContainsKey(device)) return;

            var microphone = new SpeechMikeMicrophone(device);
            // Stored and hooked before listeners are told, so a button event raised while they
            // handle the connection already finds the microphone.
            devices.Add(device, microphone);
            device.ButtonPressed += device_ButtonPressed;
            device.ButtonReleased += device_ButtonReleased;

            await NotifyAsync(i => i.OnMicrophoneConnectedAsync(microphone));
        }

        private async Task RemoveDeviceAsync(SpeechMikeDevice device)
        {
            if (!devices.TryGetValue(device, out var microphone)) return;

            devices.Remove(device);
            device.ButtonPressed -= device_ButtonPressed;
            device.ButtonReleased -= device_ButtonReleased;

            await NotifyAsync(i => i.OnMicrophoneDisconnectedAsync(microphone));
        }

        private async Task NotifyAsync(Func<IMicrophoneManagerListener, Task> notification)
        {
            // ToList takes a snapshot, so a listener that adds or removes listeners while being
            // notified does not disturb the loop. All the listeners' tasks are awaited together;
            // with no listeners the task completes at once.
            await Task.WhenAll(observers.ToList().Select(notification));
        }
    }
}
