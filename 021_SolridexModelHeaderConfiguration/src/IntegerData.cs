/*
 * Wraps an optional integer as a field value that dispatches to the integer Visit and compares by
 * value, two unset values counting as equal.
 */
namespace Solridex.Model.HeaderConfiguration
{
    public class IntegerData : IData
    {
        public int? Data { get; set; }

        public TResult ApplyVisitor<TResult>(IDataVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }

        public override bool Equals(object obj)
        {
            return obj is IntegerData other && other.Data == Data;
        }

        public override int GetHashCode()
        {
            // An unset Data hashes to 0, so equal empty values share a hash.
            return Data.GetHashCode();
        }
    }
}
