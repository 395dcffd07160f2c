using System.Text;

namespace Solridex.Core
{
    public static class TextEncodings
    {
        /// <summary>
        /// UTF-8 without a byte order mark.
        /// </summary>
        public static readonly Encoding UTF8 = new UTF8Encoding(false);
    }
}
