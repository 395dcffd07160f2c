/*
 * Home screen tabs, numbered from Home as 0 to Record as 4.
 */
namespace Solridex.InSync.Subsystems.Home
{
    public enum HomeTabs : int { Home = 0, DictationLog, ConnectedDevices, Options, Record }
}
