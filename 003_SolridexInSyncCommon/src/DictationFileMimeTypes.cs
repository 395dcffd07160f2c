/*
 * Maps short audio format names, such as file extensions without the dot, to upper-case MIME
 * strings and back, and lists the ten names. AudioTypeExtensions.ToMimeType feeds it extensions.
 * Keeping the constants upper-case is what lets both lookups ignore the caller's casing.
 */
namespace Solridex.InSync.Common
{
    public static class DictationFileMimeTypes
    {
        /// <summary>
        /// Every constant is stored upper-case because GetName upper-cases its input before
        /// comparing it with these values.
        /// </summary>
        public const string MP3 = "AUDIO/MPEG";
        public const string WAV = "AUDIO/X-WAV";
        public const string VOX = "AUDIO/X-VOX";
        public const string DSS = "AUDIO/X-DSS";
        public const string DS2 = "AUDIO/X-DS2";
        public const string WMA = "AUDIO/X-MS-WMA";
        public const string AMR = "AUDIO/AMR";
        public const string SRI = "AUDIO/X-SRI";
        public const string MSV = "AUDIO/X-MSV";
        public const string M4A = "AUDIO/MP4A-LATM";

        /// <summary>
        /// Example: "wav" becomes "WAV" and returns "AUDIO/X-WAV". Null input throws
        /// NullReferenceException, and empty or unlisted names throw ArgumentOutOfRangeException.
        /// </summary>
        public static string GetValue(string name)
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
        /// Reverse lookup: "audio/x-wav" is upper-cased to "AUDIO/X-WAV" and returns "WAV". Any
        /// MIME string not declared here throws, including UnknownMimeType from
        /// AudioTypeExtensions.
        /// </summary>
        public static string GetName(string value)
        {
            switch (value.ToUpperInvariant())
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
        /// Yields the ten short names in declaration order, each produced by GetName, so every one
        /// maps back through GetValue.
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
