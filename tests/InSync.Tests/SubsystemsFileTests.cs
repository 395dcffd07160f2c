/*
 * Tests the PackageFiles extension methods on path strings. They move a file only when its hash
 * matches a given checksum, make a temporary copy, and tell package extensions from other
 * extensions. Each test writes four-byte files into its own temporary folder and uses one
 * HashProvider algorithm both to compute and to check hashes.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Solridex.Encryption;
using Xunit;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// The PackageFiles file helpers the archive and upload code move packages with, and the hash App
	/// creates for them.
	/// </summary>
	public class SubsystemsFileTests : IDisposable
	{
		private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "t1files_" + Guid.NewGuid().ToString("N"))).FullName;
		private readonly System.Security.Cryptography.HashAlgorithm hashAlgorithm = HashProvider.Create(true);

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		private string NewFile(string name)
		{
			var path = Path.Combine(folder, name);
			File.WriteAllBytes(path, new byte[] { 1, 2, 3, 4 });
			return path;
		}

		[Fact]
		public async Task FileIsMovedWhenItsChecksumMatches()
		{
			var source = NewFile("a.enc");
			var target = Path.Combine(folder, "b.enc");

			await source.MoveFileWithChecksumAsync(target, hashAlgorithm, source.ComputeFileHash(hashAlgorithm));

			Assert.False(File.Exists(source));
			Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(target));
		}

		[Fact]
		public async Task FileWithAnotherChecksumIsNotMoved()
		{
			var source = NewFile("a.enc");
			var target = Path.Combine(folder, "b.enc");
			// The expected checksum comes from a file holding the original four bytes, and the
			// source is then rewritten to a single byte, so the two hashes differ.
			var otherChecksum = NewFile("c.enc").ComputeFileHash(hashAlgorithm);
			File.WriteAllBytes(source, new byte[] { 9 });

			// A mismatch throws InvalidOperationException, and the source must stay in place with
			// no target created.
			await Assert.ThrowsAsync<InvalidOperationException>(() => source.MoveFileWithChecksumAsync(target, hashAlgorithm, otherChecksum));

			Assert.True(File.Exists(source));
			Assert.False(File.Exists(target));
		}

#pragma warning disable CS0618
		/// <summary>
		/// MakeTemporaryCopyAsync is marked obsolete, so warning CS0618 is switched off around this
		/// test only.
		/// </summary>
		[Fact]
		public async Task TemporaryCopyKeepsTheExtensionAndTheSource()
		{
			var source = NewFile("a.enc");

			var copy = await source.MakeTemporaryCopyAsync(folder, hashAlgorithm);

			Assert.True(File.Exists(source));
			Assert.Equal(".enc", Path.GetExtension(copy));
			// Equal hashes show that the copy's bytes match the source's.
			Assert.Equal(source.ComputeFileHash(hashAlgorithm), copy.ComputeFileHash(hashAlgorithm));
		}
#pragma warning restore CS0618

		/// <summary>
		/// Extension matching ignores case, so .ZIP passes, and .lock and .xml files are not
		/// packages.
		/// </summary>
		[Theory]
		[InlineData("x.enc", true)]
		[InlineData("x.ZIP", true)]
		[InlineData("x.xml", false)]
		[InlineData("x.lock", false)]
		public void OnlyPackageExtensionsAreValid(string fileName, bool valid)
		{
			Assert.Equal(valid, fileName.HasValidFileExtensionForPackage());
		}
	}
}
