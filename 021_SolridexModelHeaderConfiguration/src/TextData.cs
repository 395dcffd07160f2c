/*
 * Wraps optional text as a field value that dispatches to the text Visit and compares by ordinal,
 * case-sensitive string equality.
 */
namespace Solridex.Model.HeaderConfiguration
{
    public class TextData : IData
    {
        public string Data { get; set; }

        public TResult ApplyVisitor<TResult>(IDataVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }

        public override bool Equals(object obj)
        {
            return obj is TextData other && other.Data == Data;
        }

        public override int GetHashCode()
        {
            // Null text hashes to 0, keeping two null values, which Equals treats as equal, on one
            // hash.
            return Data?.GetHashCode() ?? 0;
        }
    }
}
