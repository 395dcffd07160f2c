/*
 * Docking choices for a screen edge; None is the default zero value.
 */
namespace Solridex.InSync.Subsystems.Preferences
{
    public enum ScreenDockPosition
    {
        None,
        Bottom,
        Top,
    }
}
