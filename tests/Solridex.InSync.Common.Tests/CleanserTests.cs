/*
 * Checks FilePathCleanser's extension filter, with and without an explicit permitted list, and the
 * CRLF line-break remover.
 */
using System;
using Solridex.Veracode.Cleansers;
using Xunit;

namespace Solridex.InSync.Common.Tests
{
    public class CleanserTests
    {
        [Theory]
        [InlineData("C:/in/notes.TXT", new string[0], ".TXT")]
        [InlineData("dictation.wav", new[] { "wav", ".ds2" }, ".wav")]
        public void GetSafeFileExtension_ReturnsPermittedExtension(string path, string[] permitted, string expected)
        {
            Assert.Equal(expected, FilePathCleanser.GetSafeFileExtension(path, permitted));
        }

        [Theory]
        [InlineData("run.exe")]
        [InlineData("notes")]
        public void GetSafeFileExtension_RejectsOtherExtensions(string path)
        {
            // An extension outside the allowed set, or no extension at all, throws from
            // GetSafeFileExtension and reads as false from IsSafeFileExtension.
            Assert.Throws<InvalidOperationException>(() => FilePathCleanser.GetSafeFileExtension(path));
            Assert.False(FilePathCleanser.IsSafeFileExtension(path));
        }

        [Fact]
        public void CRLFRemove_DropsLineBreaks()
        {
            // Both CR and LF are removed wherever they occur, a trailing newline included.
            Assert.Equal("ab", CRLF.Remove("a\r\nb\n"));
        }
    }
}
