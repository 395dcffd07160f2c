/*
 * Declares what Windows hook code reads from its host: a window source, session ID, PACS settings,
 * supported hot keys and recording preferences. It also has one failure callback for each hook
 * kind: device, keyboard, mouse, open-file message, socket and session.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Interop;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Subsystems.WindowsHook
{
    public interface IWindowsHookSink
    {
        HwndSource HwndSource { get; }

        int SessionId { get; }

        PACSSettings PACSSettings { get; }
        List<Keys> SupportedHotKeys { get; }

        RecordingPreferencesViewModel GetRecordingPreferences();

        void OnInitializationFailed();
        void OnDeviceHookFailed();
        void OnKeyboardHookFailed();
        void OnMouseHookFailed();
        void OnOpenFileMessageHookFailed();
        void OnSocketFailed();
        void OnSessionHookFailed();

        void OnException(Exception ex);
    }
}
