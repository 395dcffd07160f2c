namespace Solridex.Model.HeaderConfiguration.Searching
{
    /// <summary>
    /// A field a search can be narrowed by. A null Label leaves the wording to the program.
    /// </summary>
    public class Criterion
    {
        public Field Field { get; set; }

        public FieldDataType Type { get; set; }

        public string Label { get; set; }
    }
}
