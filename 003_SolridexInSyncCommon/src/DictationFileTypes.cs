/*
 * Gives each of the ten dictation formats an integer code from 1 to 10 and converts between code
 * and short name, and GetNames lists the names in code order. The names and their order match
 * DictationFileMimeTypes. AudioTypeExtensions.ToFileType uses GetValue to turn an extension into a
 * code.
 */
namespace Solridex.InSync.Common
{
    public static class DictationFileTypes
    {
        /// <summary>
        /// Codes run without gaps from 1, which leaves 0 free; AudioTypeExtensions uses 0 as its
        /// unknown value.
        /// </summary>
        public const int MP3 = 1;
        public const int WAV = 2;
        public const int VOX = 3;
        public const int DSS = 4;
        public const int DS2 = 5;
        public const int WMA = 6;
        public const int AMR = 7;
        public const int SRI = 8;
        public const int MSV = 9;
        public const int M4A = 10;

        /// <summary>
        /// Matching ignores case, so "ds2" returns 5. Null input throws NullReferenceException, and
        /// any other unmatched name throws ArgumentOutOfRangeException.
        /// </summary>
        public static int GetValue(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "MP3":
                    return MP3;
                case "WAV":
                    return WAV;
                case "VOX":
                    return VOX;
                case "DSS":
                    return DSS;
                case "DS2":
                    return DS2;
                case "WMA":
                    return WMA;
                case "AMR":
                    return AMR;
                case "SRI":
                    return SRI;
                case "MSV":
                    return MSV;
                case "M4A":
                    return M4A;
                default:
                    throw new System.ArgumentOutOfRangeException("name");
            }
        }

        /// <summary>
        /// Example: 4 returns "DSS". An input of 0, 11 or any negative code throws.
        /// </summary>
        public static string GetName(int value)
        {
            switch (value)
            {
                case MP3:
                    return "MP3";
                case WAV:
                    return "WAV";
                case VOX:
                    return "VOX";
                case DSS:
                    return "DSS";
                case DS2:
                    return "DS2";
                case WMA:
                    return "WMA";
                case AMR:
                    return "AMR";
                case SRI:
                    return "SRI";
                case MSV:
                    return "MSV";
                case M4A:
                    return "M4A";
                default:
                    throw new System.ArgumentOutOfRangeException("value");
            }
        }

        /// <summary>
        /// Lazy sequence of the ten names in code order, built by calling GetName on each constant.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> GetNames()
        {
            yield return GetName(MP3);
            yield return GetName(WAV);
            yield return GetName(VOX);
            yield return GetName(DSS);
            yield return GetName(DS2);
            yield return GetName(WMA);
            yield return GetName(AMR);
            yield return GetName(SRI);
            yield return GetName(MSV);
            yield return GetName(M4A);
        }
    }
}
