/*
 * Converts dictation source codes 1 to 6 to names and back, and lists the names. GetValue
 * upper-cases its input, so mixed-case names that GetName returns, such as "iPhone", map back to
 * their code.
 */
namespace Solridex.InSync.Common
{
    public static class DictationSources
    {
        public const int Recorder = 1;
        public const int Android = 2;
        public const int iPhone = 3;
        public const int InTouch = 4;
        public const int ShadowLink = 5;
        public const int NMSConnector = 6;
        
        /// <summary>
        /// Example: "iphone" and "iPhone" both become "IPHONE" and return 3. A null name throws
        /// NullReferenceException before the switch runs.
        /// </summary>
        public static int GetValue(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "RECORDER":
                    return Recorder;
                case "ANDROID":
                    return Android;
                case "IPHONE":
                    return iPhone;
                case "INTOUCH":
                    return InTouch;
                case "SHADOWLINK":
                    return ShadowLink;
                case "NMSCONNECTOR":
                    return NMSConnector;
                default:
                    // Unlisted or empty names throw instead of giving a default source.
                    throw new System.ArgumentOutOfRangeException("name");
            }
        }

        public static string GetName(int value)
        {
            switch (value)
            {
                case Recorder:
                    return "Recorder";
                case Android:
                    return "Android";
                case iPhone:
                    return "iPhone";
                case InTouch:
                    return "InTouch";
                case ShadowLink:
                    return "ShadowLink";
                case NMSConnector:
                    return "NMSConnector";
                default:
                    // Codes outside 1 to 6 throw, and that includes 0.
                    throw new System.ArgumentOutOfRangeException("value");
            }
        }

        /// <summary>
        /// Yields the six names lazily in code order, each built through GetName so its spelling
        /// matches the reverse lookup.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> GetNames()
        {
            yield return GetName(Recorder);
            yield return GetName(Android);
            yield return GetName(iPhone);
            yield return GetName(InTouch);
            yield return GetName(ShadowLink);
            yield return GetName(NMSConnector);
        }
    }
}
