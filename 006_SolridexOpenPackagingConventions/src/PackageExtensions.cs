/*
 * Pairs each of the package's stream openers with a caller's delegate: reads go through
 * OpenReadableStream and writes through OpenWritableStream, each in blocking and awaitable forms.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Solridex.OpenPackagingConventions
{
    /// <summary>
    /// Reads or writes one part through a stream that is disposed when the callback returns.
    /// </summary>
    public static class PackageExtensions
    {
        public static T Deserialize<T>(this Package package, Part part, Func<Stream, T> deserializer)
        {
            using (var stream = package.OpenReadableStream(part))
            {
                return deserializer(stream);
            }
        }

        public static async Task<T> DeserializeAsync<T>(this Package package, Part part, Func<Stream, Task<T>> deserializer)
        {
            using (var stream = package.OpenReadableStream(part))
            {
                // The await sits inside the using, so the stream stays open until the returned
                // task finishes; returning the task directly would dispose the stream too early.
                return await deserializer(stream);
            }
        }

        public static void Serialize<T>(this Package package, Part part, T model, Action<T, Stream> serializer)
        {
            // Closing this stream ends the entry, and that must happen before the next part is
            // written.
            using (var stream = package.OpenWritableStream(part))
            {
                serializer(model, stream);
            }
        }

        public static async Task SerializeAsync<T>(this Package package, Part part, T model, Func<T, Stream, Task> serializer)
        {
            using (var stream = package.OpenWritableStream(part))
            {
                await serializer(model, stream);
            }
        }
    }
}
