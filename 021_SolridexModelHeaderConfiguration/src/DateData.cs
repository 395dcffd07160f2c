/*
 * Holds an optional date, sends itself to the visitor's DateData overload, and compares by its
 * Data value.
 */
using System;

namespace Solridex.Model.HeaderConfiguration
{
    /// <summary>
    /// A calendar date, without a time of day.
    /// </summary>
    public class DateData : IData
    {
        public DateTime? Data { get; set; }

        public TResult ApplyVisitor<TResult>(IDataVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }

        public override bool Equals(object obj)
        {
            // Two instances with null Data are equal, and a DateData never equals another data
            // kind.
            return obj is DateData other && other.Data == Data;
        }

        public override int GetHashCode()
        {
            return Data.GetHashCode();
        }
    }
}
