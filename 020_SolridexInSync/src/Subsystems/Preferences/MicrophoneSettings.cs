/*
 * Holds the microphone button mappings, one MicrophoneDeviceButtonMapping per device, button and
 * function combination.
 */
using System.Collections.Generic;
using Solridex.InSync.Microphones;
using Solridex.InSync.Subsystems.MicrophoneManagement;

namespace Solridex.InSync.Subsystems.Preferences
{
    public class MicrophoneSettings
    {
        #region Properties

        /// <summary>
        /// The initializer gives every new instance an empty list, so mappings can be added without
        /// a null check.
        /// </summary>
        public List<MicrophoneDeviceButtonMapping> DeviceButtonMappings { get; set; } = new List<MicrophoneDeviceButtonMapping>();

        #endregion Properties
    }
}
