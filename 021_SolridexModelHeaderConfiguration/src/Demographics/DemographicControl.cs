namespace Solridex.Model.HeaderConfiguration.Demographics
{
    /// <summary>
    /// One field the dictation header shows. A null Label leaves the wording to the program.
    /// </summary>
    public class DemographicControl
    {
        public Field Field { get; set; }

        public FieldDataType DataType { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsRequired { get; set; }

        public string Label { get; set; }
    }
}
