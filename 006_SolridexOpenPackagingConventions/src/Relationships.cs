using System;
using System.Collections.Generic;

namespace Solridex.OpenPackagingConventions
{
    /// <summary>
    /// Model of a .rels part.
    /// </summary>
    public class Relationships
    {
        public List<Relationship> Items { get; set; }
    }

    public class Relationship
    {
        public string Id { get; set; }
        public string Target { get; set; }
        public Uri Type { get; set; }
        public RelationshipMode Mode { get; set; }

        /// <summary>
        /// The TargetMode attribute text of Mode. Text that names no RelationshipMode reads as
        /// Internal, the default.
        /// </summary>
        public string TargetModeString
        {
            get { return Mode.ToString(); }
            set
            {
                RelationshipMode mode;
                Enum.TryParse(value, out mode);
                Mode = mode;
            }
        }
    }
}
