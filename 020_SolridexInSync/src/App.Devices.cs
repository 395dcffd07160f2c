/*
 * Resets a configurable microphone, then matches the button assignments shown in its configuration
 * view model to what the device reports after the reset. Any failure is logged and shown to the
 * user in a message box.
 */
namespace Solridex.InSync {
    using Solridex.InSync.Microphones;
    using Solridex.InSync.Subsystems.DeviceManagement;
    using Solridex.InSync.Subsystems.Versions;
    using Solridex.InSync.ViewModels;
    using Solridex.InSync.Windows.Home.ViewModels;
    using Solridex.InSync.Wpf.Controls;
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using Solridex.InSync.Subsystems.MicrophoneManagement;
    using System.Windows.Controls.Primitives;
    using Solridex.InSync.Subsystems.Preferences;

    partial class App {

        private async Task OnResetAsync(IConfigurableMicrophone microphone, MicrophoneConfigurationViewModel microphoneConfigurationViewModel) {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(this.OnResetAsync));
            try {
                // The reset must finish before the loop, because each button's selection is
                // recomputed from the microphone and the current power-mic and microphone
                // preferences.
                await microphone.ResetAsync();
                foreach (MicrophoneButtonConfigurationViewModel microphoneButton in microphoneConfigurationViewModel.Buttons) {
                    MicrophoneButton? action = microphoneButton.DeviceButtonFunction.ToMicrophoneButton(microphone, this.preferences.PowerMicSettings, this.preferences.MicrophoneSettings);
                    // When the device button maps to no action, or no available command has the
                    // same Value, the selection becomes null and that button shows as unselected.
                    MicrophoneButtonCommandViewModel buttonFunction = action != null ? microphoneButton.AvailableButtons.FirstOrDefault(i => i.Value == action.Value) : null;
                    microphoneButton.SelectedButton = buttonFunction;
                }
            } catch (Exception ex) {
                // A failure in the reset or while reading any button is logged and shown. Buttons
                // already updated before the failure keep their new selection.
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(this.OnResetAsync)}: {ex}");
                this.DisplayMessage("Reset Failed. Please try again.", "Reset Failed", MessageBoxImage.Error);
            } finally {
                // Stop is traced in finally, so every Start has a matching Stop, also after an
                // error.
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
    }
}
