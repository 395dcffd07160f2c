using System.Net.Http;
using System.Threading.Tasks;
using Solridex.Atom;
using Solridex.Atom.Serializer;
using Solridex.Core;

namespace Solridex.InSync.ServiceProxy.Extensions
{
    /// <summary>
    /// Reads a response body as an Atom document. The body is buffered by HttpClient, so one
    /// response can be read as an entry and again for its content.
    /// </summary>
    internal static class HttpContentExtensions
    {
        internal static async Task<Document> GetAtomDocumentAsync(this HttpContent content)
        {
            IXmlSerializer<Document> serializer = new AtomXmlSerializer();
            return await serializer.DeserializeAsync(await content.ReadAsStringAsync());
        }

        /// <summary>
        /// Throws InvalidCastException when the body is a feed.
        /// </summary>
        internal static async Task<Entry> GetAtomEntryAsync(this HttpContent content)
        {
            IXmlSerializer<Entry> serializer = new AtomXmlSerializer();
            return await serializer.DeserializeAsync(await content.ReadAsStringAsync());
        }

        /// <summary>
        /// Throws InvalidCastException when the body is an entry.
        /// </summary>
        internal static async Task<Feed> GetAtomFeedAsync(this HttpContent content)
        {
            IXmlSerializer<Feed> serializer = new AtomXmlSerializer();
            return await serializer.DeserializeAsync(await content.ReadAsStringAsync());
        }

        /// <summary>
        /// The ShadowSync model inside the entry's content; null (default) when the entry has no
        /// content.
        /// </summary>
        internal static async Task<T> GetAtomContentAsync<T>(this HttpContent content)
        {
            var entry = await content.GetAtomEntryAsync();
            if (entry.Content == null)
            {
                return default(T);
            }
            return await entry.Content.ApplyVisitor(new ShadowSyncModelContentVisitor<T>());
        }
    }
}
