/*
 * Carries an optional TimeSpan as a field value, dispatched to the time Visit and compared by
 * value so that two unset times are equal.
 */
using System;

namespace Solridex.Model.HeaderConfiguration
{
    /// <summary>
    /// A time of day.
    /// </summary>
    public class TimeData : IData
    {
        public TimeSpan? Data { get; set; }

        public TResult ApplyVisitor<TResult>(IDataVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }

        public override bool Equals(object obj)
        {
            return obj is TimeData other && other.Data == Data;
        }

        public override int GetHashCode()
        {
            // An unset span hashes to 0, in step with Equals.
            return Data.GetHashCode();
        }
    }
}
