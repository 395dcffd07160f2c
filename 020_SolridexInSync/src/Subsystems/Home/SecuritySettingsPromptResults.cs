/*
 * Save is 0 and cancel is 1. Unlike the option prompt, there is no continue-editing choice.
 */
namespace Solridex.InSync.Subsystems.Home
{
    public enum SecuritySettingsPromptResults : int { SaveChanges = 0, CancelChanges }
}
