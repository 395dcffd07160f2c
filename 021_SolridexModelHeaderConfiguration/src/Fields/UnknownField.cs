namespace Solridex.Model.HeaderConfiguration.Fields
{
    /// <summary>
    /// A field whose source or attribute this model doesn't know, kept as it came.
    /// </summary>
    public class UnknownField
    {
        public string Source { get; set; }

        public string Attribute { get; set; }

        public Field ToField()
        {
            return new Field { Source = Source, Attribute = Attribute };
        }

        public TResult ApplyVisitor<TResult>(IFieldVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
