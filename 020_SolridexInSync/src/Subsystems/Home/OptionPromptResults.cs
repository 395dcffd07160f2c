/*
 * Three prompt outcomes, numbered 0 to 2: save, cancel, or keep editing.
 */
namespace Solridex.InSync.Subsystems.Home
{
    public enum OptionPromptResults : int { SaveChanges = 0, CancelChanges, ContinueEditing }
}
