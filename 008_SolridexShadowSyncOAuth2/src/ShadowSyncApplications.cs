/*
 * Groups the accepted application name strings by client platform. Each nested class holds name
 * constants and a ValidApplications property that builds the accepted subset of them. Code that
 * checks an incoming name has to use the list for that platform, because the same member name can
 * hold different text on different platforms.
 */
using System.Collections.Generic;

namespace Solridex.ShadowSync.OAuth2
{
    public static class ShadowSyncApplications
    {
        /// <summary>
        /// Every Windows constant is also in its ValidApplications list, unlike on the mobile
        /// platforms.
        /// </summary>
        public static class Windows
        {
            public const string InSync = "InSync";
            public const string InScribe = "InScribe";
            public const string InTouch = "InTouch";

            /// <summary>
            /// A new list is built on each read, so a caller that adds or removes entries changes
            /// only its own copy, never the constants or what later reads return.
            /// </summary>
            public static List<string> ValidApplications
            {
                get
                {
                    return new List<string>
                    {
                        InSync,
                        InScribe,
                        InTouch,
                    };
                }
            }
        }

        /// <summary>
        /// Clinic360, BradatroRH and Branorel are defined but left out of ValidApplications, so they
        /// are not accepted through that list.
        /// </summary>
        public static class IOS
        {
            public const string BradaTroOne = "bradaTro One";
            public const string GMT = "GMT Mobile";
            public const string Quavaria = "Quavaria";
            public const string PMC = "PMC iMobile";
            public const string SRS = "SRS Tx Mobile";
            public const string Clinic360 = "Clinic 360";
            public const string BradatroRH = "bradaTro RH";
            public const string Branorel = "Branorel";

            /// <summary>
            /// Returns a fresh list of five of the eight iOS constants. Declaring a new constant
            /// does not make it accepted until it is added here too.
            /// </summary>
            public static List<string> ValidApplications
            {
                get
                {
                    return new List<string>
                    {
                        BradaTroOne,
                        GMT,
                        Quavaria,
                        PMC,
                        SRS,
                    };
                }
            }
        }

        /// <summary>
        /// Several names differ from the iOS ones for the same member, e.g. Quavaria is "Quavaria
        /// Mobile" here, so matches must use the platform's own constants.
        /// </summary>
        public static class Android
        {
            /// <summary>
            /// Android declares seven constants and has no Branorel member. SRS and Clinic360 also
            /// hold different text from their iOS namesakes, so take values from this class's
            /// constants rather than assuming they match iOS.
            /// </summary>
            public const string BradaTroOne = "bradaTro One";
            public const string GMT = "GMT Mobile";
            public const string Quavaria = "Quavaria Mobile";
            public const string PMC = "PMC iMobile";
            public const string SRS = "SRS Tx";
            public const string Clinic360 = "Transcription";
            public const string BradatroRH = "bradaTro RH";

            /// <summary>
            /// Accepts the same five member names as iOS. Because Quavaria and SRS hold different
            /// strings, the two lists do not match string for string.
            /// </summary>
            public static List<string> ValidApplications
            {
                get
                {
                    return new List<string>
                    {
                        BradaTroOne,
                        GMT,
                        Quavaria,
                        PMC,
                        SRS,
                    };
                }
            }
        }
    }
}
