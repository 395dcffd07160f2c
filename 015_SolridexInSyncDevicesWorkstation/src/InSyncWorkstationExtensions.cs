/*
 * Converts a generic dictation info back to this device's own type, so device operations reject
 * null or foreign infos with an argument exception before using the path.
 */
using System;
using System.Linq;

namespace Solridex.InSync.Devices.Workstation
{
    internal static class InSyncWorkstationExtensions
    {
        internal static InSyncWorkstationDictationInfo Cast(this IDictationInfo dictationInfo)
        {
            if (dictationInfo == null)
                throw new ArgumentNullException("dictationInfo");

            var workstationDictationInfo = dictationInfo as InSyncWorkstationDictationInfo;

            if (workstationDictationInfo == null)
                throw new ArgumentException("IDictationInfo did not come from an Workstation device");

            return workstationDictationInfo;
        }
    }
}
