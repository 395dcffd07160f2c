/*
 * Holds the action assigned to each PowerMic button, plus a flag for searching automatically after
 * a scan.
 */
using Solridex.InSync.Subsystems.MicrophoneManagement;

namespace Solridex.InSync.Subsystems.Preferences
{
    public class PowerMicSettings
    {
        #region Properties

        /// <summary>
        /// Each button slot is a nullable MicrophoneButton, so a slot can hold no action at all;
        /// the same holds for every button property below.
        /// </summary>
        public MicrophoneButton? DictateButton { get; set; }
        
        public MicrophoneButton? TabBackwardButton { get; set; }
        
        public MicrophoneButton? TabForwardButton { get; set; }

        public MicrophoneButton? RewindButton { get; set; }

        public MicrophoneButton? FastForwardButton { get; set; }

        public MicrophoneButton? PlayButton { get; set; }

        public MicrophoneButton? CustomLeftButton { get; set; }

        public MicrophoneButton? CustomRightButton { get; set; }

        public MicrophoneButton? TranscribeButton { get; set; }

        public MicrophoneButton? SelectButton { get; set; }

        /// <summary>
        /// The only non-button setting here; it defaults to false.
        /// </summary>
        public bool AutoSearchOnScan { get; set; }

        #endregion Properties
    }
}
