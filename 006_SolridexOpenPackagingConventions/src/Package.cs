using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;

namespace Solridex.OpenPackagingConventions
{
    /// <summary>
    /// A zip archive in the Open Packaging Conventions layout: the parts, their content types in
    /// [Content_Types].xml and the package relationships in _rels/.rels. For writing, create the
    /// parts and add the relationships first, then call PrepareForWritingAsync, then write the
    /// parts one at a time.
    /// </summary>
    public class Package : IDisposable
    {
        private const string CONTENT_TYPES_ENTRY = "[Content_Types].xml";
        private const string RELATIONSHIPS_ENTRY = "_rels/.rels";
        private const string RELATIONSHIPS_EXTENSION = "rels";
        private const string RELATIONSHIPS_CONTENT_TYPE = "application/vnd.openxmlformats-package.relationships+xml";

        private readonly Serializer serializer = new Serializer();
        private ZipArchive archive;
        private ContentTypes contentTypes = new ContentTypes { Items = new List<ContentTypeItem>() };
        private Relationships relationships = new Relationships { Items = new List<Relationship>() };

        public async Task OpenAsync(Stream stream, ZipArchiveMode mode, bool shouldLeaveOpen)
        {
            archive = new ZipArchive(stream, mode, shouldLeaveOpen);

            if (mode == ZipArchiveMode.Create)
                return;

            var contentTypesEntry = archive.GetEntry(CONTENT_TYPES_ENTRY);
            if (contentTypesEntry != null)
                contentTypes = await ReadXmlAsync<ContentTypes>(contentTypesEntry);

            var relationshipsEntry = archive.GetEntry(RELATIONSHIPS_ENTRY);
            if (relationshipsEntry != null)
                relationships = await ReadXmlAsync<Relationships>(relationshipsEntry);
        }

        /// <summary>
        /// Returns null when the archive has no entry of that name. The content type is the
        /// part's Override, else the Default for its extension.
        /// </summary>
        public Part GetPartFromEntryName(string entryName)
        {
            var entry = archive.GetEntry(entryName);
            if (entry == null)
                return null;

            var partName = UriExtensions.GetPartUriFromPath(entryName).ToString();
            var extension = Path.GetExtension(entryName).TrimStart('.');
            var items = contentTypes.Items ?? new List<ContentTypeItem>();
            var contentType = items.OfType<ContentTypeOverride>().FirstOrDefault(o => string.Equals(o.PartName, partName, StringComparison.OrdinalIgnoreCase))?.ContentType
                              ?? items.OfType<ContentTypeDefault>().FirstOrDefault(d => string.Equals(d.Extension, extension, StringComparison.OrdinalIgnoreCase))?.ContentType;

            return new Part(entryName, contentType, CompressionLevel.Optimal, entry.Length);
        }

        /// <summary>
        /// The first package relationship of the given type, or null.
        /// </summary>
        public Relationship GetRelationship(Uri relationshipType)
        {
            return relationships.Items?.FirstOrDefault(r => r.Type == relationshipType);
        }

        public void AddRelationship(Relationship relationship)
        {
            relationships.Items.Add(relationship);
        }

        /// <summary>
        /// Records the part and its content type. The entry itself is written later, when the part
        /// is serialized.
        /// </summary>
        public Part CreatePartWithoutRelationship(string entryName, string contentType, CompressionLevel compressionLevel = CompressionLevel.Optimal)
        {
            contentTypes.Items.Add(new ContentTypeOverride { PartName = UriExtensions.GetPartUriFromPath(entryName).ToString(), ContentType = contentType });
            return new Part(entryName, contentType, compressionLevel, 0);
        }

        /// <summary>
        /// Writes [Content_Types].xml and _rels/.rels, so every part must be created and every
        /// relationship added before this call.
        /// </summary>
        public async Task PrepareForWritingAsync()
        {
            contentTypes.Items.Add(new ContentTypeDefault { Extension = RELATIONSHIPS_EXTENSION, ContentType = RELATIONSHIPS_CONTENT_TYPE });

            await WriteXmlAsync(CONTENT_TYPES_ENTRY, "Types", Serializer.NAMESPACE_CT, contentTypes);
            await WriteXmlAsync(RELATIONSHIPS_ENTRY, "Relationships", Serializer.NAMESPACE_REL, relationships);
        }

        public Stream OpenReadableStream(Part part)
        {
            return archive.GetEntry(part.EntryName).Open();
        }

        /// <summary>
        /// Creates the part's entry. In Create mode only one entry can be open at a time, so the
        /// stream must be disposed before the next part is written.
        /// </summary>
        internal Stream OpenWritableStream(Part part)
        {
            return archive.CreateEntry(part.EntryName, part.CompressionLevel).Open();
        }

        public void Dispose()
        {
            archive?.Dispose();
        }

        private async Task<T> ReadXmlAsync<T>(ZipArchiveEntry entry)
        {
            using (var stream = entry.Open())
            using (var xmlReader = XmlReader.Create(stream, new XmlReaderSettings { Async = true }))
            {
                xmlReader.MoveToContent();
                return await ((IXmlSerializer<T>)serializer).DeserializeAsync(xmlReader);
            }
        }

        /// <summary>
        /// The serializer expects the root start element to be written already and closes it.
        /// </summary>
        private async Task WriteXmlAsync<T>(string entryName, string rootName, string rootNamespace, T model)
        {
            using (var stream = archive.CreateEntry(entryName).Open())
            using (var xmlWriter = XmlWriter.Create(stream, new XmlWriterSettings { Async = true }))
            {
                xmlWriter.WriteStartElement(rootName, rootNamespace);
                await ((IXmlSerializer<T>)serializer).SerializeAsync(model, xmlWriter);
            }
        }
    }
}
