using Veracode.Attributes;

namespace Solridex.Veracode.Cleansers
{
    public static class CRLF
    {
        /// <summary>
        /// Returns a new String that removes all instances of CR or LF 
        /// from the current string.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        [CRLFCleanser(UserComment = "Returns a new String that removes all instances of CR or LF")]
        public static string Remove(string source)
        {
            // Removes CR and LF separately, so "a\r\nb" becomes "ab". A null source throws on the
            // first Replace call.
            return source.Replace("\r", string.Empty).Replace("\n", string.Empty);
        }
    }
}
