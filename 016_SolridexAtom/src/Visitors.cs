namespace Solridex.Atom
{
    /// <summary>
    /// One Visit per kind of content; Content.ApplyVisitor calls the one for its own kind.
    /// </summary>
    public interface IContentVisitor<TOut>
    {
        TOut Visit(BinaryContent inlineBinaryContent);
        TOut Visit(ExternalContent externalContent);
        TOut Visit(XmlStringContent inlineXmlContent);
        TOut Visit(TextContent inlineTextContent);
        TOut Visit<TObject>(XmlObjectContent<TObject> xmlObjectContent);
    }

    /// <summary>
    /// As IContentVisitor&lt;TOut&gt;, with an argument passed through to each Visit.
    /// </summary>
    public interface IContentVisitor<T, TOut>
    {
        TOut Visit(BinaryContent inlineBinaryContent, T arg);
        TOut Visit(ExternalContent externalContent, T arg);
        TOut Visit(XmlStringContent inlineXmlContent, T arg);
        TOut Visit(TextContent inlineTextContent, T arg);
        TOut Visit<TObject>(XmlObjectContent<TObject> xmlObjectContent, T arg);
    }

    /// <summary>
    /// One Visit per kind of document; Document.ApplyVisitor calls the one for its own kind.
    /// </summary>
    public interface IDocumentVisitor<TOut>
    {
        TOut Visit(Entry entry);
        TOut Visit(Feed feed);
    }
}
