/*
 * Converts a whole value to a JSON string and back by pairing an IJsonSerializer with the
 * Newtonsoft-backed reader and writer over in-memory text. The serializer itself decides the shape
 * of the JSON, so these helpers only supply the text buffer.
 */
using System.Threading.Tasks;

namespace Solridex.Core.Json
{
    public static class JsonSerializerExtensions
    {
        public static async Task<string> SerializeDocumentStringAsync<T>(
            this IJsonSerializer<T> serializer, T data)
        {
            var sb = new System.Text.StringBuilder();

            // The StringBuilder is read only after the using block has disposed the StringWriter,
            // so all output written by the serializer is in the result.
            using (var stringWriter = new System.IO.StringWriter(sb))
            {
                var jsonWriter = new NewtonsoftJsonWriter(stringWriter);
                await serializer.SerializeAsync(data, jsonWriter);
            }

            return sb.ToString();
        }

        public static async Task<T> DeserializeDocumentStringAsync<T>(
            this IJsonSerializer<T> serializer, string json)
        {
            using (var stringReader = new System.IO.StringReader(json))
            {
                var jsonReader = new NewtonsoftJsonReader(stringReader);
                // DeserializeDocumentAsync is used instead of DeserializeAsync, so positioning the
                // reader on the document's first token is left to that method.
                return await serializer.DeserializeDocumentAsync(jsonReader);
            }
        }
    }
}
