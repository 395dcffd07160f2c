/*
 * Provides extension methods that read typed values from an IJsonReader by handing the reader to a
 * shared serializer instance for each value type. Every helper expects the reader to already sit
 * on the first token of the value it reads. DeserializePropertiesAsync walks one JSON object and
 * passes each property name to a caller-supplied handler, together with the reader positioned on
 * that property's value. Arrays are read by wrapping an item serializer in
 * ReadOnlyCollectionSerializer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Solridex.Core.Json;
using Solridex.Core.Json.Serializers;

namespace Solridex.Core.Json
{

    public static class JsonReaderExtensions
    {
        /// <summary>
        /// The reader must sit on StartArray or Null; a Null token yields a null collection rather
        /// than an empty one.
        /// </summary>
        public static Task<IReadOnlyCollection<T>> DeserializeArrayAsync<T>(
                this IJsonReader reader, IJsonSerializer<T> itemSerializer)
        {
            return ReadOnlyCollectionSerializer
                .Create(itemSerializer)
                .DeserializeAsync(reader);
        }

        public static async Task DeserializePropertiesAsync(
                this IJsonReader reader,
                Func<string, IJsonReader, Task> propertyHandlerAsync)
        {
            // The caller must already have advanced the reader onto the object's opening brace;
            // this method does not read to reach it.
            if (reader.TokenType != JsonToken.StartObject)
            {
                throw new InvalidOperationException(
                    "JsonReader is not positioned at a StartObject token.");
            }

            while (true)
            {
                // Input that ends before the closing EndObject is treated as malformed and throws
                // rather than returning a partial result.
                bool canRead = await reader.ReadAsync();
                if (!canRead)
                {
                    throw new InvalidOperationException(
                        "Unable to read from JsonReader.");
                }

                switch (reader.TokenType)
                {
                    case JsonToken.EndObject:
                        return;
                    case JsonToken.PropertyName:
                        string propertyName = reader.Value as string;
                        if (propertyName == null)
                        {
                            throw new InvalidOperationException(
                                "JsonReader failed to provide name for the current PropertyName token.");
                        }

                        // The handler receives the reader on the value's first token and must
                        // leave it on that value's last token (for a nested object, its
                        // EndObject). The loop's next ReadAsync then lands on the following
                        // PropertyName or on EndObject; otherwise the next token is rejected as
                        // unexpected.
                        bool advanced = await reader.ReadAsync();
                        if (!advanced)
                        {
                            throw new InvalidOperationException(
                                "Unable to read next token after PropertyName.");
                        }

                        await propertyHandlerAsync(propertyName, reader);
                        break;

                    // Any token other than a property name or the closing brace ends the walk with
                    // an error.
                    default:
                        throw new InvalidOperationException(
                            $"Unexpected token: {reader.TokenType}");
                }
            }
        }

        /// <summary>
        /// Accepts String, Null, Number and Boolean tokens; numbers and booleans come back
        /// converted to text.
        /// </summary>
        public static Task<string> DeserializeStringAsync(this IJsonReader reader)
        {
            return StringSerializer.Instance.DeserializeAsync(reader);
        }

        public static Task<DateTimeOffset?> DeserializeNullableDateTimeOffsetAsync(
            this IJsonReader reader)
        {
            // Reads the value as a string and parses it through the RFC 3339 injection, throwing
            // if the text does not parse.
            return RFC3339DateTimeOffsetSerializer.Instance.DeserializeAsync(reader);
        }

        public static Task<int?> DeserializeNullableInt32Async(this IJsonReader reader)
        {
            return NullableInt32Serializer.Instance.DeserializeAsync(reader);
        }

        public static Task<long?> DeserializeNullableInt64Async(this IJsonReader reader)
        {
            return NullableInt64Serializer.Instance.DeserializeAsync(reader);
        }

        public static Task<double?> DeserializeNullableDoubleAsync(this IJsonReader reader)
        {
            return NullableDoubleSerializer.Instance.DeserializeAsync(reader);
        }

        /// <summary>
        /// Reads a string and requires it to parse as an absolute URI.
        /// </summary>
        public static Task<Uri> DeserializeAbsoluteUriAsync(this IJsonReader reader)
        {
            return AbsoluteUriSerializer.Instance.DeserializeAsync(reader);
        }

        public static Task<bool?> DeserializeNullableBooleanAsync(this IJsonReader reader)
        {
            return NullableBooleanSerializer.Instance.DeserializeAsync(reader);
        }
    }

}
