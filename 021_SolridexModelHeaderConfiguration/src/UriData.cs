/*
 * Wraps an optional Uri as a field value that dispatches to the Uri Visit and compares by Uri
 * equality.
 */
using System;

namespace Solridex.Model.HeaderConfiguration
{
    public class UriData : IData
    {
        public Uri Data { get; set; }

        public TResult ApplyVisitor<TResult>(IDataVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }

        public override bool Equals(object obj)
        {
            // The static object.Equals handles a null on either side before it calls Uri.Equals.
            return obj is UriData other && Equals(other.Data, Data);
        }

        public override int GetHashCode()
        {
            return Data?.GetHashCode() ?? 0;
        }
    }
}
