using System.Collections.Generic;

namespace Solridex.Model.HeaderConfiguration.Searching
{
    /// <summary>
    /// One search: the records it reads (Sources), the kind of record it finds (Target), the
    /// criteria the user fills in, the criteria shown from the dictation but not editable, and the
    /// result columns.
    /// </summary>
    public class SearchingConfiguration
    {
        public List<string> Sources { get; set; }

        public string Target { get; set; }

        public List<Criterion> Criteria { get; set; }

        public List<Criterion> ReadOnlyCriteria { get; set; }

        public List<Column> Columns { get; set; }
    }
}
