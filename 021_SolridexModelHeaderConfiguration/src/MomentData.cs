using System;

namespace Solridex.Model.HeaderConfiguration
{
    /// <summary>
    /// A point in time: a date with its time of day and offset.
    /// </summary>
    public class MomentData : IData
    {
        public DateTimeOffset? Data { get; set; }

        public TResult ApplyVisitor<TResult>(IDataVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }

        public override bool Equals(object obj)
        {
            return obj is MomentData other && other.Data == Data;
        }

        public override int GetHashCode()
        {
            return Data.GetHashCode();
        }
    }
}
