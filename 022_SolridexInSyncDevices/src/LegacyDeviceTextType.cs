using System;

namespace Solridex.InSync.Devices
{
    /// <summary>
    /// The text files of the legacy software in a device folder; Solridex holds the user.
    /// </summary>
    public sealed class LegacyDeviceTextType
    {
        public static readonly LegacyDeviceTextType Solridex = new LegacyDeviceTextType("SOLRIDEX.TXT");

        internal static readonly LegacyDeviceTextType[] All = { Solridex };

        private LegacyDeviceTextType(String fileName)
        {
            FileName = fileName;
        }

        public String FileName { get; private set; }
    }
}
