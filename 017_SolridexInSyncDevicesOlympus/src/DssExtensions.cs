/*
 * Narrows a dictation-info interface to its Olympus implementation, throwing argument exceptions
 * rather than returning null when the object is missing or comes from another device.
 */
using System;
using Solridex.InSync.Devices;

namespace Solridex.InSync.Devices.Olympus
{
    internal static class DssExtensions
    {
        internal static OlympusDictationInfo Cast(this IDictationInfo dictationInfo)
        {
            if (dictationInfo == null)
            {
                throw new ArgumentNullException("dictationInfo");
            }

            // A failed as-cast gives null instead of throwing, so the check below reports it as an
            // ArgumentException.
            OlympusDictationInfo dss = dictationInfo as OlympusDictationInfo;
            if (dss == null)
            {
                throw new ArgumentException("IDictationInfo did not come from an Olympus device");
            }

            return dss;
        }
    }
}
