/*
 * Reads and writes a cache snapshot as a zip package that can hold two entries: a plain-text
 * "LastUpdate" timestamp and an XML "CacheData" blob. LoadAsync opens the caller's stream for
 * reading and fills a CachePackage, reading each property through a Try helper keyed on its entry
 * name. SaveAsync declares every part first, calls PrepareForWritingAsync, and only then writes
 * part content. The entry-name constants are therefore the contract between the two directions.
 * Both methods dispose the package but ask it to leave the caller's stream open.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Solridex.OpenPackagingConventions;
using Solridex.Core;

namespace Solridex.InSync.Packages
{
    public class CachePackage
    {
        /// <summary>
        /// Optional: when null, SaveAsync creates no LastUpdate part.
        /// </summary>
        public DateTimeOffset? LastUpdate { get; set; }
        /// <summary>
        /// Required by SaveAsync. Its content is copied from the stream's current position, so a
        /// stream that has already been read must be rewound before saving.
        /// </summary>
        public Stream CacheData { get; set; }
    }

    public static class CacheZipArchive
    {
        // Part Paths
        private const string CACHE_DATA_ENTRY = "CacheData";
        private const string LAST_UPDATE_ENTRY = "LastUpdate";

        // Content Types
        private const string ZIPARCHIVE_PLAIN_TEXT_FORMAT = "text/plain";
        private const string ZIPARCHIVE_XML_FORMAT = "text/xml";

        public static async Task<CachePackage> LoadAsync(Stream stream)
        {
            using (var package = new Package())
            {
                // Read mode only reads an existing archive. The caller keeps ownership of the
                // stream and must close it.
                await package.OpenAsync(stream, System.IO.Compression.ZipArchiveMode.Read, shouldLeaveOpen: true);

                return new CachePackage
                {
                    LastUpdate = package.TryDeserializeStruct(
                                        entryName: LAST_UPDATE_ENTRY,
                                        deserialize: StreamExtensions.ReadDateTimeOffset),
                    CacheData = package.TryDeserialize(
                                        entryName: CACHE_DATA_ENTRY,
                                        deserialize: StreamExtensions.ReadMemoryStream)
                };
            }
        }

        public static async Task SaveAsync(Stream stream, CachePackage model)
        {
            // The check runs before OpenAsync, so nothing is written to the target stream when
            // there is no cache data.
            if (model.CacheData == null)
                throw new InvalidOperationException("Cache Stream is empty");

            using (var package = new Package())
            {
                await package.OpenAsync(stream, System.IO.Compression.ZipArchiveMode.Create, shouldLeaveOpen: true);

                var lastUpdatePart = model.LastUpdate == null ? null :
                                     package.CreatePartWithoutRelationship(
                                        entryName: LAST_UPDATE_ENTRY,
                                        contentType: ZIPARCHIVE_PLAIN_TEXT_FORMAT);
                var cacheDataPart = model.CacheData == null ? null :
                                     package.CreatePartWithoutRelationship(
                                        entryName: CACHE_DATA_ENTRY,
                                        contentType: ZIPARCHIVE_XML_FORMAT);

                // All parts are declared above this call and their content is written only after
                // it; a new part must follow the same order.
                await package.PrepareForWritingAsync();

                package.TrySerialize(part: lastUpdatePart,
                                    model: model.LastUpdate,
                                    serialize: StreamExtensions.WriteDateTimeOffset);

                package.TrySerialize(part: cacheDataPart,
                                    model: model.CacheData,
                                    serialize: (s, m) =>
                                    {
                                        // Copies from the cache stream's current position to its
                                        // end into the part stream.
                                        m.CopyTo(s);
                                    });
            }
        }
    }
}
