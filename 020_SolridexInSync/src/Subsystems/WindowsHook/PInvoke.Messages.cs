using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Solridex.InSync.Subsystems.WindowsHook
{
    internal static class PInvokeMessages
    {
        /// <summary>
        /// Shell special folders; CSIDL_DRIVES is "This PC".
        /// </summary>
        public enum CSIDL
        {
            CSIDL_DRIVES = 0x0011
        }

        /// <summary>
        /// Shell change events asked for in SHChangeNotifyRegister and reported in the message's
        /// lParam.
        /// </summary>
        [Flags]
        public enum SHCNE : uint
        {
            SHCNE_MEDIAINSERTED = 0x00000020,
            SHCNE_MEDIAREMOVED = 0x00000040,
            SHCNE_DRIVEREMOVED = 0x00000080,
            SHCNE_DRIVEADD = 0x00000100
        }

        /// <summary>
        /// SHCNF_TYPE covers the interrupt and shell level sources, so both kinds of change are
        /// reported.
        /// </summary>
        [Flags]
        public enum SHCNF
        {
            SHCNF_TYPE = 0x00FF
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SHChangeNotifyEntry
        {
            public IntPtr pIdl;
            [MarshalAs(UnmanagedType.Bool)]
            public bool Recursively;
        }

        /// <summary>
        /// What the message's wParam points to: the item id lists of the changed items.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SHNOTIFYSTRUCT
        {
            public IntPtr dwItem1;
            public IntPtr dwItem2;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SendNotifyMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("shell32.dll")]
        public static extern uint SHGetSpecialFolderLocation(IntPtr hwndOwner, CSIDL nFolder, out IntPtr ppidl);

        [DllImport("shell32.dll", SetLastError = true)]
        public static extern uint SHChangeNotifyRegister(IntPtr hwnd, SHCNF fSources, SHCNE fEvents, uint wMsg, int cEntries, ref SHChangeNotifyEntry pshcne);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath);
    }
}
