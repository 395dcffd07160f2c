using System;
using System.Collections.Generic;
using System.Linq;

namespace Solridex.InSync
{
    public static class UriExtensions
    {
        /// <summary>
        /// Fills the named placeholders of the URL ("{FormUserName}" takes the value given for
        /// FormUserName, escaped for a URL) and accepts the result only as an absolute URI with one
        /// of the allowed schemes, compared without regard to case.
        /// </summary>
        public static bool TryValidateUrl(string url, IDictionary<string, string> propertyNameToItsValue, IEnumerable<string> allowedProtocols, out Uri validUri)
        {
            validUri = null;
            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }

            foreach (var property in propertyNameToItsValue)
            {
                url = url.Replace("{" + property.Key + "}", Uri.EscapeDataString(property.Value ?? string.Empty));
            }

            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) ||
                !allowedProtocols.Any(i => string.Equals(i, uri.Scheme, StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }

            validUri = uri;
            return true;
        }
    }
}
