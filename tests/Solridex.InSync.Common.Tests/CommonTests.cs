/*
 * Checks the path-to-audio-type extension methods and the checksums produced by HashFactory.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;

namespace Solridex.InSync.Common.Tests
{
    public class CommonTests
    {
        [Theory]
        [InlineData("note.Ds2", "AUDIO/X-DS2")]
        [InlineData("note.xyz", AudioTypeExtensions.UnknownMimeType)]
        [InlineData("note", AudioTypeExtensions.UnknownMimeType)]
        [InlineData(null, AudioTypeExtensions.UnknownMimeType)]
        public void ToMimeType_MapsExtensionOrGivesUnknown(string path, string expected)
        {
            // ToMimeType is an extension method, so calling it on a null path is legal.
            Assert.Equal(expected, path.ToMimeType());
        }

        [Theory]
        [InlineData("note.M4A", DictationFileTypes.M4A)]
        [InlineData("note.xyz", AudioTypeExtensions.UnknownFileType)]
        [InlineData("note", AudioTypeExtensions.UnknownFileType)]
        [InlineData(null, AudioTypeExtensions.UnknownFileType)]
        public void ToFileType_MapsExtensionOrGivesUnknown(string path, int expected)
        {
            Assert.Equal(expected, path.ToFileType());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void GetCheckSum_IsSha1OfTheBytes(bool useFIPSHash)
        {
            // Both hash settings must produce the same 20-byte digest for the same input, compared
            // here as 40 lowercase hex characters.
            var checksum = new HashFactory(useFIPSHash).GetCheckSum(Encoding.ASCII.GetBytes("abc"));

            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d",
                string.Concat(checksum.Select(b => b.ToString("x2"))));
        }
    }
}
