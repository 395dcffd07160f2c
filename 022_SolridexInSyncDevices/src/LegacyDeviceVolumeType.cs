using System;

namespace Solridex.InSync.Devices
{
    /// <summary>
    /// The recorder types of the legacy software. Each is marked by a file of its name at the root
    /// of a device volume.
    /// </summary>
    public sealed class LegacyDeviceVolumeType
    {
        public static readonly LegacyDeviceVolumeType DS5000 = new LegacyDeviceVolumeType("DS5000.DEV");
        public static readonly LegacyDeviceVolumeType DS4000 = new LegacyDeviceVolumeType("DS4000.DEV");
        public static readonly LegacyDeviceVolumeType DS2 = new LegacyDeviceVolumeType("DS2.DEV");

        internal static readonly LegacyDeviceVolumeType[] All = { DS5000, DS4000, DS2 };

        private LegacyDeviceVolumeType(String fileName)
        {
            FileName = fileName;
        }

        public String FileName { get; private set; }
    }
}
