/*
 * Represents an Atom link. The shorter constructors leave Title and MediaType null, and the
 * serializer omits the title and type attributes for null values.
 */
using System;

namespace Solridex.Atom
{
    public class Link
    {
        public Link(Uri uri, string rel, string title, string mediaType)
        {
            Uri = uri;
            Rel = rel;
            Title = title;
            MediaType = mediaType;
        }

        public Link(Uri uri, string rel, string title)
        {
            Uri = uri;
            Rel = rel;
            Title = title;
        }

        public Link(Uri uri, string rel)
        {
            Uri = uri;
            Rel = rel;
        }

        public Uri Uri { get; private set; }
        public string Rel { get; private set; }
        public string Title { get; private set; }
        /// <summary>
        /// This is the only property that stays settable after construction.
        /// </summary>
        public string MediaType { get; set; }
    }
}
