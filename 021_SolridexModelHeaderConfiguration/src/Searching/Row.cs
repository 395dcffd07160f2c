using System;
using System.Collections.Generic;

namespace Solridex.Model.HeaderConfiguration.Searching
{
    /// <summary>
    /// One search result: the record found, the kind of record (Source) and its field values.
    /// </summary>
    public class Row
    {
        public Uri Id { get; set; }

        public string Source { get; set; }

        public List<FieldData> Fields { get; set; }
    }
}
