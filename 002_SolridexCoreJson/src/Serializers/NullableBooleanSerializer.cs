/*
 * Reads a nullable boolean from a Null, Boolean or integer Number token and writes it back through
 * the writer's boolean method. Integers are treated as truth values, so zero is false and any
 * other value is true. The constructor is private, so all use goes through the shared Instance.
 */
using System;
using System.Threading.Tasks;
using Solridex.Core.Json;

namespace Solridex.Core.Json.Serializers
{
    /// <summary>
    /// With the private constructor, Instance below is the only way to obtain this serializer.
    /// </summary>
    public class NullableBooleanSerializer : IJsonSerializer<bool?>
    {
        private NullableBooleanSerializer() {}

        async Task<bool?> IJsonSerializer<bool?>.DeserializeAsync(IJsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    return null;

                // Only long and int boxed values are accepted. Example: 2 gives true and 0 gives
                // false, while a fractional number such as 1.5 arrives as another type and throws.
                case JsonToken.Number:
                    var numberValue = reader.Value;
                    switch (numberValue)
                    {
                        case long longNumberValue:
                            return longNumberValue != 0;

                        case int intNumberValue:
                            return intNumberValue != 0;
                    }

                    throw new InvalidOperationException(
                        $"Unexpected type for Integer token: {numberValue.GetType().Name}");


                // A Boolean token whose value is not a boxed bool is rejected rather than coerced.
                case JsonToken.Boolean:
                    object objValue = reader.Value;
                    switch (objValue)
                    {
                        case bool boolValue:
                            return boolValue;
                    }

                    throw new InvalidOperationException(
                        $"Unexpected value for Boolean token: {objValue}");

                default:
                    throw new InvalidOperationException(
                        $"Unexpected token for deserialization: {reader.TokenType}");
            }
        }

        /// <summary>
        /// The nullable is passed through unchanged, so a null element relies on WriteBoolean to
        /// write JSON null.
        /// </summary>
        Task IJsonSerializer<bool?>.SerializeAsync(bool? element, IJsonWriter writer)
        {
            writer.WriteBoolean(element);
            return Task.FromResult(0);
        }

        public static IJsonSerializer<bool?> Instance = new NullableBooleanSerializer();
    }
}
