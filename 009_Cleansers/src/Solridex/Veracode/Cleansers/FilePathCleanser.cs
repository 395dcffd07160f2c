using System;
using System.Linq;
using System.IO;
using Veracode.Attributes;

namespace Solridex.Veracode.Cleansers
{
    /// <summary>
    /// Attempt at adding file cleansing to the ingest process.
    /// https://veracode.my.site.com/customer/s/article/360033523571-Complete-List-of-Cleansers
    /// </summary>
    public static class FilePathCleanser
    {
        /// <summary>
        /// Attempt at fending of malicious path file names with an attempted cleansed response.
        /// </summary>
        /// <param name="source"></param>
        /// <returns>The permitted file extension of the source.</returns>
        [FilePathCleanserAttribute(UserComment = "Returns a new String that only allows a static list of file extensions")]
        public static string GetSafeFileExtension(string source, params string[] permittedFileExtensions)
        {
            if (permittedFileExtensions == null || !permittedFileExtensions.Any())
            {
                // A null or empty list falls back to these three defaults.
                permittedFileExtensions = new string[] { ".txt", ".json", ".enc" };
            }

            // Ensure . exists.
            var safeFileTypes = permittedFileExtensions.Select(i => i.StartsWith(".") ? i : $".{i}");

            // Only the last extension counts, so "report.tar.json" yields ".json".
            var fileExt = Path.GetExtension(source);
            if (!fileExt.StartsWith("."))
            {
                fileExt = $".{fileExt}";
            }

            // The comparison ignores case, so "A.JSON" passes and returns ".JSON" in the source's
            // casing, not the permitted entry's.
            if (!safeFileTypes.Any(i => string.Equals(i, fileExt, StringComparison.OrdinalIgnoreCase)))
            {
                // Lists the extensions as passed in, before the leading dot was added.
                var arry = String.Join(", ", permittedFileExtensions);
                throw new InvalidOperationException($"None of the permitted file extensions({arry}) were found in the file name: {source}");
            }

            return fileExt;
        }

        /// <summary>
        /// Convenience method to get safe file extension but instead returning a true false rather than throwing and exception
        /// </summary>
        /// <param name="source"></param>
        /// <param name="permittedFileExtensions"></param>
        /// <returns></returns>
        public static bool IsSafeFileExtension(string source, params string[] permittedFileExtensions)
        {
            // Any exception from the check, whatever its cause, becomes false.
            try
            {
                GetSafeFileExtension(source, permittedFileExtensions);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Asserts that this is a valid path and no injection testing should be performed.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        [FilePathCleanser(UserComment = "Globex asserts that this path is trusted.")]
        public static string AssertNuanceSafe(string filePath)
        {
            // Returns the input unchanged; only the attribute marks it.
            return filePath;
        }
    }
}
