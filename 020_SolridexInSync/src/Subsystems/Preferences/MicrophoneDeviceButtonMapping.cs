using System;
using Solridex.InSync.Microphones;
using Solridex.InSync.Subsystems.MicrophoneManagement;

namespace Solridex.InSync.Subsystems.Preferences
{
    /// <summary>
    /// Defines a microphone button and a microphone button function mapped to a specific action
    /// </summary>
    public class MicrophoneDeviceButtonMapping
    {
        #region Properties

        /// <summary>
        /// Associated device Id
        /// </summary>
        public string DeviceId { get; set; }
        
        /// <summary>
        /// Dictation device type
        /// </summary>
        public MicrophoneType? MicrophoneType { get; set; }

        /// <summary>
        /// Key associated with mic button
        /// </summary>
        public MicrophoneDeviceButton? Button { get; set; }

        /// <summary>
        /// Key associated with button function
        /// </summary>
        public MicrophoneDeviceButtonFunction? ButtonFunction { get; set; }

        /// <summary>
        /// The action that the button and button function perform on InSync
        /// </summary>
        public MicrophoneButton? Action { get; set; }

        #endregion Properties

    }
}
