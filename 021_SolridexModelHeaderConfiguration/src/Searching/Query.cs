using System.Collections.Generic;

namespace Solridex.Model.HeaderConfiguration.Searching
{
    /// <summary>
    /// A search sent to the server: the records to read, the fields to return, the values looked
    /// for (Parameters) and the values the results are narrowed to (Filters).
    /// </summary>
    public class Query
    {
        public List<string> Sources { get; set; }

        public List<Field> Columns { get; set; }

        public List<QueryParameterFieldData> Parameters { get; set; }

        public List<FieldData> Filters { get; set; }
    }
}
