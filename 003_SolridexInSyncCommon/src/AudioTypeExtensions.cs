/*
 * Turns a file path into a dictation MIME string or integer file-type code by stripping the dot
 * from Path.GetExtension and looking the rest up, ignoring case, in DictationFileMimeTypes or
 * DictationFileTypes.
 */
namespace Solridex.InSync.Common
{
    public static class AudioTypeExtensions
    {
        public const string UnknownMimeType = "AUDIO/X-UNKNOWN";
        public const int UnknownFileType = 0;

        public static string ToMimeType(this string filePath)
        {
            try
            {
                return DictationFileMimeTypes.GetValue(
                   System.IO.Path.GetExtension(filePath).Replace(".", string.Empty));
            }
            catch
            {
                // A null path, a missing extension or an unlisted one all throw inside the try and
                // land here.
                return UnknownMimeType;
            }
        }

        public static int ToFileType(this string filePath)
        {
            try
            {
                return DictationFileTypes.GetValue(
                    System.IO.Path.GetExtension(filePath).Replace(".", string.Empty));
            }
            catch (System.Exception)
            {
                // 0 lies outside DictationFileTypes' codes 1 to 10, so it never collides with a
                // real type.
                return UnknownFileType;
            }
        }
    }
}
