using System.Collections.Generic;

namespace Solridex.OpenPackagingConventions
{
    /// <summary>
    /// Model of the [Content_Types].xml part: Default entries by extension and Override entries by
    /// part name.
    /// </summary>
    public class ContentTypes
    {
        public List<ContentTypeItem> Items { get; set; }
    }

    public abstract class ContentTypeItem
    {
        public string ContentType { get; set; }
    }

    public class ContentTypeDefault : ContentTypeItem
    {
        public string Extension { get; set; }
    }

    public class ContentTypeOverride : ContentTypeItem
    {
        public string PartName { get; set; }
    }
}
