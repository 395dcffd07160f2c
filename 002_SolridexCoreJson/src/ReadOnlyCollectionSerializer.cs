/*
 * Serializes a read-only collection as a JSON array by delegating each element to an item
 * serializer, and maps a JSON null to a null collection in both directions. The non-generic static
 * class exists so Create can infer T from the item serializer. Deserialization walks tokens until
 * EndArray and hands each element's first token to the item serializer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solridex.Core.Json
{
    public static class ReadOnlyCollectionSerializer
    {
        public static IJsonSerializer<IReadOnlyCollection<T>> Create<T>(
                IJsonSerializer<T> itemSerializer)
        {
            return new ReadOnlyCollectionSerializer<T>(itemSerializer);
        }
    }

    public class ReadOnlyCollectionSerializer<T> : IJsonSerializer<IReadOnlyCollection<T>>
    {
        private readonly IJsonSerializer<T> itemSerializer;

        public ReadOnlyCollectionSerializer(IJsonSerializer<T> itemSerializer)
        {
            this.itemSerializer = itemSerializer;
        }

        /// <summary>
        /// Returns a List&lt;T&gt;, in the order read. An empty array "[]" yields an empty list,
        /// and JSON null yields null.
        /// </summary>
        async Task<IReadOnlyCollection<T>> IJsonSerializer<IReadOnlyCollection<T>>.DeserializeAsync(
                IJsonReader reader)
        {
            List<T> items = new List<T>();

            switch (reader.TokenType)
            {
                case JsonToken.StartArray:
                    break;
                case JsonToken.Null:
                    return null;
                default:
                    throw new InvalidOperationException(
                        "IJsonReader is not positioned at a StartArray token.");
            }

            while (true)
            {
                // The input ending before EndArray throws rather than returning the elements read
                // so far.
                bool moved = await reader.ReadAsync();
                if (!moved)
                {
                    throw new InvalidOperationException(
                        "Unable to read from JsonReader.");
                }

                switch (reader.TokenType)
                {
                    case JsonToken.EndArray:
                        return items;

                    // These tokens cannot start an array element, so they are rejected here. Value
                    // tokens, StartObject and StartArray fall through to the item serializer.
                    case JsonToken.None:
                    case JsonToken.EndObject:
                    case JsonToken.PropertyName:
                        throw new InvalidOperationException(
                            $"Unexpected token: {reader.TokenType}");
                }

                // The item serializer must leave the reader on the element's last token so that
                // the next ReadAsync reaches the following element. Example: for [1,2] with an int
                // serializer, the loop reads Number 1, Number 2, then EndArray and returns two
                // items.
                T item = await this.itemSerializer.DeserializeAsync(reader);
                items.Add(item);
            }
        }

        async Task IJsonSerializer<IReadOnlyCollection<T>>.SerializeAsync(
            IReadOnlyCollection<T> value, IJsonWriter writer)
        {
            // A null collection is written as JSON null, not as an empty array, which keeps the
            // round trip with the Null case above.
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            writer.WriteStartArray();

            foreach (T item in value)
            {
                await this.itemSerializer.SerializeAsync(item, writer);
            }

            writer.WriteEndArray();
        }
    }
}
