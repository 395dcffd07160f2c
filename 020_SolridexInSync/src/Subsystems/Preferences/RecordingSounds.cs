namespace Solridex.InSync.Subsystems.Preferences
{
    /// <summary>
    /// The audio cues played while recording; a null path plays nothing for that event.
    /// </summary>
    public class RecordingSounds
    {
        public bool UseAudioCues { get; set; }
        public string BeginningFilePath { get; set; }
        public string EndFilePath { get; set; }
        public string FastForwardFilePath { get; set; }
        public string RewindFilePath { get; set; }
        public string NewDictationFilePath { get; set; }
        public string CompletedFilePath { get; set; }
        public string StartRecordingFilePath { get; set; }
        public string StopRecordingFilePath { get; set; }
    }
}
