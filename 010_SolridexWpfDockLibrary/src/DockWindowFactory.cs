/*
 * Docks WPF windows to a screen edge as shell application bars and tracks which windows are
 * docked. RegisterDockWindowAsync registers a window with the shell once, stores a
 * DockWindowRegistration in a static dictionary, hooks the window's messages and then positions it
 * through SetPositionAsync. A later call for the same window only changes the edge and repositions
 * it. UnregisterDockWindowAsync drops the entry and the hook before removing the bar from the
 * shell, and GetDockWindowPosition reads the stored edge.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;

namespace Solridex.WpfDockLibrary
{
    public static class DockWindowFactory
    {
        /// <summary>
        /// The library's other classes log their shell-call failures through this source too.
        /// </summary>
        internal static TraceSource TraceSource = new TraceSource(typeof(DockWindowFactory).FullName);
        /// <summary>
        /// Keyed by Window instance; an entry lives from the first RegisterDockWindowAsync call
        /// until UnregisterDockWindowAsync.
        /// </summary>
        private static readonly Dictionary<Window, DockWindowRegistration> registeredWindows = new Dictionary<Window, DockWindowRegistration>();

        public static async Task UnregisterDockWindowAsync(Window dockWindow)
        {
            if (!registeredWindows.TryGetValue(dockWindow, out var registration)) 
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0, "Window is not currently docked, skipping unregister");
                return;
            }

            // The entry and the hook are removed first, so the window is no longer treated as
            // docked even if ABM_REMOVE then fails.
            registeredWindows.Remove(dockWindow);
            registration.UnregisterDockWindowWndProc();

            var abd = dockWindow.ToAppBarData();
            if (PInvokeApplicationBar.SHAppBarMessage((int)ABMsg.ABM_REMOVE, ref abd) == 0) 
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0, "ABM remove message failed.");
                return;
            }
            await Task.CompletedTask;
        }

        public static async Task RegisterDockWindowAsync(Window dockWindow, DockPosition position)
        {
            if (!registeredWindows.TryGetValue(dockWindow, out var registration))
            {
                // Windows returns the same id for the same string, so every bar registered here
                // listens on one shared callback message.
                int callbackId = PInvokeApplicationBar.RegisterWindowMessage("AppBarMessage");
                if (callbackId == 0)
                {
                    TraceSource.TraceEvent(TraceEventType.Information, 0, "Unable to register AppBarMessage for window");
                    throw new InvalidOperationException("Unable to register AppBarMessage for window");
                }

                registration = new DockWindowRegistration { CallbackId = callbackId, DockPosition = position };

                registeredWindows.Add(dockWindow, registration);

                var abd = dockWindow.ToAppBarData();
                abd.uCallbackMessage = callbackId;

                if (PInvokeApplicationBar.SHAppBarMessage((int)ABMsg.ABM_NEW, ref abd) == 0)
                {
                    TraceSource.TraceEvent(TraceEventType.Information, 0, "ABM New Message Failed.");
                    throw new InvalidOperationException("ABM New Message Failed");
                }

                registration.RegisterDockWindowWndProc(dockWindow, abd.hWnd);
            }
            else
            {
                registration.DockPosition = position;
            }

            // Runs for new and existing registrations alike, so registering again with another
            // edge moves the bar.
            await dockWindow.SetPositionAsync(registration);
        }

        public static DockPosition? GetDockWindowPosition(Window dockWindow)
        {
            if (!registeredWindows.TryGetValue(dockWindow, out var registration))
            {
                return null;
            }

            return registration.DockPosition;
        }
    }
}
