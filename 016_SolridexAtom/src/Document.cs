/*
 * Holds the metadata shared by Atom entries and feeds: Entry adds one Content, and Feed adds an
 * ordered list of entries. ApplyVisitor sends each document to the matching Visit overload, which
 * is how the serializer picks the root element.
 */
using System;

using System.Collections.Generic;

namespace Solridex.Atom
{
    public abstract class Document
    {
        public Document()
        {
            // Starting with an empty list lets the serializer enumerate Links without a null
            // check.
            Links = new List<Link>();
        }

        public abstract TOut ApplyVisitor<TOut>(IDocumentVisitor<TOut> visitor);

        public Uri Id { get; set; }
        public Text Title { get; set; }
        public DateTimeOffset? Updated { get; set; }
        public Person Author { get; set; }
        public List<Link> Links { get; set; }
    }

    public sealed class Entry : Document
    {
        public override TOut ApplyVisitor<TOut>(IDocumentVisitor<TOut> visitor)
        {
            return visitor.Visit(this);
        }

        public Content Content { get; set; }
    }

    public sealed class Feed : Document
    {
        public Feed()
        {
            Entries = new List<Entry>();
        }

        public override TOut ApplyVisitor<TOut>(IDocumentVisitor<TOut> visitor)
        {
            return visitor.Visit(this);
        }

        public List<Entry> Entries { get; set; }
    }
}
