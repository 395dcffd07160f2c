using RecMicSdk;
using Solridex.InSync.Microphones;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Solridex.InSync.RecMic
{
    /// <summary>
    /// Finds RecMic microphones through the RecMic device library. The library calls back on a
    /// thread of its own, so each of its events is handed to the notification dispatcher: the
    /// microphones and the listeners are only used on that dispatcher's thread.
    /// </summary>
    public class RecMicManager : IMicrophoneManager
    {
        private readonly TraceSource traceSource;
        private readonly Dispatcher notificationDispatcher;
        private readonly HashSet<IMicrophoneManagerListener> observers = new HashSet<IMicrophoneManagerListener>();
        private readonly Dictionary<RecMicDevice, RecMicMicrophone> devices = new Dictionary<RecMicDevice, RecMicMicrophone>();
        private RecMicDeviceManager deviceManager;
        private bool isDisposed;

        public RecMicManager(Dispatcher notificationDispatcher)
        {
            traceSource = new TraceSource(GetType().FullName);
            this.notificationDispatcher = notificationDispatcher;
        }

        public List<IMicrophone> Microphones => devices.Values.ToList<IMicrophone>();

        /// <summary>
        /// Called on the dispatcher's thread. The library's events are hooked before the attached
        /// microphones are listed, so one plugged in between is still added, once.
        /// </summary>
        public async Task InitializeAsync()
        {
            deviceManager = new RecMicDeviceManager();
            deviceManager.DeviceArrived += deviceManager_DeviceArrived;
            deviceManager.DeviceRemoved += deviceManager_DeviceRemoved;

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

        private void deviceManager_DeviceArrived(RecMicDevice device)
        {
            Dispatch(nameof(deviceManager_DeviceArrived), () => AddDeviceAsync(device), () => NotifyAsync(i => i.OnMicrophoneConnectFailedAsync()));
        }

        private void deviceManager_DeviceRemoved(RecMicDevice device)
        {
            Dispatch(nameof(deviceManager_DeviceRemoved), () => RemoveDeviceAsync(device), () => NotifyAsync(i => i.OnMicrophoneDisconnectFailedAsync()));
        }

        private void device_ButtonPressed(RecMicDevice device, int button)
        {
            Dispatch(nameof(device_ButtonPressed), () => NotifyAsync(i => i.OnMicrophoneButtonPressedAsync(devices[device], (MicrophoneDeviceButtonFunction)(RecMicDeviceButton)button)));
        }

        private void device_ButtonReleased(RecMicDevice device, int button)
        {
            Dispatch(nameof(device_ButtonReleased), () => NotifyAsync(i => i.OnMicrophoneButtonReleasedAsync(devices[device], (MicrophoneDeviceButtonFunction)(RecMicDeviceButton)button)));
        }

        /// <summary>
        /// Runs the work on the dispatcher's thread. Its handler is async void, so every failure is
        /// caught there: it is traced and, where onFailure is given, reported to the listeners.
        /// </summary>
        private void Dispatch(string name, Func<Task> work, Func<Task> onFailure = null)
        {
            notificationDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(async () =>
            {
                try
                {
                    await work();
                }
                catch (Exception ex)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {name}: {ex}");
                    if (onFailure != null)
                        await onFailure();
                }
            }));
        }

        private async Task AddDeviceAsync(RecMicDevice device)
        {
            if (devices.ContainsKey(device)) return;

            var microphone = new RecMicMicrophone(device);
            devices.Add(device, microphone);
            device.ButtonPressed += device_ButtonPressed;
            device.ButtonReleased += device_ButtonReleased;

            await NotifyAsync(i => i.OnMicrophoneConnectedAsync(microphone));
        }

        private async Task RemoveDeviceAsync(RecMicDevice device)
        {
            if (!devices.TryGetValue(device, out var microphone)) return;

            devices.Remove(device);
            device.ButtonPressed -= device_ButtonPressed;
            device.ButtonReleased -= device_ButtonReleased;

            await NotifyAsync(i => i.OnMicrophoneDisconnectedAsync(microphone));
        }

        private async Task NotifyAsync(Func<IMicrophoneManagerListener, Task> notification)
        {
            await Task.WhenAll(observers.ToList().Select(notification));
        }
    }
}
