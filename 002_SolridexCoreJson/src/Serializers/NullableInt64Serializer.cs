/*
 * Reads a nullable long from Null, integer Number or Boolean tokens, and writes null or a number
 * back. Int values are widened, and booleans map to 1 or 0 through the shared boolean serializer.
 * Instances come only from the shared Instance.
 */
using System;
using System.Threading.Tasks;
using Solridex.Core.Json;

namespace Solridex.Core.Json.Serializers
{
    public class NullableInt64Serializer : IJsonSerializer<long?>
    {
        private NullableInt64Serializer() {}

        async Task<long?> IJsonSerializer<long?>.DeserializeAsync(IJsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    return null;

                case JsonToken.Number:
                    object value = reader.Value;
                    switch (value)
                    {
                        // Only integer boxed types are accepted, so a fractional number throws
                        // instead of being truncated.
                        case long longValue:
                            return longValue;

                        case int intValue:
                            return (long) intValue;
                    }

                    throw new InvalidOperationException(
                        $"Unexpected type for Integer token: {value.GetType().Name}");

                // Example: true yields 1L and false yields 0L. The boolean serializer throws on a
                // malformed Boolean token rather than returning null.
                case JsonToken.Boolean:
                    bool? boolNumberValue = await NullableBooleanSerializer.Instance.DeserializeAsync(
                        reader);
                    return boolNumberValue.GetValueOrDefault() ? 1L : 0L;

                default:
                    throw new InvalidOperationException(
                        $"Unexpected token for deserialization: {reader.TokenType}");
            }
        }

        /// <summary>
        /// An empty nullable becomes JSON null; otherwise the long is written as a number.
        /// </summary>
        Task IJsonSerializer<long?>.SerializeAsync(long? element, IJsonWriter writer)
        {
            if (element.HasValue)
            {
                writer.WriteNumber(element.Value);
            }
            else
            {
                writer.WriteNull();
            }
            return Task.FromResult(0);
        }

        public static IJsonSerializer<long?> Instance = new NullableInt64Serializer();
    }
}
