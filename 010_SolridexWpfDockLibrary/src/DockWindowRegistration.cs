/*
 * Holds one docked window's callback id, its edge and the pixel rectangle it last occupied. It
 * attaches a message hook that repositions the window when the shell sends ABN_POSCHANGED on that
 * callback id.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace Solridex.WpfDockLibrary
{
    internal class DockWindowRegistration
    {
        private HwndSource source;
        private HwndSourceHook sourceHook;

        public int CallbackId { get; set; }
        public DockPosition? DockPosition { get; set; }
        public Rect? DockedSizeInPixels { get; set; }

        internal void RegisterDockWindowWndProc(Window dockWindow, IntPtr handle)
        {
            var source = HwndSource.FromHwnd(handle);
            var sourceHook = new HwndSourceHook((IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) =>
            {
                if (msg == CallbackId && wParam.ToInt32() == (int)ABNotify.ABN_POSCHANGED)
                {
                    // Invoke returns the async lambda's Task, which is discarded, so the hook does
                    // not wait for the repositioning to finish.
                    _ = dockWindow.Dispatcher.Invoke(async () => await dockWindow.SetPositionAsync(this));
                    handled = true;
                }
                return IntPtr.Zero;
            });
            source.AddHook(sourceHook);

            this.source = source;
            this.sourceHook = sourceHook;
        }

        internal void UnregisterDockWindowWndProc()
        {
            // Does nothing when no hook was added or the hook was already removed.
            source?.RemoveHook(sourceHook);

            source = null;
            sourceHook = null;
        }
    }
}
