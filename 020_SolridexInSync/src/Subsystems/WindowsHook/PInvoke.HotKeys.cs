using System;
using System.Runtime.InteropServices;

namespace Solridex.InSync.Subsystems.WindowsHook
{
    internal static class PInvokeHotKeys
    {
        /// <summary>
        /// Window message posted when a registered hot key is pressed; its wParam holds the id given
        /// to RegisterHotKey.
        /// </summary>
        public const int WM_HOTKEY = 0x0312;

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, int vk);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
