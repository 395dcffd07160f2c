/*
 * Reads a string from a JSON token and writes it as a JSON string. Null gives null, strings are
 * returned as is, and numbers and booleans are converted to invariant text through the shared
 * numeric and boolean serializers. Instances come only from the shared Instance.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Solridex.Core.Json;

namespace Solridex.Core.Json.Serializers
{
    public class StringSerializer : IJsonSerializer<string>
    {
        private StringSerializer() {}

        async Task<string> IJsonSerializer<string>.DeserializeAsync(IJsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    return null;

                case JsonToken.String:
                    // If the token's value is not a string, the as cast gives null rather than
                    // throwing.
                    return reader.Value as string;

                case JsonToken.Number:
                    // Numbers go through double, so the text is the double's round-trip ToString
                    // in the invariant culture; for example, an integer 10 becomes "10".
                    var number = await NullableDoubleSerializer.Instance.DeserializeAsync(
                        reader);
                    return number?.ToString("R", CultureInfo.InvariantCulture) ?? "";

                case JsonToken.Boolean:
                    var boolean = await NullableBooleanSerializer.Instance.DeserializeAsync(
                        reader);
                    // Booleans become the lowercase JSON literals "true" and "false", not
                    // bool.ToString's "True" and "False".
                    return boolean.GetValueOrDefault() ? "true" : "false";

                // Objects and arrays are rejected, so a string field cannot hold a nested
                // structure.
                default:
                    throw new InvalidOperationException(
                        $"Unexpected token for deserialization: {reader.TokenType}");
            }
        }

        Task IJsonSerializer<string>.SerializeAsync(string element, IJsonWriter writer)
        {
            writer.WriteString(element);
            return Task.FromResult(0);
        }

        public static IJsonSerializer<string> Instance = new StringSerializer();
    }
}
