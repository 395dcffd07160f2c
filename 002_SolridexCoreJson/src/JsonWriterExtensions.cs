/*
 * Writes one named JSON property in a single call: the property name goes out first, then either a
 * null literal or the serializer's output for the value. Overloads cover reference types, nullable
 * value types and read-only collections.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Solridex.Core.Json;

namespace Solridex.Core.Json
{
    public static class JsonWriterExtensions
    {
        /// <summary>
        /// For reference types, a null value is written as JSON null here, so the serializer is
        /// only ever called with a non-null value.
        /// </summary>
        public static async Task WritePropertyAsync<T>(
            this IJsonWriter writer, string name, T value, IJsonSerializer<T> serializer)
            where T : class
        {
            writer.WritePropertyName(name);
            if (value == null)
            {
                writer.WriteNull();
            }
            else
            {
                await serializer.SerializeAsync(value, writer);
            }
        }

        /// <summary>
        /// For nullable structs, an empty value becomes JSON null. Otherwise value.Value is passed,
        /// and it converts back to a T? that always has a value.
        /// </summary>
        public static async Task WritePropertyAsync<T>(
            this IJsonWriter writer, string name, T? value, IJsonSerializer<T?> serializer)
            where T : struct
        {
            writer.WritePropertyName(name);
            if (!value.HasValue)
            {
                writer.WriteNull();
            }
            else
            {
                await serializer.SerializeAsync(value.Value, writer);
            }
        }

        /// <summary>
        /// The collection is wrapped in a collection serializer, and the call then resolves to the
        /// reference-type overload above. A null collection is therefore written as null before the
        /// wrapper runs.
        /// </summary>
        public static Task WritePropertyAsync<T>(
            this IJsonWriter writer,
            string name,
            IReadOnlyCollection<T> items,
            IJsonSerializer<T> itemSerializer)
        {
            var collectionSerializer = ReadOnlyCollectionSerializer
                .Create(itemSerializer);

            return writer.WritePropertyAsync(
                name, items, collectionSerializer);
        }
    }
}
