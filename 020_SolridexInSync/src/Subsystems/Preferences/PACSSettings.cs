using System.Collections.Generic;

namespace Solridex.InSync.Subsystems.Preferences
{
    /// <summary>
    /// How PACS messages arrive (a loopback port or XML files dropped into a folder), what is done
    /// with them by default, and where each field is found in an XML message.
    /// </summary>
    public class PACSSettings
    {
        /// <summary>
        /// Null counts as Port.
        /// </summary>
        public PACSCommunicationTypes? PACSCommunicationType { get; set; }

        /// <summary>
        /// 0 opens no port.
        /// </summary>
        public int PACSPort { get; set; }

        public string PACSFolder { get; set; }

        /// <summary>
        /// When set, the port connection is closed after each message.
        /// </summary>
        public bool ClosePACSPort { get; set; }

        /// <summary>
        /// Older single default action, read only to fill in DefaultPACSPortAction.
        /// </summary>
        public PACSActionTypes? DefaultPACSAction { get; set; }

        public PACSActionTypes? DefaultPACSPortAction { get; set; }

        public PACSActionTypes? DefaultPACSXmlAction { get; set; }

        /// <summary>
        /// When set, a message naming no known user is loaded for the user logged in.
        /// </summary>
        public bool UseUserForUndefinedPACSMessage { get; set; }

        public List<PACSMessageFieldMapping> FieldMappings { get; set; }
    }
}
