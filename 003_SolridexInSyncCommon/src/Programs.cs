/*
 * Converts program codes to names and back, and lists all the names. Codes run from 1 to 3 and
 * then from 10 to 20, so GetName throws for 4 through 9, just as it does for any other unlisted
 * value. GetValue matches the upper-cased input against its own list of accepted upper-case
 * strings. GetNames yields GetName's spelling of each code in declaration order.
 */
namespace Solridex.InSync.Common
{
    public static class Programs
    {
        /// <summary>
        /// A new program needs a constant, a case in both switches and a line in GetNames before it
        /// appears in all three members.
        /// </summary>
        public const int InSync = 1;
        public const int InScribe = 2;
        public const int SolridexLite = 3;
        /// <summary>
        /// The codes jump from 3 to 10, and 4 to 9 are not assigned in this class.
        /// </summary>
        public const int SolridexMobileforiOS = 10;
        public const int InSyncNET = 11;
        public const int BranorelMobileforiOS = 12;
        public const int IxteVanMobileforiOS = 13;
        public const int GMTMobileforiOS = 14;
        public const int SRSTxforiOS = 15;
        public const int SolridexMobileforAndroid = 16;
        public const int QuavariaforiOS = 17;
        public const int NuanceClinic360foriOS = 18;
        public const int InScribeNET = 19;
        public const int NuanceeScriptionRHforiOS = 20;

        /// <summary>
        /// Example: "insyncnet" is upper-cased to "INSYNCNET" and returns 11, while "INSYNC" alone
        /// returns 1, because matching is exact and not by prefix. A null name throws
        /// NullReferenceException.
        /// </summary>
        public static int GetValue(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "INSYNC":
                    return InSync;
                case "INSCRIBE":
                    return InScribe;
                case "EMDATLITE":
                    return SolridexLite;
                case "EMDATMOBILEFORIOS":
                    return SolridexMobileforiOS;
                case "INSYNCNET":
                    return InSyncNET;
                case "BRANORELMOBILEFORIOS":
                    return BranorelMobileforiOS;
                case "PMCIMOBILEFORIOS":
                    return IxteVanMobileforiOS;
                case "GMTMOBILEFORIOS":
                    return GMTMobileforiOS;
                case "SRSTXFORIOS":
                    return SRSTxforiOS;
                case "EMDATMOBILEFORANDROID":
                    return SolridexMobileforAndroid;
                case "QUAVARIAFORIOS":
                    return QuavariaforiOS;
                case "NUANCECLINIC360FORIOS":
                    return NuanceClinic360foriOS;
                case "INSCRIBENET":
                    return InScribeNET;
                case "NUANCEESCRIPTIONRHFORIOS":
                    return NuanceeScriptionRHforiOS;
                // Empty or unlisted names throw ArgumentOutOfRangeException.
                default:
                    throw new System.ArgumentOutOfRangeException("name");
            }
        }

        /// <summary>
        /// Example: 11 returns "InSyncNET". Each code has its own case, so the order of the cases
        /// does not change any result.
        /// </summary>
        public static string GetName(int value)
        {
            switch (value)
            {
                case InSync:
                    return "InSync";
                case InScribe:
                    return "InScribe";
                case SolridexLite:
                    return "SolridexLite";
                case SolridexMobileforiOS:
                    return "SolridexMobileforiOS";
                case InSyncNET:
                    return "InSyncNET";
                case BranorelMobileforiOS:
                    return "BranorelMobileforiOS";
                case IxteVanMobileforiOS:
                    return "IxteVanMobileforiOS";
                case GMTMobileforiOS:
                    return "GMTMobileforiOS";
                case SRSTxforiOS:
                    return "SRSTxforiOS";
                case SolridexMobileforAndroid:
                    return "SolridexMobileforAndroid";
                case QuavariaforiOS:
                    return "QuavariaforiOS";
                case NuanceClinic360foriOS:
                    return "NuanceClinic360foriOS";
                case InScribeNET:
                    return "InScribeNET";
                case NuanceeScriptionRHforiOS:
                    return "NuanceeScriptionRHforiOS";
                // Reached for 0, for 4 to 9, for anything above 20 and for negatives.
                default:
                    throw new System.ArgumentOutOfRangeException("value");
            }
        }

        /// <summary>
        /// Lazy: nothing runs until the sequence is enumerated. Each name comes from GetName, so
        /// edits to GetName's strings show up here too.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> GetNames()
        {
            yield return GetName(InSync);
            yield return GetName(InScribe);
            yield return GetName(SolridexLite);
            yield return GetName(SolridexMobileforiOS);
            yield return GetName(InSyncNET);
            yield return GetName(BranorelMobileforiOS);
            yield return GetName(IxteVanMobileforiOS);
            yield return GetName(GMTMobileforiOS);
            yield return GetName(SRSTxforiOS);
            yield return GetName(SolridexMobileforAndroid);
            yield return GetName(QuavariaforiOS);
            yield return GetName(NuanceClinic360foriOS);
            yield return GetName(InScribeNET);
            yield return GetName(NuanceeScriptionRHforiOS);
        }
    }
}
