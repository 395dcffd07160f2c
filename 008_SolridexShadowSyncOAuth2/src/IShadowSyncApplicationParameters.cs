/*
 * Checks that a request names a known platform and one of that platform's accepted applications,
 * and that it also carries an application version and a workstation. ShadowSyncPlatforms holds the
 * three platform names and builds the list shown in error text. The extension method switches
 * first on platform, then on application, and only after that tests the two remaining fields. The
 * first failing check sets errorMessage and returns false, and success leaves errorMessage null.
 * The token request validators call it after their own grant checks.
 */
using Solridex.ShadowSync.OAuth2;
using System.Linq;

namespace Solridex.ShadowSync.OAuth2
{
    /// <summary>
    /// The well-known platform identifiers.
    /// </summary>
    public static class ShadowSyncPlatforms
    {
        /// <summary>
        /// Apple iOS platform
        /// </summary>
        public const string iOS = "iOS";

        /// <summary>
        /// Google Android platform
        /// </summary>
        public const string Android = "Android";

        /// <summary>
        /// Microsoft Windows.
        /// </summary>
        public const string Windows = "Windows";

        /// <summary>
        /// Enumerates the valid platform names
        /// </summary>
        public static System.Collections.Generic.List<string> ValidPlatforms 
        {
            // Builds a new list on each read, so callers may change the result without affecting
            // later reads.
            get
            {
                return new System.Collections.Generic.List<string>()
                {
                    iOS, Android, Windows
                };
            }
        }
    }

    public static class IShadowSyncApplicationParametersExtensions
    {
        /// <summary>
        /// Validates the specified <see cref="IShadowSyncApplicationParameters"/>, returning true if this value is considered valid
        /// or false, with an error message depending on the implementation.
        /// </summary>
        /// <param name="parameters">Request with application to validate</param>
        /// <param name="errorMessage">Message with details if validation failed, null otherwise</param>
        /// <returns>True if valid, false otherwise</returns>
        public static bool IsApplicationValid(
            this IShadowSyncApplicationParameters parameters,
            out string errorMessage)
        {
            // Joins the platform names for error text, giving "iOS, Android, Windows"; Aggregate
            // without a seed needs at least one element, which this three-item list provides.
            var validPlatforms = ShadowSyncPlatforms.ValidPlatforms.Aggregate(
                (i, j) => i + ", " + j);

            // String switch comparisons are exact and case-sensitive, so "ios" or "android" fall
            // through to the default invalid-platform error.
            switch (parameters.Platform)
            {

                case (ShadowSyncPlatforms.Android):
                {
                    // Built before the application check even though it is used only in error
                    // messages; ShadowSyncApplications.Android.ValidApplications must be
                    // non-empty, or Aggregate throws.
                    var validAndroidApplications = ShadowSyncApplications.Android.ValidApplications.Aggregate(
                        (i, j) => i + ", " + j);

                    // Acceptance is decided by these literal labels, not by ValidApplications,
                    // which only feeds the message; a new application must be added here to pass.
                    switch (parameters.Application)
                    {
                        case "eScription One":
                        case "GMT Mobile":
                        case "Athreon Mobile":
                        case "PMC iMobile":
                        case "SRS Tx":
                            break;

                        // A missing application gets its own message instead of the default one,
                        // which would otherwise print an empty name.
                        case null:
                            errorMessage =
                                "Android application is not specified. Valid applications are " +
                                validAndroidApplications;
                            return false;

                        default:
                            errorMessage = "Invalid Android application: " + parameters.Application + ".  Valid applications are "
                                           + validAndroidApplications;
                            return false;
                    }

                    break;
                }

                case ShadowSyncPlatforms.iOS:
                {
                    var validiOSApplications = ShadowSyncApplications.IOS.ValidApplications.Aggregate(
                        (i, j) => i + ", " + j);

                    // The iOS labels differ from Android's: "Athreon" rather than "Athreon
                    // Mobile", and "SRS Tx Mobile" rather than "SRS Tx", so the same name can pass
                    // on one platform and fail on the other.
                    switch (parameters.Application)
                    {
                        case "eScription One":
                        case "GMT Mobile":
                        case "Athreon":
                        case "PMC iMobile":
                        case "SRS Tx Mobile":
                            break;

                        case null:
                            errorMessage =
                                "iOS application is not specified. Valid applications are " + validiOSApplications;
                            return false;

                        default:
                            errorMessage = "Invalid iOS application: " + parameters.Application +
                                           ".  Valid applications are " +
                                           validiOSApplications;
                            return false;
                    }

                    break;
                }

                case ShadowSyncPlatforms.Windows:
                {
                    var validWindowsApplications = ShadowSyncApplications.Windows.ValidApplications.Aggregate(
                        (i, j) => i + ", " + j);

                    // Windows accepts its own set of three names, none shared with the mobile
                    // platforms.
                    switch (parameters.Application)
                    {
                        case "InScribe":
                        case "InSync":
                        case "InTouch":
                            break;

                        case null:
                            errorMessage =
                                "Windows application is not specified. Valid applications are " +
                                validWindowsApplications;
                            return false;

                        default:
                            errorMessage = "Invalid Windows application: " + parameters.Application +
                                           ". Valid applications are " +
                                           validWindowsApplications;
                            return false;
                    }

                    break;
                }

                // A null platform is reported separately from an unrecognised one.
                case null:
                    errorMessage = "Platform is not specified. Valid platforms are " + validPlatforms;
                    return false;


                default:
                    errorMessage = "Invalid Platform: " + parameters.Platform + ". Valid platforms are " +
                                   validPlatforms;
                    return false;

            }
            // Reached only after the platform and application pass; an empty string fails the same
            // way as null.
            if (string.IsNullOrEmpty(parameters.ApplicationVersion))
            {
                errorMessage = "Application Version is not specified.";
                return false;
            }

            if (string.IsNullOrEmpty(parameters.Workstation))
            {
                errorMessage = "Workstation is not specified.";
                return false;
            }

            errorMessage = null;
            return true;
        }
    }

}
