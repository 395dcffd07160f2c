/*
 * Converts a nullable timestamp to and from RFC 3339 text by handing both directions to
 * RFC3339Serializer's static helpers, and turns its FormatException into a false result.
 */
using System;
using Solridex.Core.XmlSerializers;

namespace Solridex.Core.Injections
{
    /// <summary>
    /// A timestamp and its RFC 3339 text, through RFC3339Serializer. Null maps to null.
    /// </summary>
    public class NullableDateTimeOffsetToRFC3339String : IReversibleInjection<DateTimeOffset?, string>
    {
        private NullableDateTimeOffsetToRFC3339String() {}

        public static readonly IReversibleInjection<DateTimeOffset?, string> Instance =
            new NullableDateTimeOffsetToRFC3339String();

        public string Apply(DateTimeOffset? value)
        {
            return value.HasValue ? RFC3339Serializer.GetString(value.Value) : null;
        }

        public bool TryReverse(string value, out DateTimeOffset? result)
        {
            try
            {
                // Null or empty text gives a null result and true, so an empty string reverses,
                // but Apply then gives null back, not empty text.
                result = RFC3339Serializer.ParseDateTimeOffset(value);
                return true;
            }
            catch (FormatException)
            {
                result = null;
                return false;
            }
        }
    }
}
