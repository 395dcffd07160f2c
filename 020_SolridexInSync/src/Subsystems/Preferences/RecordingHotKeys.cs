using System.Windows.Forms;

namespace Solridex.InSync.Subsystems.Preferences
{
    /// <summary>
    /// The function key assigned to each recording command; null means the command has no key.
    /// </summary>
    public class RecordingHotKeys
    {
        public Keys? RecordHotKey { get; set; }
        public Keys? PlayHotKey { get; set; }
        public Keys? RewindHotKey { get; set; }
        public Keys? FastForwardHotKey { get; set; }
        public Keys? PauseHotKey { get; set; }
        public Keys? RecordingModeHotKey { get; set; }
        public Keys? CompleteHotKey { get; set; }
        public Keys? RecordingWindowHotKey { get; set; }
        public Keys? NewDictationHotKey { get; set; }
        public Keys? PlaceOnHoldHotKey { get; set; }
        public Keys? StatHotKey { get; set; }
        public Keys? ToEndHotKey { get; set; }
        public Keys? ToStartHotKey { get; set; }
    }
}
