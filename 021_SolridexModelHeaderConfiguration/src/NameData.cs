namespace Solridex.Model.HeaderConfiguration
{
    /// <summary>
    /// A value of the name kind. Nothing reads its parts, so it carries none.
    /// </summary>
    public class NameData : IData
    {
        public TResult ApplyVisitor<TResult>(IDataVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }

        public override bool Equals(object obj)
        {
            return obj is NameData;
        }

        public override int GetHashCode()
        {
            return 0;
        }
    }
}
