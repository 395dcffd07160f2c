using System.Text;
using System.Xml;

namespace Solridex.Core
{
    public static class StringExtensions
    {
        /// <summary>
        /// Drops the characters that XML 1.0 cannot carry (most control characters and unpaired
        /// surrogates), keeping valid surrogate pairs. Null gives null.
        /// </summary>
        public static string RemoveInvalidXmlCharacters(this string value)
        {
            if (value == null)
            {
                return null;
            }

            var builder = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                if (XmlConvert.IsXmlChar(c))
                {
                    builder.Append(c);
                }
                else if (i + 1 < value.Length && XmlConvert.IsXmlSurrogatePair(value[i + 1], c))
                {
                    builder.Append(c).Append(value[i + 1]);
                    i++;
                }
            }
            return builder.ToString();
        }
    }
}
