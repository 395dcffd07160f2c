using System;
using System.Threading.Tasks;

namespace Solridex.Core
{
    public static class JsonDocumentExtensions
    {
        /// <summary>
        /// Reads a whole document from a reader that has not been read yet: the first token, the
        /// value through the serializer, and then the end of input. Empty input or anything after
        /// the value throws.
        /// </summary>
        public static async Task<T> DeserializeDocumentAsync<T>(this IJsonSerializer<T> serializer, IJsonReader reader)
        {
            if (!await reader.ReadAsync())
            {
                throw new InvalidOperationException("JSON document is empty.");
            }

            T document = await serializer.DeserializeAsync(reader);

            if (await reader.ReadAsync())
            {
                throw new InvalidOperationException(
                    $"Unexpected token after the JSON document: {reader.TokenType}");
            }

            return document;
        }
    }
}
