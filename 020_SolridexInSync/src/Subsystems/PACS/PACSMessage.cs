using Solridex.InSync.Subsystems.Preferences;

namespace Solridex.InSync.Subsystems.PACS
{
    /// <summary>
    /// A dictation request from the imaging system: how it arrived, the file it came in (null for
    /// a socket message) and the data it carries.
    /// </summary>
    public class PACSMessage
    {
        public PACSCommunicationTypes PACSCommunicationType { get; set; }

        public string FileName { get; set; }

        public PACSData Data { get; set; }
    }
}
