using System;
using System.Collections.Generic;
using System.Linq;
using Solridex.Atom;

namespace Solridex.InSync.ServiceProxy.Extensions
{
    /// <summary>
    /// Link look-ups. A related link is one with rel "related" and the given title, matched
    /// exactly; the first match wins.
    /// </summary>
    internal static class LinkExtensions
    {
        /// <summary>
        /// Null when no related link has the title.
        /// </summary>
        internal static Uri GetRelatedLink(this IEnumerable<Link> links, string title)
        {
            return links.Where(i => i.Rel == "related" && i.Title == title).Select(i => i.Uri).FirstOrDefault();
        }

        internal static bool TryGetRelatedLink(this Document document, string title, out Link link)
        {
            link = document.Links.FirstOrDefault(i => i.Rel == "related" && i.Title == title);
            return link != null;
        }

        internal static bool TryGetAlternateLink(this Document document, out Link link)
        {
            link = document.Links.FirstOrDefault(i => i.Rel == "alternate");
            return link != null;
        }
    }
}
