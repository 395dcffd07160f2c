/*
 * Mirrors the Win32 app-bar and monitor constants and structures passed to the declared calls,
 * plus the public DockPosition edge choice.
 */
using System;

namespace Solridex.WpfDockLibrary
{
    internal enum ABMsg
    {
        ABM_NEW = 0,
        ABM_REMOVE = 1,
        ABM_QUERYPOS = 2,
        ABM_SETPOS = 3,
        ABM_GETSTATE = 4,
        ABM_GETTASKBARPOS = 5,
        ABM_ACTIVATE = 6,
        ABM_GETAUTOHIDEBAR = 7,
        ABM_SETAUTOHIDEBAR = 8,
        ABM_WINDOWPOSCHANGED = 9,
        ABM_SETSTATE = 0x0000000a
    }

    internal enum ABNotify
    {
        ABN_STATECHANGE = 0,
        /// <summary>
        /// Implicitly 1, the wParam value the registration hook compares against.
        /// </summary>
        ABN_POSCHANGED,
        ABN_FULLSCREENAPP,
        ABN_WINDOWARRANGE
    }

    /// <summary>
    /// The order differs from DockPosition, so SetPositionAsync maps each position to an edge
    /// explicitly instead of casting.
    /// </summary>
    internal enum ABEdge
    {
        Left = 0,
        Top,
        Right,
        Bottom
    }


    internal struct APPBARDATA
    {
        /// <summary>
        /// ToAppBarData fills this from Marshal.SizeOf before each shell call.
        /// </summary>
        public int cbSize;
        public IntPtr hWnd;
        public int uCallbackMessage;
        public int uEdge;
        public RECT rc;
        public IntPtr lParam;
    }

    internal struct MONITORINFO
    {
        public int cbSize;
        public RECT rcMonitor;
        public RECT rcWork;
        public uint dwFlags;
    }

    /// <summary>
    /// The fields are in the order left, top, right, bottom, which matches the Win32 layout that
    /// the calls read and write.
    /// </summary>
    internal struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    internal enum MonitorDefaultTo
    {
        MONITOR_DEFAULTTONULL = 0,
        MONITOR_DEFAULTTOPRIMARY = 1,
        MONITOR_DEFAULTTONEAREST = 2
    }

    /// <summary>
    /// Public dock edges.
    /// </summary>
    public enum DockPosition
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
