namespace Solridex.Model.HeaderConfiguration.Searching
{
    /// <summary>
    /// A field a search returns and shows. A null Label leaves the wording to the program.
    /// </summary>
    public class Column
    {
        public Field Field { get; set; }

        public FieldDataType Type { get; set; }

        public string Label { get; set; }
    }
}
