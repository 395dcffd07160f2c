/*
 * Older package format built on System.IO.Packaging. InSyncPackage copies the input into a private
 * MemoryStream and opens a read/write Package over that copy, so edits never touch the caller's
 * stream. Initialize must be called before any part is used, and GetPackageBytes or Dispose closes
 * the package. LegacyCachePackage exposes the CacheData and LastUpdate parts as properties that
 * read or replace those parts directly in the open package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using Solridex.Core.XmlSerializers;

namespace Solridex.InSync.Packages
{
    [Obsolete("Replaced by ZipArchive format.")]
    public abstract class InSyncPackage : IDisposable
    {
        private MemoryStream packageStream;
        private bool packageClosed;
        private bool disposed;

        protected Package package { get; private set; }

        public void Initialize()
        {
            // An empty stream with FileMode.Create starts a new, empty package.
            Initialize(new MemoryStream(), FileMode.Create);
        }

        public void Initialize(MemoryStream loadStream, FileMode fileMode)
        {
            // Copies the whole load stream from its start, whatever its current position.
            loadStream.Seek(0, SeekOrigin.Begin);

            packageStream = new MemoryStream();
            loadStream.CopyTo(packageStream);
            packageStream.Seek(0, SeekOrigin.Begin);

            package = Package.Open(packageStream, fileMode, FileAccess.ReadWrite);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    ClosePackage();
                }
                disposed = true;
            }
        }

        private void ClosePackage()
        {
            // The flag makes closing happen once, whether GetPackageBytes or Dispose calls it
            // first.
            if (!packageClosed && package != null)
            {
                packageClosed = true;

                package.Flush();
                package.Close();
            }
        }

        internal byte[] GetPackageBytes()
        {
            // Closing flushes pending part data into packageStream, so the bytes are complete.
            // After this call the package can no longer be used.
            ClosePackage();

            // MemoryStream.ToArray copies the whole buffer whatever the stream's position.
            return packageStream.ToArray();
        }
    }

    [Obsolete("Replaced by ZipArchive format.")]
    public class LegacyCachePackage : InSyncPackage, IDisposable
    {
        private static readonly Uri CacheDataPartUri = new Uri("/CacheData", UriKind.Relative);
        private static readonly Uri LastUpdatePartUri = new Uri("/LastUpdate", UriKind.Relative);

        private bool disposed;

        public LegacyCachePackage()
            : base()
        { }

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
            base.Dispose(disposing);
        }

        public DateTimeOffset? LastUpdate
        {
            get
            {
                if (package.PartExists(LastUpdatePartUri))
                {
                    string dateTimeString;

                    using (Stream s = package.GetPart(LastUpdatePartUri).GetStream())
                    using (StreamReader reader = new StreamReader(s))
                    {
                        dateTimeString = reader.ReadToEnd();
                    }

                    // An empty part reads as null instead of failing in the parser.
                    if (string.IsNullOrEmpty(dateTimeString))
                        return null;

                    // The text is parsed as an RFC 3339 timestamp, the same format the setter
                    // writes.
                    return RFC3339Serializer.ParseDateTimeOffset(dateTimeString);
                }

                return null;
            }

            set
            {
                // Setting a value replaces the existing part; setting null only removes it.
                if (package.PartExists(LastUpdatePartUri))
                    package.DeletePart(LastUpdatePartUri);

                if (value != null)
                {
                    using (Stream s = package.CreatePart(LastUpdatePartUri, "text/plain", CompressionOption.Normal).GetStream(FileMode.Create, FileAccess.Write))
                    using (StreamWriter reader = new StreamWriter(s))
                    {
                        reader.Write(RFC3339Serializer.GetString(value.Value));
                    }
                }
            }
        }

        public Stream CacheData
        {
            get
            {
                if (package.PartExists(CacheDataPartUri))
                {
                    // Returns a stream over the part inside the package rather than a copy; the
                    // caller should dispose it.
                    return package.GetPart(CacheDataPartUri).GetStream();
                }

                return null;
            }
            set
            {
                if (package.PartExists(CacheDataPartUri))
                    package.DeletePart(CacheDataPartUri);

                if (value != null)
                {
                    var part = package.CreatePart(CacheDataPartUri, "text/xml", CompressionOption.Normal);

                    // Copies from the source stream's current position into the new part.
                    value.CopyTo(part.GetStream(FileMode.Create, FileAccess.Write));
                }
            }
        }
    }

}
