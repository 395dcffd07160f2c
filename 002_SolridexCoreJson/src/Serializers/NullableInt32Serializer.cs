/*
 * Reads a nullable int from Null, integer Number or Boolean tokens, and writes null or a number
 * back. Longs are narrowed with overflow checking, and booleans become 1 or 0 through the shared
 * boolean serializer. Instances come only from the shared Instance.
 */
using System;
using System.Threading.Tasks;
using Solridex.Core.Json;

namespace Solridex.Core.Json.Serializers
{
    public class NullableInt32Serializer : IJsonSerializer<int?>
    {
        private NullableInt32Serializer() {}

        async Task<int?> IJsonSerializer<int?>.DeserializeAsync(IJsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    return null;

                case JsonToken.Number:
                    object objValue = reader.Value;
                    switch (objValue)
                    {
                        case int intValue:
                            return intValue;

                        case long longValue:
                            // The checked cast throws OverflowException for values outside the
                            // Int32 range. For example, 3000000000 fails, while 42 read as a long
                            // returns 42.
                            return checked((int) longValue);
                    }

                    // Non-integer boxed values, such as the double for 1.5, are rejected rather
                    // than truncated.
                    throw new InvalidOperationException(
                        $"Unexpected type for Integer token: {objValue.GetType().Name}");

                // On a Boolean token the boolean serializer either returns a value or throws, so
                // GetValueOrDefault only turns true into 1 and false into 0.
                case JsonToken.Boolean:
                    bool? boolNumberValue = await NullableBooleanSerializer.Instance.DeserializeAsync(
                        reader);
                    return boolNumberValue.GetValueOrDefault() ? 1 : 0;

                default:
                    throw new InvalidOperationException(
                        $"Unexpected token for deserialization: {reader.TokenType}");
            }
        }

        Task IJsonSerializer<int?>.SerializeAsync(int? element, IJsonWriter writer)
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

        public static IJsonSerializer<int?> Instance = new NullableInt32Serializer();
    }
}
