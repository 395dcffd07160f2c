/*
 * Saves or cancels the edits held in an options view model. Each path records the user's choice in
 * OptionPromptResult, awaits the save or cancel handler, then resets the change flags. Exceptions
 * are logged to the trace source and passed to a failure callback instead of being thrown. The
 * flags are cleared only when the handler completes.
 */
#region Using Directives
using Solridex.InSync.Subsystems.Home;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Windows.Home.ViewModels;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
#endregion Using Directives
namespace Solridex.InSync
{
    public partial class App
    {
        public async Task DoSaveOptionsAsync(OptionsViewModel optionsViewModel, Operation operation)
        {
            try
            {
                // The choice is recorded before the handler is awaited, so the handler receives a
                // view model that already shows which action was taken.
                optionsViewModel.OptionPromptResult = OptionPromptResults.SaveChanges;
                // The call goes through the IHomeControllerSink interface, which also reaches an
                // explicit interface implementation.
                await ((IHomeControllerSink)this).OnSaveOptionsAsync(optionsViewModel, operation);
                // This line is skipped if the handler throws, so the edits stay marked as changed.
                ClearOptionChanges(optionsViewModel);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Error in {0}: {1}", nameof(DoSaveOptionsAsync), ex));
                OnSaveOptionsFailed();
            }
        }

        public async Task DoCancelOptionsAsync(OptionsViewModel optionsViewModel)
        {
            try
            {
                optionsViewModel.OptionPromptResult = OptionPromptResults.CancelChanges;
                await OnCancelOptionsAsync(optionsViewModel);
                ClearOptionChanges(optionsViewModel);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Error in {0}: {1}", nameof(DoCancelOptionsAsync), ex));
                OnCancelOptionsFailed();
            }
        }

        /// <summary>
        /// The change flags of the settings sections are reset before the view model's own flag.
        /// </summary>
        private static void ClearOptionChanges(OptionsViewModel options)
        {
            options.WorkstationDefaults.HasChanged = false;
            options.WorkstationSettings.HasChanged = false;
            options.RecordingSettings.HasChanged = false;
            options.PACSSettings.HasChanged = false;
            options.SecuritySettings.HasChanged = false;
            options.MyFavorites.HasChanged = false;
            options.MyAccountInformation.HasChanged = false;
            options.PowerMicSettings.HasChanged = false;
            options.RecMicSettings.HasChanged = false;
            options.SpeechMikeSettings.HasChanged = false;
            options.HasChanged = false;
        }
    }
}
