/*
 * Contract for volume child folders: save legacy files and settings, and read the legacy user
 * configuration.
 */
namespace Solridex.InSync.Devices.Olympus.Folders
{
    internal interface IOlympusVolumeFolder : IFolder
    {
        void SaveLegacyConfiguration();
        void SaveSettings();
        string GetLegacyUserConfiguration();
    }
}
