/*
 * Wraps another stream, reports a length fixed at construction and counts its own position from
 * the bytes it reads and writes. Most members forward directly to the wrapped stream. Seeking,
 * setting the position and setting the length throw NotSupportedException. The wrapper owns the
 * wrapped stream and disposes it along with itself.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;

namespace Solridex.InSync.Packages
{
  class WrappedDeflateStream : Stream
  {
    Stream baseStream;
    /// <summary>
    /// Counts bytes moved through Read, ReadAsync, Write and WriteAsync.
    /// </summary>
    long wrappedPosition;
    /// <summary>
    /// The length passed in at construction, reported as-is without consulting the wrapped stream.
    /// </summary>
    long wrappedLength;

    public WrappedDeflateStream(Stream baseStream, long length)
    {
      this.baseStream = baseStream;
      this.wrappedPosition = 0;
      this.wrappedLength = length;
    }

    protected override void Dispose(bool disposing)
    {
      // Nulling the field keeps repeated Dispose calls from disposing the wrapped stream twice.
      if (disposing && (this.baseStream != null))
      {
        this.baseStream.Dispose();
        this.baseStream = null;
      }

      base.Dispose(disposing);
    }

    public override bool CanRead => this.baseStream.CanRead;

    public override bool CanSeek => this.baseStream.CanSeek;

    public override bool CanTimeout => this.baseStream.CanTimeout;

    public override bool CanWrite => this.baseStream.CanWrite;

    public override System.Threading.Tasks.Task CopyToAsync(Stream destination, int bufferSize, CancellationToken cancellationToken)
    {
      // Copies straight from the wrapped stream, so these bytes are not added to Position.
      return (this.baseStream.CopyToAsync(destination, bufferSize, cancellationToken));
    }

    public override int ReadTimeout
    {
      get
      {
        return (this.baseStream.ReadTimeout);
      }
      set
      {
        this.baseStream.ReadTimeout = value;
      }
    }

    public override int WriteTimeout
    {
      get
      {
        return (this.baseStream.WriteTimeout);
      }
      set
      {
        this.baseStream.WriteTimeout = value;
      }
    }

    public override long Length { get { return this.wrappedLength; } }

    public override long Position
    {
      get => this.wrappedPosition; set
      {
        throw new NotSupportedException("Cannot set the Position of a DeflateStream");
      }
    }

    public override void Flush()
    {
      this.baseStream.Flush();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      // Advances by the count actually read: a request for 4096 bytes that returns 1000 moves
      // Position by 1000.
      var retVal = this.baseStream.Read(buffer, offset, count);
      this.wrappedPosition += retVal;
      return retVal;
    }

    public override async System.Threading.Tasks.Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
    {
      var retVal = await this.baseStream.ReadAsync(buffer, offset, count, cancellationToken);
      this.wrappedPosition += retVal;
      return retVal;
    }
    public override int ReadByte()
    {
      // The base Stream.ReadByte reads through the overridden Read, so single bytes are counted
      // too.
      return base.ReadByte();
    }
    public override async System.Threading.Tasks.Task FlushAsync(CancellationToken cancellationToken)
    {
      await this.baseStream.FlushAsync();
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      throw new NotSupportedException("Cannot Seek a DeflateStream");
    }

    public override void SetLength(long value)
    {
      throw new NotSupportedException("Cannot SetLength on a DeflateStream");
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      this.baseStream.Write(buffer, offset, count);
      // Advances by the requested count, since Write has no return value.
      this.wrappedPosition += count;
    }

    public override async System.Threading.Tasks.Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
    {
      await this.baseStream.WriteAsync(buffer, offset, count, cancellationToken);
      this.wrappedPosition += count;
    }

    public override void WriteByte(byte value)
    {
      // The base Stream.WriteByte writes through the overridden Write, so the byte is counted.
      base.WriteByte(value);
    }
  }
}
