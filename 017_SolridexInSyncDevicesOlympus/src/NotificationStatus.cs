/*
 * Names three device notification codes, stored as unsigned 32-bit values.
 */
using System;

namespace Solridex.InSync.Devices.Olympus
{
    enum NotificationStatus : UInt32
    {
        Connected = 0x06BD,
        Disconnected = 0x06BE,
        SettingsChanged = 0x06BF
    }
}
