/*
 * Plain data model for a package's content-types list: an ordered mix of Default entries, keyed by
 * file extension, and Override entries, keyed by part name, each carrying a content type.
 */
using System.Collections.Generic;

namespace Solridex.InSync.Packages
{
    internal class ContentTypes
    {
        public List<ContentTypeItem> Items { get; set; }
    }

    internal abstract class ContentTypeItem
    {
        private string ContentType { get; set; }

        protected ContentTypeItem()
        { }
    }

    internal class ContentTypeDefault : ContentTypeItem
    {
        public string Extension { get; set; }
        public string ContentType { get; set; }
    }

    internal class ContentTypeOverride : ContentTypeItem
    {
        public string ContentType { get; set; }
        public string PartName { get; set; }
    }
}
