/*
 * Converts device API codes 1 to 6 to names and back, and GetNames lists all six names in code
 * order. Name lookup upper-cases its input, so any casing of a name that GetName returns maps back
 * to the same code.
 */
namespace Solridex.InSync.Common
{
    public static class DeviceApiTypes
    {
        public const int RemovableMedia = 1;
        public const int Philips = 2;
        public const int Olympus = 3;
        public const int Grundig = 4;
        public const int InSyncWorkstation = 5;
        public const int OlympusLegacy = 6;

        /// <summary>
        /// Matching ignores case, so "philips" and "PHILIPS" both give 2. A null name throws
        /// NullReferenceException from ToUpperInvariant before the switch runs.
        /// </summary>
        public static int GetValue(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "REMOVABLEMEDIA":
                    return RemovableMedia;
                case "PHILIPS":
                    return Philips;
                case "OLYMPUS":
                    return Olympus;
                case "GRUNDIG":
                    return Grundig;
                case "INSYNCWORKSTATION":
                    return InSyncWorkstation;
                case "OLYMPUSLEGACY":
                    return OlympusLegacy;
                default:
                    // Unknown or empty names throw rather than returning a default code.
                    throw new System.ArgumentOutOfRangeException("name");
            }
        }

        public static string GetName(int value)
        {
            switch (value)
            {
                case RemovableMedia:
                    return "RemovableMedia";
                case Philips:
                    return "Philips";
                case Olympus:
                    return "Olympus";
                case Grundig:
                    return "Grundig";
                case InSyncWorkstation:
                    return "InSyncWorkstation";
                case OlympusLegacy:
                    return "OlympusLegacy";
                default:
                    // Only codes 1 to 6 are valid, so 0, negatives and anything above 6 throw.
                    throw new System.ArgumentOutOfRangeException("value");
            }
        }

        /// <summary>
        /// Lazily yields each name by passing every constant through GetName, so the output always
        /// matches GetName's spelling.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> GetNames()
        {
            yield return GetName(RemovableMedia);
            yield return GetName(Philips);
            yield return GetName(Olympus);
            yield return GetName(Grundig);
            yield return GetName(InSyncWorkstation);
            yield return GetName(OlympusLegacy);
        }
    }
}
