using System;
using System.IO;
using System.Security.Cryptography;

namespace Solridex.Encryption
{
	/// <summary>
	/// Streams that encrypt what is written to a stream or decrypt what is read from it. The
	/// given stream stays open: it belongs to the caller.
	/// </summary>
	public static class CryptoTransformExtensions
	{
		public static CryptoStream GetEncryptingStream(this ICryptoTransform encryptor, Stream stream)
		{
			return new CryptoStream(stream, encryptor, CryptoStreamMode.Write, true);
		}

		public static CryptoStream GetDecryptingStream(this ICryptoTransform decryptor, Stream stream)
		{
			return new CryptoStream(stream, decryptor, CryptoStreamMode.Read, true);
		}

		/// <summary>
		/// The crypto stream as a stream that counts its own position, for readers and writers
		/// that ask for one; disposing it disposes the crypto stream, which writes the last block.
		/// </summary>
		public static Stream Wrap(this CryptoStream cryptoStream)
		{
			return new PositionCountingStream(cryptoStream);
		}

		private sealed class PositionCountingStream : Stream
		{
			private readonly Stream baseStream;
			private long position;

			public PositionCountingStream(Stream baseStream)
			{
				this.baseStream = baseStream;
			}

			public override bool CanRead => baseStream.CanRead;

			public override bool CanSeek => false;

			public override bool CanWrite => baseStream.CanWrite;

			public override long Length => throw new NotSupportedException();

			public override long Position
			{
				get => position;
				set => throw new NotSupportedException();
			}

			public override void Flush()
			{
				baseStream.Flush();
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				int read = baseStream.Read(buffer, offset, count);
				position += read;
				return read;
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				baseStream.Write(buffer, offset, count);
				position += count;
			}

			public override long Seek(long offset, SeekOrigin origin)
			{
				throw new NotSupportedException();
			}

			public override void SetLength(long value)
			{
				throw new NotSupportedException();
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
					baseStream.Dispose();
				base.Dispose(disposing);
			}
		}
	}
}
