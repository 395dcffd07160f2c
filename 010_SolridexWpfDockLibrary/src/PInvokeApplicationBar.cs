/*
 * Declares the Win32 entry points the library calls: SHAppBarMessage for shell app-bar requests,
 * RegisterWindowMessage for the callback id, and MonitorFromWindow with GetMonitorInfo for a
 * monitor's work area.
 */
using System;
using System.Runtime.InteropServices;

namespace Solridex.WpfDockLibrary
{
    internal class PInvokeApplicationBar
    {
        [DllImport("SHELL32", CallingConvention = CallingConvention.StdCall)]
        internal static extern uint SHAppBarMessage(int dwMessage, ref APPBARDATA pData);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        internal static extern int RegisterWindowMessage(string msg);

        [DllImport("User32.dll")]
        internal static extern IntPtr MonitorFromWindow(IntPtr hWnd, MonitorDefaultTo dwFlags);

        [DllImport("User32.dll")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);
    }
}
