using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Solridex.InSync.Microphones;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync
{
    /// <summary>
    /// The microphone pages of the options and the procedures the microphone buttons run.
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// The name of the procedure a microphone button runs; the procedures are the options'
        /// microphone settings' Procedures.
        /// </summary>
        private static class MicrophoneProcedures
        {
            public static string GetSpeechMikePressProcedure(MicrophoneButton button) => button.ToString();

            public static string GetRecMicPressProcedure(MicrophoneButton button) => button.ToString();
        }

        /// <summary>
        /// The page lists the connected microphones of its kind that can be configured. Failures
        /// are traced; the page then keeps its last list.
        /// </summary>
        private async void ConfigureMicrophoneSettings(MicrophoneSettingsViewModel microphoneSettings, IEnumerable<IMicrophone> connectedMicrophones)
        {
            try
            {
                await this.ConfigureMicrophoneSettingsAsync(microphoneSettings, connectedMicrophones);
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(ConfigureMicrophoneSettings)}: {ex}");
            }
        }

        private async Task ConfigureMicrophoneSettingsAsync(MicrophoneSettingsViewModel microphoneSettings, IEnumerable<IMicrophone> connectedMicrophones)
        {
            // The RecMic page and the SpeechMike page of the options are told apart by which of the
            // two this is.
            var microphoneType = ReferenceEquals(microphoneSettings, this.optionsViewModel?.SpeechMikeSettings) ? MicrophoneType.SpeechMike : MicrophoneType.RecMic;

            var microphoneConfigurations = new List<MicrophoneConfigurationViewModel>();
            foreach (var microphone in connectedMicrophones.OfType<IConfigurableMicrophone>().Where(i => i.MicrophoneType == microphoneType).ToList())
            {
                microphoneConfigurations.Add(await this.CreateMicrophoneConfigurationViewModelAsync(microphone, microphoneSettings));
            }

            microphoneSettings.Caption = $"The following {microphoneType} devices are connected to your system.";
            microphoneSettings.Microphones = new ObservableCollection<MicrophoneConfigurationViewModel>(microphoneConfigurations);
            UpdateDevicesTabVisibility(microphoneSettings);
            // A freshly built page is not an unsaved change.
            microphoneSettings.HasChanged = false;
        }

        private Task OnMicrophoneConnectedAsync(MicrophoneSettingsViewModel microphoneSettings)
        {
            return this.ConfigureMicrophoneSettingsAsync(microphoneSettings, this.microphoneManagementSubsystem.ConnectedMicrophones);
        }

        /// <summary>
        /// A disconnected microphone leaves its page; the other microphones keep their edits.
        /// </summary>
        private void OnMicrophoneDisconnected(MicrophoneSettingsViewModel microphoneSettings)
        {
            var connectedMicrophones = this.microphoneManagementSubsystem.ConnectedMicrophones;
            var microphones = microphoneSettings.Microphones;
            if (microphones == null)
            {
                return;
            }

            foreach (var microphone in microphones.Where(i => !connectedMicrophones.Any(j => j.MicrophoneType == i.MicrophoneType && j.Id == i.Identifier)).ToList())
            {
                microphones.Remove(microphone);
            }
            UpdateDevicesTabVisibility(microphoneSettings);
        }
    }
}
