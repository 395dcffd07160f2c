/*
 * Computes and applies a docked window's bar rectangle. SetPositionAsync measures the window in
 * device pixels and takes its monitor's work area, widened by the rectangle the window last held.
 * It sizes a rectangle against the chosen edge and runs it through ABM_QUERYPOS and ABM_SETPOS. It
 * then stores the result on the registration and moves the window there in device-independent
 * units. ToAppBarData builds the base APPBARDATA for every shell call in the library.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace Solridex.WpfDockLibrary
{
    internal static class WindowExtensions
    {
        internal static void DoResize(this Window dockWindow, Rect rect)
        {
            // Width and height are set before the position, and rect is in device-independent
            // units.
            dockWindow.Width = rect.Width;
            dockWindow.Height = rect.Height;
            dockWindow.Top = rect.Top;
            dockWindow.Left = rect.Left;
        }

        /// <summary>
        /// The shell works in device pixels and WPF in device-independent units. With a 1.5 scale
        /// factor, a 40-unit-tall window asks for 60 pixels. The full monitor work-area width is
        /// used at the top and bottom, the full height at the left and right.
        /// </summary>
        internal static async Task SetPositionAsync(this Window dockWindow, DockWindowRegistration registration)
        {
            // The window must already be shown, so that it has a presentation source whose
            // transforms convert between units and pixels.
            var transformToDevice = PresentationSource.FromVisual(dockWindow).CompositionTarget.TransformToDevice;
            var transformFromDevice = PresentationSource.FromVisual(dockWindow).CompositionTarget.TransformFromDevice;
            // size.X is the current width and size.Y the current height in pixels; the edge
            // decides which of the two is used.
            var size = transformToDevice.Transform(new Vector(dockWindow.ActualWidth, dockWindow.ActualHeight));

            var workArea = dockWindow.GetWorkArea(registration);

            var abd = dockWindow.ToAppBarData();
            // Starts from the whole work area; the branches below cut it down to the bar's
            // thickness at the anchored edge.
            abd.rc.left = (int)workArea.Left;
            abd.rc.right = (int)workArea.Right;
            abd.rc.top = (int)workArea.Top;
            abd.rc.bottom = (int)workArea.Bottom;
            // Top and bottom take the full work-area width, left and right its full height. Any
            // other position, including null, docks at the top.
            if (registration.DockPosition == DockPosition.Bottom)
            {
                // Example: a work area from 0,0 to 1920,1040 and a 60-pixel-tall window give a
                // bottom bar running from 980 to 1040.
                abd.rc.top = abd.rc.bottom - (int)Math.Round(size.Y);
                abd.uEdge = (int)ABEdge.Bottom;
            }
            else if (registration.DockPosition == DockPosition.Left)
            {
                abd.rc.right = abd.rc.left + (int)Math.Round(size.X);
                abd.uEdge = (int)ABEdge.Left;
            }
            else if (registration.DockPosition == DockPosition.Right)
            {
                abd.rc.left = abd.rc.right - (int)Math.Round(size.X);
                abd.uEdge = (int)ABEdge.Right;
            }
            else
            {
                abd.rc.bottom = abd.rc.top + (int)Math.Round(size.Y);
                abd.uEdge = (int)ABEdge.Top;
            }

            // The shell may move rc away from other bars or the taskbar, and the rectangle it
            // returns is the starting point for the set.
            if (PInvokeApplicationBar.SHAppBarMessage((int)ABMsg.ABM_QUERYPOS, ref abd) == 0)
            {
                DockWindowFactory.TraceSource.TraceEvent(TraceEventType.Information, 0, "ABM query position failed.");
                throw new InvalidOperationException("ABM query position failed");
            }

            // The query can shrink the height (at the left and right, the width), so it is
            // restored from the anchored edge before ABM_SETPOS.
            if (registration.DockPosition == DockPosition.Bottom)
            {
                abd.rc.top = abd.rc.bottom - (int)Math.Round(size.Y);
            }
            else if (registration.DockPosition == DockPosition.Left)
            {
                abd.rc.right = abd.rc.left + (int)Math.Round(size.X);
            }
            else if (registration.DockPosition == DockPosition.Right)
            {
                abd.rc.left = abd.rc.right - (int)Math.Round(size.X);
            }
            else
            {
                abd.rc.bottom = abd.rc.top + (int)Math.Round(size.Y);
            }

            // Reserves the rectangle; the shell may adjust rc again, and that final value is what
            // the window takes.
            if (PInvokeApplicationBar.SHAppBarMessage((int)ABMsg.ABM_SETPOS, ref abd) == 0)
            {
                DockWindowFactory.TraceSource.TraceEvent(TraceEventType.Information, 0, "ABM set position failed.");
                throw new InvalidOperationException("ABM set position failed");
            }

            var dockedWidth = abd.rc.right - abd.rc.left;
            var dockedHeight = abd.rc.bottom - abd.rc.top;
            // Converts back to device-independent units: at a 1.25 scale factor, the pixel point
            // 0,980 becomes 0,784.
            var pos = transformFromDevice.Transform(new Point(abd.rc.left, abd.rc.top));
            var size2 = transformFromDevice.Transform(new Vector(dockedWidth, dockedHeight));

            var windowRect = new Rect(pos, new Size(size2.X, size2.Y));

            // Kept in pixels so the next GetWorkArea call can add this area back into the work
            // area.
            registration.DockedSizeInPixels = new Rect(abd.rc.left, abd.rc.top, dockedWidth, dockedHeight);

            // The resize runs on the window's dispatcher, and any exception there is traced
            // instead of being rethrown to the caller.
            await dockWindow.Dispatcher.InvokeAsync(() =>
            {
                try
                {
                    dockWindow.DoResize(windowRect);
                }
                catch (Exception ex)
                {
                    DockWindowFactory.TraceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(SetPositionAsync)}InvokeAsync: {ex}");
                }
            });
        }

        internal static APPBARDATA ToAppBarData(this Window dockWindow)
        {
            APPBARDATA abd = new APPBARDATA();
            // The shell reads cbSize as the structure size; the handle is zero while the window
            // has no HWND yet.
            abd.cbSize = Marshal.SizeOf(abd);
            abd.hWnd = new WindowInteropHelper(dockWindow).Handle; // sets the hWnd parameter of the APPBARDATA structure
            return abd;
        }

        private static Rect GetWorkArea(this Window dockWindow, DockWindowRegistration registration)
        {
            // Uses the nearest monitor, so a window lying off every monitor still gets a work
            // area.
            var workArea = GetMonitorWorkArea(PInvokeApplicationBar.MonitorFromWindow(new WindowInteropHelper(dockWindow).Handle, MonitorDefaultTo.MONITOR_DEFAULTTONEAREST));
            var rc = new Rect(new Point(workArea.left, workArea.top), new Point(workArea.right, workArea.bottom));
            if (registration.DockedSizeInPixels.HasValue)
            {
                // Example: a work area of 0,0 to 1920,1040 and a docked rectangle at 0,1040 sized
                // 1920 by 40 combine into 0,0 to 1920,1080, so the bar's own reserved strip counts
                // when it is positioned again.
                rc.Union(registration.DockedSizeInPixels.Value);
            }

            return rc;
        }

        private static RECT GetMonitorWorkArea(IntPtr hMonitor)
        {
            MONITORINFO mi = new MONITORINFO();
            // GetMonitorInfo needs cbSize set to the structure size.
            mi.cbSize = Marshal.SizeOf(mi);

            if (!PInvokeApplicationBar.GetMonitorInfo(hMonitor, ref mi))
            {
                DockWindowFactory.TraceSource.TraceEvent(TraceEventType.Information, 0, "Unable to query monitor work area.");
                throw new InvalidOperationException("Unable to query monitor work area");
            }

            // rcWork leaves out the taskbar and reserved app-bar space, while rcMonitor covers the
            // whole monitor.
            return mi.rcWork;
        }
    }
}
