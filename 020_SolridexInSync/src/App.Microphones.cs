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
        /// One procedure per microphone button, named after the button. Fast forward and rewind
        /// repeat while the button is held.
        /// </summary>
        private static class MicrophoneProcedures
        {
            public static readonly IEnumerable<MicrophoneProcedure> Procedures = new List<MicrophoneProcedure>
            {
                new MicrophoneProcedure(nameof(MicrophoneButton.NewDictation), new MicrophoneProcedureFunction(RecordingFunction.NewDictation)),
                new MicrophoneProcedure(nameof(MicrophoneButton.Record), new MicrophoneProcedureFunction(RecordingFunction.Record)),
                new MicrophoneProcedure(nameof(MicrophoneButton.Play), new MicrophoneProcedureFunction(RecordingFunction.Play)),
                new MicrophoneProcedure(nameof(MicrophoneButton.JumpToStart), new MicrophoneProcedureFunction(RecordingFunction.JumpToStart)),
                new MicrophoneProcedure(nameof(MicrophoneButton.Rewind), new MicrophoneProcedureFunction(RecordingFunction.Rewind), new MicrophoneProcedureFunction(RecordingFunction.Rewind)),
                new MicrophoneProcedure(nameof(MicrophoneButton.FastFoward), new MicrophoneProcedureFunction(RecordingFunction.FastFoward), new MicrophoneProcedureFunction(RecordingFunction.FastFoward)),
                new MicrophoneProcedure(nameof(MicrophoneButton.JumpToEnd), new MicrophoneProcedureFunction(RecordingFunction.JumpToEnd)),
                new MicrophoneProcedure(nameof(MicrophoneButton.RecordMode), new MicrophoneProcedureFunction(RecordingFunction.RecordMode)),
                new MicrophoneProcedure(nameof(MicrophoneButton.Hold), new MicrophoneProcedureFunction(RecordingFunction.Hold)),
                new MicrophoneProcedure(nameof(MicrophoneButton.Complete), new MicrophoneProcedureFunction(RecordingFunction.Complete)),
                new MicrophoneProcedure(nameof(MicrophoneButton.Stat), new MicrophoneProcedureFunction(RecordingFunction.ToggleStat)),
                new MicrophoneProcedure(nameof(MicrophoneButton.RecordingWindow), new MicrophoneProcedureFunction(RecordingFunction.RecordingWindow)),
                new MicrophoneProcedure(nameof(MicrophoneButton.Scan), new MicrophoneProcedureFunction(RecordingFunction.Scan)),
                new MicrophoneProcedure(nameof(MicrophoneButton.HoldRecord), new MicrophoneProcedureFunction(RecordingFunction.Record)),
                new MicrophoneProcedure(nameof(MicrophoneButton.ToggleRecord), new MicrophoneProcedureFunction(RecordingFunction.ToggleRecording)),
                new MicrophoneProcedure(nameof(MicrophoneButton.TogglePlay), new MicrophoneProcedureFunction(RecordingFunction.TogglePlayback)),
                new MicrophoneProcedure(nameof(MicrophoneButton.PlayOnly), new MicrophoneProcedureFunction(RecordingFunction.Play)),
                new MicrophoneProcedure(nameof(MicrophoneButton.RecordOnly), new MicrophoneProcedureFunction(RecordingFunction.Record)),
                new MicrophoneProcedure(nameof(MicrophoneButton.Stop), new MicrophoneProcedureFunction(RecordingFunction.Pause)),
                new MicrophoneProcedure(nameof(MicrophoneButton.SlideUp), new MicrophoneProcedureFunction(RecordingFunction.Play)),
                new MicrophoneProcedure(nameof(MicrophoneButton.SlideDown), new MicrophoneProcedureFunction(RecordingFunction.Record)),
            };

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
            return this.ConfigureMicrophoneSettingsAsync(microphoneSettings, this.microphoneMangementSubsystem.ConnectedMicrophones);
        }

        /// <summary>
        /// A disconnected microphone leaves its page; the other microphones keep their edits.
        /// </summary>
        private void OnMicrophoneDisconnected(MicrophoneSettingsViewModel microphoneSettings)
        {
            var connectedMicrophones = this.microphoneMangementSubsystem.ConnectedMicrophones;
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
