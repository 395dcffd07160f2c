/*
 * Reads a nullable double from a Null or Number token, widening whichever boxed numeric type the
 * reader supplies. On writing, null becomes JSON null and any other value is written as a number.
 * Other serializers reuse it; StringSerializer, for example, formats numbers through it. Instances
 * come only from the shared Instance.
 */
using System;
using Solridex.Core.Json;
using System.Threading.Tasks;

namespace Solridex.Core.Json.Serializers
{
    public class NullableDoubleSerializer : IJsonSerializer<double?>
    {
        private NullableDoubleSerializer() {}

        async Task<double?> IJsonSerializer<double?>.DeserializeAsync(IJsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    return null;

                // Five boxed numeric types are accepted and converted to double. Large longs can
                // lose precision: 9007199254740993 becomes 9007199254740992. Any other boxed type
                // throws.
                case JsonToken.Number:
                    object objValue = reader.Value;
                    switch (objValue)
                    {
                        case double doubleValue:
                            return doubleValue;

                        case float floatValue:
                            return (double) floatValue;

                        case decimal decimalValue:
                            return Convert.ToDouble(decimalValue);

                        case long longValue:
                            return (double) longValue;

                        case int intValue:
                            return (double) intValue;
                    }

                    throw new InvalidOperationException(
                        $"Unexpected type for Number token: {objValue.GetType().Name}");

                // Strings and booleans are not coerced to numbers here, unlike in the integer
                // serializers.
                default:
                    throw new InvalidOperationException(
                        $"Unexpected token for deserialization: {reader.TokenType}");
            }
        }

        Task IJsonSerializer<double?>.SerializeAsync(double? element, IJsonWriter writer)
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

        public static IJsonSerializer<double?> Instance = new NullableDoubleSerializer();
    }
}
