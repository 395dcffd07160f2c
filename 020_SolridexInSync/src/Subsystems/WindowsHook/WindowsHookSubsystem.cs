/*
 * Turns Windows notifications and input on one WPF window into .NET events. The events cover USB
 * device arrival and removal, drives added or removed, a cross-instance open-file broadcast,
 * session changes, registered hot keys, thread keyboard and mouse activity, and text received on a
 * local TCP port. Initialize starts each source in a fixed order, and most of them attach hooks to
 * the sink's HwndSource, so messages for that window pass through DeviceChangeMessageHook,
 * HotKeyHook, MessageHook and SessionChangeMessageHook. A failure while starting skips the
 * remaining start steps and is reported to the sink, while failures inside hooks and socket
 * callbacks are traced and reported without reaching the message loop. Hot key registrations and
 * the listening socket are rebuilt when the preferences listener reports new settings, and Dispose
 * releases hot keys, input hooks, device and session registrations and sockets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Windows.Interop;

using Solridex.InSync.Subsystems.Preferences;

namespace Solridex.InSync.Subsystems.WindowsHook {

    /// <summary>
    /// Implements IPreferencesListenerSink so the preferences subsystem can push new settings here;
    /// only the recording and PACS callbacks do any work.
    /// </summary>
    public class WindowsHookSubsystem : IPreferencesListenerSink {
        /// <summary>
        /// Supplies the window (HwndSource), the session id, the supported hot keys and the
        /// settings, and receives failure reports through OnException and the matching On...Failed
        /// callbacks.
        /// </summary>
        private IWindowsHookSink sink;
        /// <summary>
        /// Named after the class's full type name; most methods bracket their work with a Start and
        /// a Stop trace event.
        /// </summary>
        private TraceSource traceSource;

        #region Devices

        /// <summary>
        /// Handle returned by RegisterDeviceNotification; StopDeviceNotifications treats zero as
        /// nothing to unregister.
        /// </summary>
        private nint deviceNotifyHandle;
        
        public event EventHandler DeviceAdded;
        public event EventHandler DeviceRemoved;
        #endregion
        #region HotKeys

        /// <summary>
        /// One HotKey per key in the sink's SupportedHotKeys, created unregistered by StartHotKeys;
        /// IsRegistered on each entry records whether Windows currently holds that registration,
        /// and HotKeyHook ignores entries that are not registered.
        /// </summary>
        private List<HotKey> ActiveHotKeys;
        #endregion
        #region Input

        /// <summary>
        /// The hook delegates are created once and kept in fields so they stay reachable while
        /// Windows holds the function pointers given to SetWindowsHookEx; a delegate held only as a
        /// temporary could be collected while the hook is still installed.
        /// </summary>
        PInvokeInput.HookProcDelegate callbackKeyboard;
        PInvokeInput.HookProcDelegate callbackMouse;
        /// <summary>
        /// Zero means the hook is not installed; StartInputHook and Stop read and write these by
        /// ref, and KeyboardProc and MouseProc pass them to CallNextHookEx.
        /// </summary>
        private nint MouseHandle;
        private nint KeyboardHandle;

        public event EventHandler KeyboardActivity;
        public event EventHandler MouseActivity;
        #endregion
        #region Window Messages
        private const string DriveMessageName = "InSync_SHChangeNotifyRegister";
        /// <summary>
        /// Ids come from RegisterWindowMessage at start; MessageHook compares every incoming
        /// message number with them, so they must be set before that hook is added.
        /// </summary>
        private uint DriveMessageId;
        /// <summary>
        /// SendOpenFileMessage registers this same string in whichever process calls it, so the
        /// sender and every receiving instance agree on one message id without sharing any other
        /// state.
        /// </summary>
        private const string OpenFileMessageName = "InSync_OpenMessageRegister";
        private uint OpenFileMessageId;

        public event DriveChangedEventHandler DriveAdded;
        public event DriveChangedEventHandler DriveRemoved;

        public event EventHandler OpenFileMessageReceived;
        #endregion
        #region Sessions
        /// <summary>
        /// Window handle given to WTSRegisterSessionNotification, kept so StopSessionNotifications
        /// can unregister the same window.
        /// </summary>
        private nint sessionNotifyHandle;
        public event SessionChangedEventHandler SessionChanged;
        #endregion
        #region Sockets

        /// <summary>
        /// Travels with each asynchronous accept, so OnClientConnect gets the listener and its
        /// settings from the call itself rather than from fields that StopPACSSocket resets.
        /// </summary>
        private class ServerSocketStateObject {
            public Socket ServerSocket;
            public int Port;
            /// <summary>
            /// Copied from ClosePACSPort; when true, each accepted connection is closed after its
            /// first successful receive.
            /// </summary>
            public bool CloseClientPorts;
        }

        private class ClientSocketStateObject {
            /// <summary>
            /// Each connection gets its own 5 * 1024 = 5120-byte buffer; text longer than that
            /// arrives over several receives and is reported as several events, one per chunk.
            /// </summary>
            private const int BufferSize = 5 * 1024;
            public Socket ClientSocket;
            public int Port;
            public bool ClosePort;
            public byte[] ClientData = new byte[BufferSize];
        }

        /// <summary>
        /// Null when no listener exists; StopPACSSocket uses that to skip closing, and
        /// StartPACSSocket leaves it null when the settings ask for no port.
        /// </summary>
        private Socket PACSListenerSocket;
        /// <summary>
        /// Open accepted connections; created together with the listener and set back to null on
        /// stop. Accept and receive callbacks add and remove entries from socket I/O threads.
        /// </summary>
        private List<Socket> PACSClientSockets;

        /// <summary>
        /// Raised from a socket callback thread, not the window's thread, with the decoded text and
        /// the listening port.
        /// </summary>
        public event SocketMessageRecievedEventHandler SocketMessageReceived;

        #endregion

        /// <summary>
        /// Only stores the sink and prepares objects; no Windows registration happens until
        /// Initialize, which needs the sink's HwndSource to have a handle.
        /// </summary>
        public WindowsHookSubsystem(IWindowsHookSink sink) {
            this.sink = sink;
            this.traceSource = new TraceSource(GetType().FullName);
            this.ActiveHotKeys = new List<HotKey>();
            this.callbackKeyboard = new PInvokeInput.HookProcDelegate(KeyboardProc);
            this.callbackMouse = new PInvokeInput.HookProcDelegate(MouseProc);
        }

        /// <summary>
        /// All steps share one try, so an exception from any step skips every later one; for
        /// example, a failed keyboard hook leaves the mouse hook and the socket unstarted. The
        /// exception goes to the sink, followed by OnInitializationFailed, and is not rethrown.
        /// </summary>
        public void Initialize() {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "Initialize");
            try {
                this.StartMessageNotifications();
                this.StartDeviceNotifications();
                this.StartSessionNotifications();
                this.StartHotKeys();
                this.StartKeyboardHook();
                this.StartMouseHook();
                // Started last and only when the settings call for a port; see StartPACSSocket.
                StartPACSSocket(sink.PACSSettings);
            } catch(Exception ex) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while initializing the windows hook subsystem: {0}", ex);
                this.sink.OnException(ex);
                this.sink.OnInitializationFailed();
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Each step catches and traces its own errors, either directly or inside UnregisterHotKey,
        /// so one failing release does not stop the ones after it.
        /// </summary>
        public void Dispose() {
            this.StopHotKeys();
            this.StopKeyboard();
            this.StopMouse();
            this.StopDeviceNotifications();
            this.StopSessionNotifications();
            StopPACSSocket();
        }

        #region Device Hook

        /// <summary>
        /// Asks Windows to notify us when a USB device is inserted or removed.
        /// </summary>
        private void StartDeviceNotifications() {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "StartDeviceNotifications");
            try {
                // The registration targets the sink's window, so WM_DEVICECHANGE arrives through
                // that window's message loop and reaches DeviceChangeMessageHook.
                HwndSource src = this.sink.HwndSource;
                nint hWnd = src.Handle;

                // dbcc_size must hold the marshalled size of the structure for Windows to accept
                // the filter.
                int size = Marshal.SizeOf(typeof(PInvokeDevices.DEV_BROADCAST_DEVICEINTERFACE));
                PInvokeDevices.DEV_BROADCAST_DEVICEINTERFACE devBroadcastDeviceInterface = new PInvokeDevices.DEV_BROADCAST_DEVICEINTERFACE {
                    dbcc_devicetype = PInvokeDevices.DEVICETYPES.DBT_DEVTYP_DEVICEINTERFACE,
                    dbcc_classguid = PInvokeDevices.GUID_DEVINTERFACE_USB_DEVICE,
                    dbcc_reserved = 0,
                    dbcc_name = null,
                    dbcc_size = size
                };

                // With DEVICE_NOTIFY_ALL_INTERFACE_CLASSES, Windows reports device interfaces of
                // every class, so DeviceAdded and DeviceRemoved can fire for devices outside the
                // class GUID set above.
                this.deviceNotifyHandle = PInvokeDevices.RegisterDeviceNotification(hWnd, ref devBroadcastDeviceInterface, PInvokeDevices.DEVICENOTIFYFLAGS.DEVICE_NOTIFY_ALL_INTERFACE_CLASSES);

                // There is no catch in this method, so an exception from the registration or from
                // AddHook propagates to Initialize.
                src.AddHook(DeviceChangeMessageHook);
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void StopDeviceNotifications() {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "StopDeviceNotifications");
            try {
                // Zero means registration never happened, so there is nothing to release.
                if(this.deviceNotifyHandle != IntPtr.Zero) {
                    PInvokeDevices.UnregisterDeviceNotification(this.deviceNotifyHandle);
                }
            } catch(Exception ex) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while stopping device notifications: {0}", ex);
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Runs for every message the window receives; only WM_DEVICECHANGE is inspected.
        /// </summary>
        private nint DeviceChangeMessageHook(nint hwnd, int msg, IntPtr wParam, nint lParam, ref bool handled) {
            if(msg == PInvokeDevices.WM_DEVICECHANGE) {
                this.traceSource.TraceEvent(TraceEventType.Start, 0, "DeviceChangeMessageHook");
                try {
                    // wParam holds the change kind; only arrival and completed removal raise
                    // events, and any other value passes through with no event.
                    PInvokeDevices.DEVICECHANGETYPE change = (PInvokeDevices.DEVICECHANGETYPE)wParam.ToInt32();
                    switch(change) {
                        case PInvokeDevices.DEVICECHANGETYPE.DBT_DEVICEARRIVAL:
                            this.DeviceAdded?.Invoke(this, EventArgs.Empty);
                            break;

                        case PInvokeDevices.DEVICECHANGETYPE.DBT_DEVICEREMOVECOMPLETE:
                            this.DeviceRemoved?.Invoke(this, EventArgs.Empty);
                            break;
                    }
                } catch(Exception ex) {
                    // A handler exception is reported to the sink and is not rethrown into the
                    // Windows message loop.
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while registering a device: {0}", ex);
                    this.sink.OnException(ex);
                    this.sink.OnDeviceHookFailed();
                } finally {
                    this.traceSource.TraceEvent(TraceEventType.Stop, 0);
                }
            }

            // handled is always left false, so the message continues to other hooks and to the
            // window procedure.
            handled = false;
            return IntPtr.Zero;
        }
        #endregion

        #region HotKeys

        /// <summary>
        /// Raised with the pressed key; a handler can set Handled on the args, and that value is
        /// copied to the WM_HOTKEY message's handled flag.
        /// </summary>
        public event HotKeyActivityEventHandler HotKeyActivity;

        private HotKey CreateHotKey(Keys key, int modifiers, IntPtr handle) {
            // Combines modifiers, key code and window handle with XOR. Example: modifiers 0,
            // Keys.F9 (120) and handle 0x1000 (4096) give 0 ^ 120 ^ 4096 = 4216. An id of 0 makes
            // RegisterHotKey and UnregisterHotKey skip the key.
            int id = modifiers ^ (int)key ^ handle.ToInt32();
            return new HotKey {
                Id = id,
                Modifiers = modifiers,
                Key = key,
                IsRegistered = false
            };
        }

        private nint HotKeyHook(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled) {
            if(msg == PInvokeHotKeys.WM_HOTKEY) {
                this.traceSource.TraceEvent(TraceEventType.Start, 0, "HotKeyProc");
                try {
                    // WM_HOTKEY carries the registered id in wParam; requiring IsRegistered means
                    // an entry released after the message was queued is ignored.
                    var hotKey = this.ActiveHotKeys.Where(i => i.Id == ((IntPtr)wParam).ToInt32() && i.IsRegistered).FirstOrDefault();
                    if(hotKey == null) {
                        this.traceSource.TraceEvent(TraceEventType.Information, 0, "hotKey is null, not handled.");
                        handled = false;
                    } else {
                        this.traceSource.TraceEvent(TraceEventType.Information, 0, "HotKey: {0}", hotKey.Key);
                        HotKeyActivityEventArgs e = new HotKeyActivityEventArgs(hotKey.Key);
                        this.HotKeyActivity?.Invoke(this, e);
                        handled = e.Handled;
                    }
                    // The success path returns here; the catch path falls through to the shared
                    // handled = false below.
                    return IntPtr.Zero;
                } catch(Exception ex) {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred during Hot Key input: {0}", ex);
                    this.sink.OnException(ex);
                    this.sink.OnKeyboardHookFailed();
                } finally {
                    this.traceSource.TraceEvent(TraceEventType.Stop, 0);
                }
            }
            handled = false;
            return IntPtr.Zero;
        }

        private void StartHotKeys() {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "StartHotKeys");
            try {
                // Without a window handle no hot key can be registered, so the list stays empty
                // and HotKeyHook is never added.
                if(this.sink.HwndSource.Handle == IntPtr.Zero) {
                    return;
                }

                // Every supported key gets an entry with no modifiers, none registered yet; only
                // keys chosen in the preferences are registered next.
                foreach(Keys key in this.sink.SupportedHotKeys) {
                    this.ActiveHotKeys.Add(this.CreateHotKey(key, 0, this.sink.HwndSource.Handle));
                }

                var recordingPreferences = this.sink.GetRecordingPreferences();
                if(recordingPreferences.UseGlobalRecordingKeys == true && recordingPreferences.CurrentHotKeys != null) {
                    // Entries whose Value is null are skipped; a chosen key not in
                    // SupportedHotKeys has no entry, so RegisterHotKeys ignores it.
                    List<Keys> keysToRegister = recordingPreferences.CurrentHotKeys.Where(i => i.Value.HasValue).Select(j => j.Value.GetValueOrDefault()).ToList();
                    this.RegisterHotKeys(keysToRegister);
                }

                this.sink.HwndSource.AddHook(HotKeyHook);
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void StopHotKeys() {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "StopHotKeys");
            try {
                // All known keys are passed; UnregisterHotKeys acts only on entries that are
                // currently registered.
                List<Keys> keysToUnregister = this.ActiveHotKeys.Select(i => i.Key).ToList();
                this.UnregisterHotKeys(keysToUnregister);
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void RegisterHotKey(HotKey hotKey) {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "RegisterHotKey, Key: {0}", hotKey.Key);
            try {
                // Returning early leaves IsRegistered false, both when there is no window handle
                // and when the id is zero.
                if(this.sink.HwndSource.Handle == IntPtr.Zero) {
                    return;
                }
                if(hotKey.Id == 0) {
                    return;
                }

                // RegisterHotKey fails when the combination is already registered, for instance by
                // another application; the thrown exception is caught below and only traced, not
                // reported to the sink, and IsRegistered stays false.
                if(PInvokeHotKeys.RegisterHotKey(this.sink.HwndSource.Handle, hotKey.Id, hotKey.Modifiers, (int)hotKey.Key) == false) {
                    throw new System.InvalidOperationException();
                }
                hotKey.IsRegistered = true;
            } catch(Exception ex) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred during Hot Key registration: {0}", ex);
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void UnregisterHotKey(HotKey hotKey) {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "UnregisterHotKey");
            try {
                if(this.sink.HwndSource.Handle == IntPtr.Zero) {
                    return;
                }
                if(hotKey.Id == 0) {
                    return;
                }

                // A failed unregistration is only traced and leaves IsRegistered true, so
                // HotKeyHook would still match that id.
                if(PInvokeHotKeys.UnregisterHotKey(this.sink.HwndSource.Handle, hotKey.Id) == false) {
                    throw new System.InvalidOperationException();
                }
                hotKey.IsRegistered = false;
            } catch(Exception ex) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred during Hot Key unregistration: {0}", ex);
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void RegisterHotKeys(List<Keys> keysToRegister) {
            foreach(Keys key in keysToRegister) {
                // Takes the first unregistered entry for the key, so a key listed twice is
                // registered once: after the first registration succeeds, the second pass finds no
                // unregistered entry.
                var hotKey = this.ActiveHotKeys.Where(i => i.Key == key && i.IsRegistered == false).FirstOrDefault();
                if(hotKey != null) {
                    this.RegisterHotKey(hotKey);
                }
            }
        }

        private void UnregisterHotKeys(List<Keys> keysToUnregister) {
            foreach(Keys key in keysToUnregister) {
                // Matching only registered entries means keys that were never registered, or whose
                // registration failed, are skipped.
                var hotKey = this.ActiveHotKeys.Where(i => i.Key == key && i.IsRegistered == true).FirstOrDefault();
                if(hotKey != null) {
                    this.UnregisterHotKey(hotKey);
                }
            }
        }

        #endregion

        #region Input Hooks

        private void StartInputHook(ref IntPtr handle, PInvokeInput.HookType hookType, PInvokeInput.HookProcDelegate procDelegate, IntPtr moduleHandle, uint CurrentThreadId) {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "StartInputHook, hookType: {0}", hookType);
            try {
                // A nonzero handle means the hook is already installed, so a repeated start does
                // not install a second one.
                if(handle != IntPtr.Zero) {
                    return;
                }

                // On failure the handle stays zero and the InvalidOperationException reaches
                // Initialize, which skips the later start steps.
                handle = PInvokeInput.SetWindowsHookEx(hookType, procDelegate, moduleHandle, CurrentThreadId);
                if(handle == IntPtr.Zero) {
                    throw new System.InvalidOperationException();
                }
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void StartKeyboardHook() {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "StartKeyboardHook");
            try {
                // A zero module handle with the current thread id makes a thread-local hook that
                // sees only input for the thread calling Initialize, not input to other
                // applications.
                this.StartInputHook(ref this.KeyboardHandle, PInvokeInput.HookType.WH_KEYBOARD, this.callbackKeyboard, IntPtr.Zero, PInvokeInput.GetCurrentThreadId());
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void StartMouseHook() {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "StartMouseHook");
            try {
                this.StartInputHook(ref this.MouseHandle, PInvokeInput.HookType.WH_MOUSE, this.callbackMouse, IntPtr.Zero, PInvokeInput.GetCurrentThreadId());
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// The handle is cleared only after a successful unhook; on failure it throws with the
        /// handle unchanged, and the caller traces the error.
        /// </summary>
        private void Stop(ref IntPtr handle) {
            this.traceSource.TraceEvent(TraceEventType.Stop, 0, "Stop");
            try {
                if(handle == IntPtr.Zero) {
                    return;
                }
                if(PInvokeInput.UnhookWindowsHookEx(handle) == false) {
                    throw new System.InvalidOperationException();
                }
                handle = IntPtr.Zero;
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void StopKeyboard() {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "StopKeyboard");
            try {
                this.Stop(ref this.KeyboardHandle);
            } catch(Exception ex) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while stopping keyboard input: {0}", ex);
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void StopMouse() {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "StopMouse");
            try {
                this.Stop(ref this.MouseHandle);
            } catch(Exception ex) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while stopping mouse input: {0}", ex);
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private nint KeyboardProc(int nCode, nint wParam, nint lParam) {
            // Raises KeyboardActivity only for HC_ACTION; the event carries no key data, and other
            // codes, including negative ones, go straight to the next hook.
            if(nCode == PInvokeInput.HC_ACTION) {
                try {
                    this.KeyboardActivity?.Invoke(this, EventArgs.Empty);
                } catch(Exception ex) {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred during Keyboard input: {0}", ex);
                    this.sink.OnException(ex);
                    this.sink.OnKeyboardHookFailed();
                }
            }

            // CallNextHookEx runs on every call after the event, so other hooks in the chain still
            // run and the input continues.
            return PInvokeInput.CallNextHookEx(this.KeyboardHandle, nCode, wParam, lParam);
        }

        private nint MouseProc(int nCode, nint wParam, nint lParam) {
            // Same pattern as KeyboardProc: an HC_ACTION code raises MouseActivity with no
            // position or button data.
            if(nCode == PInvokeInput.HC_ACTION) {
                try {
                    this.MouseActivity?.Invoke(this, EventArgs.Empty);

                } catch(Exception ex) {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred during mouse input: {0}", ex);
                    this.sink.OnException(ex);
                    this.sink.OnMouseHookFailed();
                }
            }

            // Passing the call on in every case keeps later hooks and normal mouse processing
            // working.
            return PInvokeInput.CallNextHookEx(this.MouseHandle, nCode, wParam, lParam);
        }
        #endregion

        #region Preferences Listener Sink Methods

        void IPreferencesListenerSink.OnRecordingPreferencesChanged(Solridex.InSync.ViewModels.RecordingPreferencesViewModel recordingPreferences) {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "OnRecordingPreferencesChanged");
            try {
                // Every supported key is released first and then the new choice is registered.
                // Example: with F9 and F10 registered and new preferences naming only F10, both
                // are released and F10 is registered again; turning UseGlobalRecordingKeys off
                // leaves none registered.
                this.UnregisterHotKeys(this.sink.SupportedHotKeys.ToList());

                if(recordingPreferences.UseGlobalRecordingKeys == true && recordingPreferences.CurrentHotKeys != null) {
                    List<Keys> keysToRegister = recordingPreferences.CurrentHotKeys.Where(i => i.Value.HasValue).Select(j => j.Value.GetValueOrDefault()).ToList();
                    this.RegisterHotKeys(keysToRegister);
                }
            } catch(Exception ex) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while updating recording preferences: {0}", ex);
                this.sink.OnException(ex);
                this.sink.OnKeyboardHookFailed();
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        void IPreferencesListenerSink.OnPACSCommunicationPreferencesChanged(PACSSettings pacsSettings) {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "OnPACSCommunicationPreferencesChanged");
            try {
                // The old listener is stopped first so it releases its port before a new socket
                // binds; binding while the old listener held the same port would fail. If the
                // start throws, the old listener is already gone and no socket accepts
                // connections.
                StopPACSSocket();
                StartPACSSocket(pacsSettings);
            } catch(Exception ex) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while updating the pacs socket: {0}", ex);
                this.sink.OnException(ex);
                this.sink.OnSocketFailed();
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Encryption, security, microphone and favorites preferences do not affect this subsystem,
        /// so these handlers are empty.
        /// </summary>
        void IPreferencesListenerSink.OnEncryptionPreferencesChanged(bool useEncryption) {
            ;
        }

        void IPreferencesListenerSink.OnSecurityPreferencesChanged(bool enableSaveDictation) {
            ;
        }

        void IPreferencesListenerSink.OnMicrophoneSettingsChanged(PowerMicSettings powerMicSettings, MicrophoneSettings microphoneSettings) {
            ;
        }

        void IPreferencesListenerSink.OnFavoritesChanged(Operation.Operation operation) {
            ;
        }
        #endregion
        #region Window Messages

        /// <summary>
        /// This is here so that multiple instances can communicate between each other.
        /// </summary>
        public static void SendOpenFileMessage() {
            // Broadcast a message to all registered openers
            uint broadcastMessageID = PInvokeMessages.RegisterWindowMessage(OpenFileMessageName);
            // RegisterWindowMessage returns the same id for the same name in every process, so a
            // receiving instance matches it against OpenFileMessageId in MessageHook;
            // SendNotifyMessage to the broadcast handle returns without waiting for receivers.
            PInvokeMessages.SendNotifyMessage(new IntPtr(0xFFFF), broadcastMessageID, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Asks Windows to notify us when a drive is added or removed.
        /// </summary>
        private void StartMessageNotifications() {
            // Both ids are registered before MessageHook is added because the hook compares
            // messages with them; if the drive step throws, the open-file id is never registered
            // and the hook is not added.
            this.StartDriveMessageNotifications();
            this.StartOpenFileMessageNotifications();
            this.sink.HwndSource.AddHook(MessageHook);
        }

        private void StartDriveMessageNotifications() {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "StartDriveMessageNotifications");
            try {
                nint hWnd = this.sink.HwndSource.Handle;

                // A zero id means registration failed; the exception aborts Initialize.
                this.DriveMessageId = PInvokeMessages.RegisterWindowMessage(DriveMessageName);
                this.traceSource.TraceEvent(TraceEventType.Information, 0, "RegisterWindowMessage({0}) = {1}", DriveMessageName, this.DriveMessageId);
                if(this.DriveMessageId == 0) {
                    throw new System.NotImplementedException("Unable to register window message");
                }

                IntPtr pIdl;
                // CSIDL_DRIVES yields the item list of the shell folder that holds the drives; a
                // nonzero result means the call failed.
                uint result = PInvokeMessages.SHGetSpecialFolderLocation(hWnd, PInvokeMessages.CSIDL.CSIDL_DRIVES, out pIdl);
                if(result != 0) {
                    throw new System.NotImplementedException("Unable to get special folder location");
                }

                PInvokeMessages.SHChangeNotifyEntry entry = new PInvokeMessages.SHChangeNotifyEntry();
                entry.pIdl = pIdl;
                // Non-recursive watching covers only items directly under that folder, which are
                // the drives themselves.
                entry.Recursively = false;

                // Windows sends DriveMessageId to the window for the four drive and media events;
                // 1 is the number of entries passed, and a zero return means registration failed.
                uint notificationId = PInvokeMessages.SHChangeNotifyRegister(
                    hWnd,
                    PInvokeMessages.SHCNF.SHCNF_TYPE,
                    PInvokeMessages.SHCNE.SHCNE_MEDIAINSERTED | PInvokeMessages.SHCNE.SHCNE_MEDIAREMOVED | PInvokeMessages.SHCNE.SHCNE_DRIVEREMOVED | PInvokeMessages.SHCNE.SHCNE_DRIVEADD,
                    this.DriveMessageId,
                    1,
                    ref entry);

                if(notificationId == 0) {
                    throw new System.NotImplementedException("Unable to register for notifications");
                }
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void StartOpenFileMessageNotifications() {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "StartUploadMessageNotifications");
            try {
                this.OpenFileMessageId = PInvokeMessages.RegisterWindowMessage(OpenFileMessageName);
                this.traceSource.TraceEvent(TraceEventType.Information, 0, "RegisterWindowMessage({0}) = {1}", OpenFileMessageName, this.OpenFileMessageId);
                if(this.OpenFileMessageId == 0) {
                    throw new System.NotImplementedException("Unable to register window message");
                }
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private nint MessageHook(nint hwnd, int msg, nint wParam, IntPtr lParam, ref bool handled) {
            // Registered messages get their ids at run time, so they are compared with stored
            // fields rather than constants; the drive message leaves handled false, while the
            // open-file message sets it true.
            if(msg == this.DriveMessageId) {
                handled = false;
                this.traceSource.TraceEvent(TraceEventType.Start, 0, "WindowMessageHook");
                try {
                    // wParam points at the notification's pair of item lists, and lParam holds the
                    // event kind; only dwItem1, the affected drive, is turned into a path.
                    var achNotifyStruct = (PInvokeMessages.SHNOTIFYSTRUCT)Marshal.PtrToStructure(wParam, typeof(PInvokeMessages.SHNOTIFYSTRUCT));
                    var notification = (PInvokeMessages.SHCNE)lParam.ToInt32();
                    switch(notification) {
                        case PInvokeMessages.SHCNE.SHCNE_DRIVEADD: {
                                // SHGetPathFromIDList returns zero when the item has no
                                // file-system path; in that case only a warning is traced and no
                                // event is raised.
                                var sb = new System.Text.StringBuilder();
                                int success = PInvokeMessages.SHGetPathFromIDList(achNotifyStruct.dwItem1, sb);
                                if(success == 0) {
                                    this.traceSource.TraceEvent(TraceEventType.Warning, 0, "Change Notification({0}) failed to get path", notification);
                                } else {
                                    string path = sb.ToString();
                                    this.traceSource.TraceEvent(TraceEventType.Information, 0, "Change Notification({0}) = {1}", notification, path);
                                    this.DriveAdded?.Invoke(this, new DriveChangedEventArgs(path));
                                }
                                break;
                            }

                        case PInvokeMessages.SHCNE.SHCNE_DRIVEREMOVED: {
                                var sb = new System.Text.StringBuilder();
                                int success = PInvokeMessages.SHGetPathFromIDList(achNotifyStruct.dwItem1, sb);
                                if(success == 0) {
                                    this.traceSource.TraceEvent(TraceEventType.Warning, 0, "Change Notification({0}) failed to get path", notification);
                                } else {
                                    string path = sb.ToString();
                                    this.traceSource.TraceEvent(TraceEventType.Information, 0, "Change Notification({0}) = {1}", notification, path);
                                    this.DriveRemoved?.Invoke(this, new DriveChangedEventArgs(path));
                                }
                                break;
                            }

                        // Media inserted and removed are part of the registration but produce no
                        // event and no trace.
                        case PInvokeMessages.SHCNE.SHCNE_MEDIAINSERTED:
                            break;

                        case PInvokeMessages.SHCNE.SHCNE_MEDIAREMOVED:
                            break;

                        // Any other event kind is traced as a warning with its numeric value and
                        // otherwise ignored.
                        default:
                            this.traceSource.TraceEvent(TraceEventType.Warning, 0, "Change Notification({0})", notification);
                            break;
                    }

                } catch(Exception ex) {
                    // As in the other hooks, the exception is reported to the sink and kept out of
                    // the message loop.
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while registering a device: {0}", ex);
                    this.sink.OnException(ex);
                    this.sink.OnDeviceHookFailed();
                } finally {
                    this.traceSource.TraceEvent(TraceEventType.Stop, 0);
                }
            } else if(msg == this.OpenFileMessageId) {
                // Marked handled so the window procedure does not process the open-file message a
                // second time.
                handled = true;
                this.traceSource.TraceEvent(TraceEventType.Start, 0, "OpenFileMessageHook");
                try {
                    // The event carries no file name; receivers get only the signal that another
                    // instance broadcast it.
                    OpenFileMessageReceived?.Invoke(this, EventArgs.Empty);
                } catch(Exception ex) {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while opening a file: {0}", ex);
                    this.sink.OnException(ex);
                    this.sink.OnOpenFileMessageHookFailed();
                } finally {
                    this.traceSource.TraceEvent(TraceEventType.Stop, 0);
                }
            } else {
                handled = false;
            }

            return IntPtr.Zero;
        }
        #endregion

        #region Sessions

        /// <summary>
        /// Asks Windows to notify us when the session changes.
        /// </summary>
        private void StartSessionNotifications() {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "StartSessionNotifications");
            try {
                var hwndSource = this.sink.HwndSource;
                // The handle is stored before registering; NOTIFY_FOR_ALL_SESSIONS asks for
                // changes in every session, not only this process's own.
                var hWnd = this.sessionNotifyHandle = hwndSource.Handle;
                // A false return aborts Initialize through the thrown exception, before
                // SessionChangeMessageHook is added.
                if(PInvokeSessions.WTSRegisterSessionNotification(hWnd, PInvokeSessions.NOTIFY_FOR_ALL_SESSIONS) == false) {
                    throw new System.NotImplementedException("Unable to register for session notfications");
                }

                hwndSource.AddHook(SessionChangeMessageHook);
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void StopSessionNotifications() {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "StopSessionNotifications");
            try {
                if(this.sessionNotifyHandle != IntPtr.Zero) {
                    PInvokeSessions.WTSUnRegisterSessionNotification(this.sessionNotifyHandle);
                }
            } catch(Exception ex) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while stopping session notifications: {0}", ex);
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private nint SessionChangeMessageHook(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled) {
            // The change kind in wParam and the session id in lParam are not read; every session
            // change raises the same event.
            if(msg == PInvokeSessions.WM_WTSSESSION_CHANGE) {
                this.traceSource.TraceEvent(TraceEventType.Start, 0, "SessionChangeMessageHook");
                try {

                    int activeConsoleSessionId = PInvokeSessions.WTSGetActiveConsoleSessionId();

                    // The args hold both ids, so a handler can tell whether this process's session
                    // is the one at the console; for example, own session 2 with active console 1
                    // means it is not.
                    this.SessionChanged?.Invoke(this, new SessionChangedEventArgs(this.sink.SessionId, activeConsoleSessionId));

                } catch(Exception ex) {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while checking session a device: {0}", ex);
                    this.sink.OnException(ex);
                    this.sink.OnSessionHookFailed();
                } finally {
                    this.traceSource.TraceEvent(TraceEventType.Stop, 0);
                }
            }

            handled = false;
            return IntPtr.Zero;
        }
        #endregion
        #region Sockets

        private void OnSocketMessageReceived(string message, int port) {
            SocketMessageReceived?.Invoke(this, new SocketMessageRecievedEventArgs(message, port));
        }

        private void StartPACSSocket(PACSSettings pacsSettings) {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "StartPACSSocket");
            try {
                if(pacsSettings == null) {
                    return;
                }

                if(pacsSettings.PACSPort == 0 || pacsSettings.PACSCommunicationType.GetValueOrDefault(PACSCommunicationTypes.Port) != PACSCommunicationTypes.Port) {
                    return;
                }

                // Both fields are set before Bind, so if Bind throws, a later StopPACSSocket still
                // closes this socket.
                this.PACSListenerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
                this.PACSClientSockets = new List<Socket>();

                // Bound to the loopback address, so only processes on this machine can connect;
                // Bind throws if the port is already in use.
                IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Loopback, pacsSettings.PACSPort);
                this.PACSListenerSocket.Bind(localEndPoint);
                // Up to 10 connections can wait before being accepted.
                this.PACSListenerSocket.Listen(backlog: 10);

                var socketState = new ServerSocketStateObject {
                    ServerSocket = this.PACSListenerSocket,
                    Port = pacsSettings.PACSPort,
                    CloseClientPorts = pacsSettings.ClosePACSPort
                };

                // OnClientConnect continues accepting and posts a new accept after each
                // connection.
                this.PACSListenerSocket.BeginAccept(new AsyncCallback(OnClientConnect), socketState);
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void ClosePACSClientSocket(Socket socket) {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "ClosePACSClientSocket");
            try {
                // Shutdown before Close ends both directions; an already closed or disposed socket
                // produces only a traced error.
                socket.Shutdown(SocketShutdown.Both);
                socket.Close();
            } catch(ObjectDisposedException odEx) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Client socket has been disposed: {0}", odEx);
            } catch(SocketException sEx) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Client socket has been closed: {0}", sEx);
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void StopPACSSocket() {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "StopPACSSocket");
            try {
                if(this.PACSListenerSocket != null) {
                    // Iterates over a copy because receive callbacks on other threads can remove
                    // entries from the list while this loop runs.
                    foreach(Socket clientSocket in this.PACSClientSockets.ToList()) {
                        this.ClosePACSClientSocket(clientSocket);
                    }
                    this.PACSClientSockets = null;

                    // Closing the listener completes the pending accept; EndAccept in
                    // OnClientConnect then throws ObjectDisposedException, which is only traced.
                    this.PACSListenerSocket.Close();
                    // With both fields null, a second StopPACSSocket does nothing and
                    // StartPACSSocket creates fresh ones.
                    this.PACSListenerSocket = null;
                }
            } catch(ObjectDisposedException odEx) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Server socket has been disposed: {0}", odEx);
            } catch(SocketException sEx) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Server socket has been closed: {0}", sEx);
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void OnClientConnect(IAsyncResult asyncResult) {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "OnClientConnect");
            try { 
                ServerSocketStateObject socketState = (ServerSocketStateObject)asyncResult.AsyncState;
                // EndAccept throws here when the listener was closed, which ends the accept loop
                // for that listener.
                var clientSocket = socketState.ServerSocket.EndAccept(asyncResult);

                // The next accept is posted before this connection is served, so more clients can
                // connect while this one is read; each accept that gets past EndAccept posts
                // exactly one new one.
                socketState.ServerSocket.BeginAccept(new AsyncCallback(OnClientConnect), socketState);

                if(clientSocket.Connected) {
                    this.PACSClientSockets.Add(clientSocket);

                    var clientState = new ClientSocketStateObject {
                        ClientSocket = clientSocket,
                        Port = socketState.Port,
                        ClosePort = socketState.CloseClientPorts
                    };

                    // Reading starts into the connection's own buffer and continues in
                    // OnClientDataRecieved.
                    clientState.ClientSocket.BeginReceive(clientState.ClientData, 0, clientState.ClientData.Length, SocketFlags.None, new AsyncCallback(OnClientDataRecieved), clientState);
                }
                
            } catch(ObjectDisposedException odEx) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Server or client socket has been disposed: {0}", odEx);
            } catch(SocketException sEx) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Server or client socket has been closed: {0}", sEx);
            } catch(Exception ex) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred during a client connection operation: {0}", ex);
                this.sink.OnException(ex);
                this.sink.OnSocketFailed();
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private void OnClientDataRecieved(IAsyncResult asyncResult) {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, "OnClientDataRecieved");
            try {

                ClientSocketStateObject clientState = (ClientSocketStateObject)asyncResult.AsyncState;

                // If the socket is no longer connected, EndReceive is not called and nothing more
                // happens for this connection.
                if(clientState.ClientSocket.Connected) {
                    // Zero bytes means the peer closed the connection. No new receive is posted,
                    // and the socket is removed from PACSClientSockets and closed.
                    var numberOfBytesRecieved = clientState.ClientSocket.EndReceive(asyncResult);
                    if(numberOfBytesRecieved > 0) {
                        // Each byte becomes one character, and bytes above 127 become '?'.
                        // Example: the 5 bytes 68 65 6C 6C 6F decode to "hello".
                        string message = Encoding.ASCII.GetString(clientState.ClientData, 0, numberOfBytesRecieved);
                        // Handlers run synchronously on this callback thread before the next
                        // receive is posted, so a slow handler delays further reading from this
                        // connection.
                        this.OnSocketMessageReceived(message, clientState.Port);

                        // With ClosePort, the connection ends after its first received chunk, so
                        // at most 5120 bytes per connection are reported; otherwise the same
                        // buffer is reused for the next receive.
                        if(clientState.ClosePort) {
                            this.PACSClientSockets.Remove(clientState.ClientSocket);
                            this.ClosePACSClientSocket(clientState.ClientSocket);
                        } else {
                            clientState.ClientSocket.BeginReceive(clientState.ClientData, 0, clientState.ClientData.Length, SocketFlags.None, new AsyncCallback(OnClientDataRecieved), clientState);
                        }
                    } else {
                        this.PACSClientSockets?.Remove(clientState.ClientSocket);
                        this.ClosePACSClientSocket(clientState.ClientSocket);
                    }
                }

            } catch(ObjectDisposedException odEx) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Server or client socket has been disposed: {0}", odEx);
            } catch(SocketException sEx) {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Server or client socket has been closed: {0}", sEx);
            } catch(Exception ex) {
                // Failures other than socket and dispose errors end reading for this connection
                // and are reported to the sink.
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "An error occurred while receiving data from a client: {0}", ex);
                this.sink.OnException(ex);
                this.sink.OnSocketFailed();
            } finally {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #endregion
    }
}
