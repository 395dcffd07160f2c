using System;
using System.Runtime.InteropServices;

namespace Solridex.InSync.Subsystems.WindowsHook
{
    internal static class PInvokeDevices
    {
        /// <summary>
        /// Window message sent on device arrival and removal; its wParam holds a DEVICECHANGETYPE
        /// value.
        /// </summary>
        public const int WM_DEVICECHANGE = 0x0219;

        /// <summary>
        /// Interface class of USB devices (GUID_DEVINTERFACE_USB_DEVICE).
        /// </summary>
        public static readonly Guid GUID_DEVINTERFACE_USB_DEVICE = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");

        public enum DEVICECHANGETYPE
        {
            DBT_DEVICEARRIVAL = 0x8000,
            DBT_DEVICEREMOVECOMPLETE = 0x8004
        }

        public enum DEVICETYPES
        {
            DBT_DEVTYP_DEVICEINTERFACE = 0x00000005
        }

        [Flags]
        public enum DEVICENOTIFYFLAGS
        {
            /// <summary>
            /// Notifies for every device interface class, not only the one named in the filter.
            /// </summary>
            DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 0x00000004
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public DEVICETYPES dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string dbcc_name;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, ref DEV_BROADCAST_DEVICEINTERFACE notificationFilter, DEVICENOTIFYFLAGS flags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterDeviceNotification(IntPtr handle);
    }
}
