/*
 * Turns entry paths into part URIs: each path is resolved against a fixed base, made relative
 * again, then given one leading slash.
 */
using System;

namespace Solridex.OpenPackagingConventions
{
    public static class UriExtensions
    {
        private static readonly Uri PackUri = new Uri("path://package/");

        public static Uri NormalizeEntryPath(string path)
        {
            var relativeUri = new Uri(path, UriKind.Relative);
            var absoluteUriCandidate = new Uri(PackUri, relativeUri);
            return PackUri.MakeRelativeUri(absoluteUriCandidate);
        }

        public static Uri GetPartUriFromPath(string path)
        {
            var normalizedEntryPath = NormalizeEntryPath(path);
            // Example: "x/y.xml" or "/x/y.xml" both become "/x/y.xml".
            return new Uri("/" + normalizedEntryPath.ToString().TrimStart('/'), UriKind.Relative);
        }
    }
}
