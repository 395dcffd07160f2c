/*
 * Writes a model as JSON to an existing TextWriter, using the given serializer over a
 * Newtonsoft-backed writer.
 */
using System.IO;
using System.Threading.Tasks;

namespace Solridex.Core.Json
{
    public static class TextWriterExtensions
    {
        public static async Task SerializeJsonAsync<T>(
            this TextWriter writer, T model, IJsonSerializer<T> serializer)
        {
            // The TextWriter is neither disposed nor closed here, so the caller keeps ownership of
            // it and of when it is flushed.
            var jsonWriter = new NewtonsoftJsonWriter(writer);
            await serializer.SerializeAsync(model, jsonWriter);
        }

    }
}
