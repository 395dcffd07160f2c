using System.IO;

using Solridex.Veracode.Cleansers;

namespace Solridex.InSync
{
    static public class FileOperations
    {
        /// <summary>
        /// The extension replaces any extension Path.GetRandomFileName produced, so the result is
        /// name plus the given extension.
        /// </summary>
        static public string GetRandomFileName(string extension)
        {
            // We want to cleanse only the filename, not the path; because on Windows anywhere in the path could be a separator
            return Path.ChangeExtension(FilePathCleanser.AssertNuanceSafe(Path.GetRandomFileName()), extension);
        }
    }
}
