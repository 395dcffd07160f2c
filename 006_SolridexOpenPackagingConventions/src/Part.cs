using System.IO.Compression;

namespace Solridex.OpenPackagingConventions
{
    /// <summary>
    /// One zip entry of a package with its content type.
    /// </summary>
    public class Part
    {
        internal Part(string entryName, string contentType, CompressionLevel compressionLevel, long length)
        {
            EntryName = entryName;
            ContentType = contentType;
            CompressionLevel = compressionLevel;
            Length = length;
        }

        internal string EntryName { get; }

        internal CompressionLevel CompressionLevel { get; }

        public string ContentType { get; }

        /// <summary>
        /// Uncompressed length of the entry; 0 for a part created for writing.
        /// </summary>
        public long Length { get; }
    }
}
