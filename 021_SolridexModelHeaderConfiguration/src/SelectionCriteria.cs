using System;

namespace Solridex.Model.HeaderConfiguration
{
    /// <summary>
    /// What a dictation is for, sent to find the header configuration that applies to it. A null
    /// id leaves that criterion open.
    /// </summary>
    public class SelectionCriteria
    {
        public Uri Client { get; set; }

        public Uri User { get; set; }

        public Uri DocumentType { get; set; }

        public Uri Location { get; set; }
    }
}
